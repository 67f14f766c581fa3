/*
 * Runs the game's jobs end to end through the TestScene helpers. TestScene.Start builds the scene
 * on a level given by two indices, by a serialized level, or by null for a generated one. The
 * tests then tap tiles with TestScene.Tap, advance with TestScene.Frames or
 * SceneBuilder.RunUntilSettled, and read the beams from TestScene.Lasers and the printed reports
 * from TestScene.Output. Output gives only what was printed since its previous call, so a bare
 * call drops earlier lines before the checks that matter. Two tests need no scene: the
 * serialize-and-clone round trip and the ad placement rules.
 */
using System.Linq;
using LaserMaster.Example;
using TapFramework.Ads;
using TapFramework.Api;
using TapFramework.Gameplay;
using TapFramework.LevelPacks;
using TapFramework.Utils.Math;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, through the game as the example's scene joins it.
/// </summary>
public class GameJobTests
{
    [Fact]
    public void ConfiguredLevelStartsWithItsTilesAndTheLasersAlongTheBeam()
    {
        var levelView = TestScene.Start(0, 0);

        // tiles is keyed by tile id, so ordering by key lists the view types for ids 0 to 4.
        Assert.Equal(new[] { "SourceTileView", "CustomTileView", "StarTileView", "CustomTileView", "DestinationTileView" },
            levelView.tiles.OrderBy(t => t.Key).Select(t => t.Value.GetType().Name));
        Assert.Equal(new Vector3(-1, -1, 0), levelView.tiles[0].transform.position);
        // The source's beam goes east and tile 1 sends it south. Destination 4 stays unlit, so the
        // configured level starts unsolved.
        Assert.Equal(new[] { "0 E", "1 S" }, TestScene.Lasers());
        Assert.True(levelView.tiles[1].energized);
        Assert.False(levelView.tiles[4].energized);

        // A source with two layers sends a beam from each.
        var layers = new System.Collections.Generic.List<ConnectionLayer> { new ConnectionLayer(new System.Collections.Generic.List<Point2D> { Point2D.E }), new ConnectionLayer(new System.Collections.Generic.List<Point2D> { Point2D.N }) };
        // One source at (0,0) with an east layer and a north layer. Destination 1 at (2,0) can
        // only be reached by the east beam, and destination 2 at (0,2) only by the north one.
        levelView = TestScene.Start(TestScene.Level(3, 3, false, new SerializedTileModel(TileType.Source, Point2D.zero, 0, 0, layers, false),
            TestScene.Tile(1, TileType.Destination, 2, 0), TestScene.Tile(2, TileType.Destination, 0, 2)));
        Assert.Equal(new[] { "0 E", "0 N" }, TestScene.Lasers());
        Assert.True(levelView.tiles[1].energized && levelView.tiles[2].energized);
    }

    [Fact]
    public void BakedLevelStartsAsTheGeneratorMakesIt()
    {
        TestScene.Start(0, 1);

        var baked = Resources.Load<BakedLevelConfig>("Level_0_1");
        // A fresh generation from the baked asset's seed and parametersID must match the level the
        // scene built. Only id, type, position and rotation are compared, one tuple per tile.
        var expected = LevelFactory.SerializeLevelModel(LevelGeneratorWrapper.GeneratePrebakedLevel(baked.seed, baked.parametersID)).serializedTiles;
        var actual = LevelFactory.SerializeLevelModel(TestScene.Model().levelModel).serializedTiles;
        Assert.Equal(expected.Select(t => (t.id, t.tileType, t.position.x, t.position.y, t.rotation)), actual.Select(t => (t.id, t.tileType, t.position.x, t.position.y, t.rotation)));
        // The scene makes one tile view per serialized tile.
        Assert.Equal(expected.Count, Object.FindObjectOfType<LevelView>().tiles.Count);
    }

    [Fact]
    public void NoLevelChosenStartsAGeneratedLevelAndActivatesTheCamera()
    {
        // No level chosen: the scene generates a level, which has one source and one destination.
        var levelView = TestScene.Start(null);

        var level = TestScene.Model().levelModel;
        Assert.Single(level.sourceTiles);
        Assert.Single(level.destinationTiles);
        Assert.Equal(levelView.tiles.Count, LevelFactory.SerializeLevelModel(level).serializedTiles.Count);
        Assert.True(Object.FindObjectOfType<GameplayCamera>().GetComponent<Camera>().enabled);
    }

    [Fact]
    public void TapTurnsTheTileAndEveryLinkedTileAndTheLasersFollow()
    {
        var levelView = TestScene.Start(TutorialLevel(linked: true));
        // Tile 3's view angle is read before the tap, so the check after it does not depend on the
        // starting angle.
        int angle3 = TestScene.Angle(levelView.tiles[3]);

        // Tiles 1 and 3 are linked, so tapping tile 1 also turns tile 3. Tile 1 wraps from
        // rotation 3 to 0 and tile 3 goes from 2 to 3, its view turning by 270 degrees mod 360.
        TestScene.Tap(levelView, 1);

        Assert.Equal(0, TestScene.Model().levelModel.GetTile(1).rotation);
        Assert.Equal(3, TestScene.Model().levelModel.GetTile(3).rotation);
        Assert.Equal((angle3 + 270) % 360, TestScene.Angle(levelView.tiles[3]));
        Assert.Equal(90, TestScene.Angle(levelView.tiles[1]));
        Assert.Equal(new[] { "0 E", "1 N", "3 E" }, TestScene.Lasers());
        Assert.True(levelView.tiles[2].energized);
        Assert.Contains("Sound: linkRotate", TestScene.Output());
    }

    [Fact]
    public void TapOnATileThatDoesNotTurnShakesItBackToRest()
    {
        var levelView = TestScene.Start(0, 0);
        var root = levelView.tiles[4].rootTransform;

        // Tap on destination 4. With settle: false the shake is still running after six frames, so
        // the root is caught off zero. It must be back at zero once settled, and the beams and
        // tile 1's rotation must be unchanged.
        TestScene.Tap(levelView, 4, settle: false);
        TestScene.Frames(6);
        Assert.NotEqual(0f, root.localRotation.eulerAngles.z);
        SceneBuilder.RunUntilSettled();

        Assert.Equal(0f, root.localRotation.eulerAngles.z);
        Assert.Equal(new[] { "0 E", "1 S" }, TestScene.Lasers());
        Assert.Equal(3, TestScene.Model().levelModel.GetTile(1).rotation);
    }

    [Fact]
    public void StarsChangedReportsALitStarAndThenItsLoss()
    {
        var levelView = TestScene.Start(0, 0);
        // Drops the output of the scene start, so the later checks only see the reports caused by
        // the taps.
        TestScene.Output();

        // The first tap puts tile 1 in place and lights the star, giving Stars: 1/1. The second
        // tap turns it away again, giving Stars: 0/1.
        TestScene.Tap(levelView, 1);
        Assert.Contains("Stars: 1/1", TestScene.Output());
        TestScene.Tap(levelView, 1);
        Assert.Contains("Stars: 0/1", TestScene.Output());
    }

    [Fact]
    public void LastDestinationLitLocksTheBoardAndReportsTheWinAfterTheAnimations()
    {
        var levelView = TestScene.Start(0, 0);
        // After one tap on tile 1 and one on tile 3, the next tap on tile 3 lights the last
        // destination. Tile 3 goes 2, 3, 0, ending at rotation 0.
        TestScene.Tap(levelView, 1);
        TestScene.Tap(levelView, 3);
        TestScene.Output();

        TestScene.Tap(levelView, 3, settle: false);
        // The win is reported only after the animations finish, so nothing appears while they are
        // still running.
        Assert.DoesNotContain("Level won", TestScene.Output());
        SceneBuilder.RunUntilSettled();
        // Exactly one line reports the win, with the star count.
        Assert.Single(TestScene.Output().Split((char)10), line => line.StartsWith("Level won: 1/1 stars"));

        // The board is locked after the win: tile 3 keeps rotation 0 and no second win report is
        // printed.
        TestScene.Tap(levelView, 3);
        Assert.Equal(0, TestScene.Model().levelModel.GetTile(3).rotation);
        Assert.DoesNotContain("Level won", TestScene.Output());
    }

    [Fact]
    public void HintsMarkTheFirstTileOutOfPlaceAndFollowTheAppsSwitch()
    {
        var levelView = TestScene.Start(0, 0);
        // Only tile 1 is marked at the start, being the first tile out of place. After tile 1 is
        // fixed, the mark moves to tile 3.
        Assert.Equal(new[] { 1 }, levelView.tiles.Values.Where(t => t.hintTarget).Select(t => t.id));

        TApi.HintsDeactivated();
        Assert.DoesNotContain(levelView.tiles.Values, t => t.hintTarget);
        TApi.HintsActivated();
        Assert.True(levelView.tiles[1].hintTarget);

        TestScene.Tap(levelView, 1);
        Assert.Equal(new[] { 3 }, levelView.tiles.Values.Where(t => t.hintTarget).Select(t => t.id));
    }

    [Fact]
    public void SerializingAndCloningGiveTheSameLevelBack()
    {
        var level = LevelFactory.CreateLevelModel(Resources.Load<SerializedLevelModel>("Level_0_0"));
        // Linking tile 1 makes the round trips carry a linked tile, which copy.linkedTiles must
        // then hold exactly once.
        level.GetTile(1).linked = true;

        foreach (var copy in new[] { LevelFactory.CreateLevelModel(LevelFactory.SerializeLevelModel(level)), level.DeepClone() })
        {
            Assert.Equal(level.size, copy.size);
            // Walks ids 0 to the highest id and compares each copy's tile with the original. Only
            // the first rotated connection layer is compared.
            for (int id = 0; id <= level.FindHighestTileID(); id++)
            {
                TileModel original = level.GetTile(id), tile = copy.GetTile(id);
                Assert.Equal((original.tileType, original.position, original.rotation, original.linked), (tile.tileType, tile.position, tile.rotation, tile.linked));
                Assert.Equal(original.rotatedConnectionLayers[0].connections, tile.rotatedConnectionLayers[0].connections);
            }
            Assert.Single(copy.linkedTiles);
            Assert.Single(copy.starTiles);
        }
    }

    [Fact]
    public void FiveAdPlacementsAreRewardedAndAnyOtherIsInterstitial()
    {
        var rewarded = new[] { AdPlacement.Currency, AdPlacement.DoubleSpin, AdPlacement.DoubleGift, AdPlacement.LevelPack, AdPlacement.LevelSpin };

        Assert.All(rewarded, placement => Assert.True(placement.IsRewarded() && !placement.IsInterstitial()));
        // 99 is not a named placement, and anything outside the five rewarded ones counts as
        // interstitial.
        Assert.True(((AdPlacement)99).IsInterstitial());
    }

    [Fact]
    public void TutorialCaptionShowsAndHides()
    {
        TestScene.Start(0, 0);
        // Fetches the controller's tutorialText member by name from the running scene.
        var caption = SceneBuilder.Get<GameplayTutorialText>(GameplayController.Instance, "tutorialText");
        var text = caption.GetComponent<Text>();

        // Show needs frames to run before the caption is active and its text alpha has reached
        // 0.75. Hide deactivates it at once, with no frames run.
        caption.Show();
        SceneBuilder.RunUntilSettled();
        Assert.True(caption.gameObject.activeSelf);
        Assert.Equal(0.75f, text.color.a);

        caption.Hide();
        Assert.False(caption.gameObject.activeSelf);
    }

    /// <summary>
    /// The tutorial level's layout: source (0,0) east, corners 1 (2,0) and 3 (2,2) out of place,
    /// star 2 (2,1), destination 4 (0,2).
    /// </summary>
    internal static SerializedLevelModel TutorialLevel(bool linked)
    {
        // The linked flag is set on both corners together, so a tap on either turns both. Only the
        // tap test passes true.
        return TestScene.Level(3, 3, true,
            TestScene.Tile(0, TileType.Source, 0, 0, 0, false, Point2D.E),
            TestScene.Tile(1, TileType.Corner, 2, 0, 3, linked, Point2D.W, Point2D.N),
            TestScene.Tile(2, TileType.Star, 2, 1),
            TestScene.Tile(3, TileType.Corner, 2, 2, 2, linked, Point2D.S, Point2D.W),
            TestScene.Tile(4, TileType.Destination, 0, 2));
    }
}
