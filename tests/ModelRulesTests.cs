/*
 * Checks the model's rules without any scene. T and NewTile build tiles with a single connection
 * layer. Play turns a tile list into a LevelModel through a SerializedLevelModel and LevelFactory,
 * then initializes a GameplayModel on it. The tests read energy with Lit and the beam graph with
 * Edges. Cells are (x, y) and N, E, S, W are unit steps, which the rotation test shows turning
 * clockwise by one step per rotation. Beyond energy, the tests cover victory and locking,
 * LevelModel's grid and lists, rotation over several layers, the generator's repeatability and
 * solvability, and the graphics catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils.Math;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game's jobs rest on, at model level: energy, rotation, victory, the board, the
/// generator and the graphics catalogue.
/// </summary>
public class ModelRulesTests
{
    private static readonly Point2D N = Point2D.N, E = Point2D.E, S = Point2D.S, W = Point2D.W;

    /// <summary>
    /// Argument order is type, x, y, id, rotation, then the connections as one unlinked layer.
    /// </summary>
    private static SerializedTileModel T(TileType type, int x, int y, int id, int rotation, params Point2D[] connections)
    {
        var layers = new List<ConnectionLayer> { new ConnectionLayer(connections.ToList()) };
        return new SerializedTileModel(type, new Point2D(x, y), id, rotation, layers, false);
    }

    private static GameplayModel Play(int width, int height, params SerializedTileModel[] tiles)
    {
        // Builds the same asset type the game loads, so the level goes through
        // LevelFactory.CreateLevelModel just like a loaded one.
        var level = ScriptableObject.CreateInstance<SerializedLevelModel>();
        level.size = new Point2D(width, height);
        level.serializedTiles = tiles.ToList();
        return Play(LevelFactory.CreateLevelModel(level));
    }

    private static GameplayModel Play(LevelModel level)
    {
        var model = new GameplayModel(level);
        // A handler is given before Initialize; the tests read Points directly instead of through
        // it.
        model.PointsChanged = () => { };
        model.Initialize();
        return model;
    }

    private static bool Lit(GameplayModel model, int id)
    {
        return model.levelModel.GetTile(id).IsEnergized();
    }

    /// <summary>
    /// Flattens every node of every tile into its outgoing edges, so a test can search the whole
    /// beam graph.
    /// </summary>
    private static List<SingleConnection> Edges(GameplayModel model)
    {
        return model.GetCurrentConnectionData().tileConnections.Values.SelectMany(x => x).SelectMany(x => x.nextTileConnections).ToList();
    }

    private static TileModel NewTile(TileType type, int rotation, params Point2D[] connections)
    {
        var layers = new List<ConnectionLayer> { new ConnectionLayer(connections.ToList()) };
        // Id 0 at the origin and no owning level: enough for rotation checks on a lone tile.
        return TileFactory.CreateTileModel(type, 0, Point2D.zero, rotation, layers, false, null);
    }

    [Fact]
    public void EnergyTurnsAtCornersAndAWronglyTurnedCornerStopsIt()
    {
        // The beam runs from the source at (0,0) east to corner 1 at (3,0), north to corner 2 at
        // (3,3), then west to the destination at (0,3). At rotation 1, corner 2's S,W turns
        // clockwise to W,N. The beam arriving from below then finds no south opening, so only tile
        // 1 is lit.
        Func<int, GameplayModel> build = secondCornerRotation => Play(4, 4,
            T(TileType.Source, 0, 0, 0, 0, E),
            T(TileType.Corner, 3, 0, 1, 0, W, N),
            T(TileType.Corner, 3, 3, 2, secondCornerRotation, S, W),
            T(TileType.Destination, 0, 3, 3, 0));

        GameplayModel right = build(0);
        Assert.True(Lit(right, 2));
        Assert.True(Lit(right, 3));

        GameplayModel wrong = build(1);
        Assert.True(Lit(wrong, 1));
        Assert.False(Lit(wrong, 2));
        Assert.False(Lit(wrong, 3));
    }

    [Fact]
    public void AChainOfTunnelsCollapsesIntoOneEdgeToTheTileAfterIt()
    {
        GameplayModel model = Play(4, 1,
            T(TileType.Source, 0, 0, 0, 0, E),
            T(TileType.Tunnel, 1, 0, 1, 0, W, E),
            T(TileType.Tunnel, 2, 0, 2, 0, W, E),
            T(TileType.Destination, 3, 0, 3, 0));

        // The source's first node has a single edge. It lists both tunnels as passed and lands on
        // the destination, with no separate node for either tunnel.
        SingleConnection edge = model.GetCurrentConnectionData().tileConnections[0][0].nextTileConnections.Single();
        Assert.Equal(new[] { 1, 2 }, edge.passingTilesID);
        Assert.Equal(3, edge.target.currentTileID);
        Assert.True(Lit(model, 3));

        // A tunnel that turns away gives no onward edge in the beam's direction: the beam ends in it.
        GameplayModel bent = Play(3, 2,
            T(TileType.Source, 0, 0, 0, 0, E),
            T(TileType.Tunnel, 1, 0, 1, 0, W, N));
        // The beam enters the tunnel moving east, but the W,N tunnel has no east exit. The edge
        // therefore passes tile 1 and has no target.
        SingleConnection ending = bent.GetCurrentConnectionData().tileConnections[0][0].nextTileConnections.Single();
        Assert.Equal(new[] { 1 }, ending.passingTilesID);
        Assert.Null(ending.target);
    }

    [Fact]
    public void AStarPassesEnergyOnceOnEachAxis()
    {
        // E through the star, round three corners, S back through it to the destination.
        GameplayModel model = Play(5, 5,
            T(TileType.Source, 0, 2, 0, 0, E),
            T(TileType.Star, 2, 2, 1, 0),
            T(TileType.Corner, 4, 2, 2, 0, W, N),
            T(TileType.Corner, 4, 4, 3, 0, S, W),
            T(TileType.Corner, 2, 4, 4, 0, E, S),
            T(TileType.Destination, 2, 0, 5, 0));

        Assert.True(Lit(model, 2));
        Assert.True(Lit(model, 5));
        // The single star counts once, although energy crosses it twice.
        Assert.Equal(1, model.Points.first);
        // The corner after the star sends energy back W along the crossed axis: not a crossing.
        List<SingleConnection> crossings = Edges(model).Where(x => x.passingTilesID.Contains(1)).ToList();
        Assert.Equal(2, crossings.Count);
        Assert.Contains(crossings, x => x.direction == E);
        Assert.Contains(crossings, x => x.direction == S);
    }

    [Fact]
    public void EnergyLeavesTheOtherTeleportInTheSameDirection()
    {
        // Enters teleport 1 at (2,0) moving east and leaves teleport 2 at (1,3) still moving east,
        // reaching the destination at (3,3). The star east of teleport 1 and the star west of
        // teleport 2 stay dark. So the beam neither goes on past the entry teleport nor leaves the
        // exit backwards.
        GameplayModel model = Play(4, 4,
            T(TileType.Source, 0, 0, 0, 0, E),
            T(TileType.Teleport, 2, 0, 1, 0),
            T(TileType.Teleport, 1, 3, 2, 0),
            T(TileType.Destination, 3, 3, 3, 0),
            T(TileType.Star, 0, 3, 4, 0),
            T(TileType.Star, 3, 0, 5, 0));

        Assert.True(Lit(model, 2));
        Assert.True(Lit(model, 3));
        Assert.False(Lit(model, 4));
        Assert.False(Lit(model, 5));
    }

    [Fact]
    public void ADividerSplitsTheBeamAndABlockStopsIt()
    {
        // The divider at (2,2) is fed from the west. It sends the beam north to destination 2 at
        // (2,4) and south to corner 3 at (2,0), which turns it east into the block at (3,0).
        // Destination 5 behind the block stays dark.
        GameplayModel model = Play(5, 5,
            T(TileType.Source, 0, 2, 0, 0, E),
            T(TileType.Divider3, 2, 2, 1, 0, W, N, S),
            T(TileType.Destination, 2, 4, 2, 0),
            T(TileType.Corner, 2, 0, 3, 0, N, E),
            T(TileType.Block, 3, 0, 4, 0),
            T(TileType.Destination, 4, 0, 5, 0));

        Assert.True(Lit(model, 2));
        Assert.True(Lit(model, 3));
        Assert.False(Lit(model, 5));
        SingleConnection toBlock = Edges(model).Single(x => x.target != null && x.target.currentTileID == 4);
        Assert.Equal(E, toBlock.direction);
        // The block is reached by an eastward edge, but its node has no onward edges.
        Assert.Empty(toBlock.target.nextTileConnections);
    }

    [Fact]
    public void ProperRotationDependsOnTheTileType()
    {
        // One character per rotation 0..3: '1' where the tile counts as properly rotated.
        var cases = new List<System.Tuple<TileModel, string>>
        {
            System.Tuple.Create(NewTile(TileType.Corner, 0, N, E), "1000"),
            System.Tuple.Create(NewTile(TileType.Divider3, 0, N, E, S), "1000"),
            System.Tuple.Create(NewTile(TileType.DoubleCorner, 0, N, E), "1010"),
            System.Tuple.Create(NewTile(TileType.Tunnel, 0, N, S), "1010"),
            System.Tuple.Create(NewTile(TileType.Source, 0, N), "1000"),
            System.Tuple.Create(NewTile(TileType.Source, 0, N, E, S), "1000"),
            System.Tuple.Create(NewTile(TileType.Source, 0, N, E, S, W), "1111"),
            System.Tuple.Create(NewTile(TileType.Source, 0, N, S), "1010"),
            System.Tuple.Create(NewTile(TileType.Source, 0, N, E), "1000"),
        };
        foreach (TileType type in new[] { TileType.Destination, TileType.Star, TileType.Block, TileType.Teleport, TileType.Divider4 })
        {
            // These types are built with no connections and must count as properly rotated at
            // every rotation.
            cases.Add(System.Tuple.Create(NewTile(type, 0), "1111"));
        }

        foreach (var c in cases)
        {
            // Sets rotations 0 to 3 on the same tile object in turn. The failure message gives
            // type, connection count and the mask found, so the failing case can be told apart.
            string mask = string.Concat(Enumerable.Range(0, 4).Select(r =>
            {
                c.Item1.rotation = r;
                return c.Item1.IsProperlyRotated() ? '1' : '0';
            }));
            Assert.True(c.Item2 == mask, c.Item1.tileType + " " + c.Item1.connectionLayers[0].connections.Count + ": " + mask);
        }
    }

    [Fact]
    public void TheLevelIsWonWhenEveryDestinationIsLitAndThenTheBoardLocks()
    {
        // The source's north layer lights destination 2 at (0,2) at once. Corner 1 at (2,0) starts
        // at rotation 1 and needs three taps (1, 2, 3, 0) to send the east beam north to
        // destination 3 at (2,2). The win comes only on the third tap.
        GameplayModel model = Play(3, 3,
            T(TileType.Source, 0, 0, 0, 0, E, N),
            T(TileType.Corner, 2, 0, 1, 1, W, N),
            T(TileType.Destination, 0, 2, 2, 0),
            T(TileType.Destination, 2, 2, 3, 0));

        Assert.True(Lit(model, 2));
        Assert.False(model.CheckVictoryConditions());
        model.HandlePlayerInput(1);
        model.HandlePlayerInput(1);
        Assert.False(model.CheckVictoryConditions());
        model.HandlePlayerInput(1);
        Assert.True(model.CheckVictoryConditions());
        Assert.True(model.gameplayWon);

        // After the win the tap is ignored: rotation stays 0 and destination 3 stays lit.
        model.HandlePlayerInput(1);
        Assert.Equal(0, model.levelModel.GetTile(1).rotation);
        Assert.True(Lit(model, 3));
    }

    [Fact]
    public void TheBoardKeepsGridAndListsInStepOnAddAndPop()
    {
        var level = LevelFactory.CreateLevelModel(new Point2D(3, 3));
        var layers = new List<ConnectionLayer> { new ConnectionLayer(new List<Point2D> { N }) };
        // A linked source with id 5 at (1,1). A second tile on the same cell must be refused.
        TileModel source = TileFactory.CreateTileModel(TileType.Source, 5, new Point2D(1, 1), 0, layers, true, level);
        level.AddTile(source);
        Assert.ThrowsAny<Exception>(() => level.AddTile(TileFactory.CreateTileModel(TileType.Star, 6, new Point2D(1, 1), 0, layers, false, level)));

        // Popping by id clears the grid cell, sourceTiles, linkedTiles and the id lookup together.
        // An empty board reports -1 as its highest id, and popping an empty cell gives null.
        Assert.Same(source, level.PopTile(5));
        Assert.Null(level.GetTile(1, 1));
        Assert.Empty(level.sourceTiles);
        Assert.Empty(level.linkedTiles);
        Assert.Null(level.GetTile(5));
        Assert.Equal(-1, level.FindHighestTileID());
        Assert.Null(level.PopTile(new Point2D(1, 1)));
    }

    [Fact]
    public void TheBoardFindsContentAndLooksAlongLines()
    {
        var level = LevelFactory.CreateLevelModel(new Point2D(6, 5));
        var layers = new List<ConnectionLayer>();
        level.AddTile(TileFactory.CreateTileModel(TileType.Block, 3, new Point2D(2, 1), 0, layers, false, level));
        level.AddTile(TileFactory.CreateTileModel(TileType.Block, 7, new Point2D(4, 3), 0, layers, false, level));

        // Blocks at (2,1) and (4,3) span x 2 to 4 and y 1 to 3, so the content is 3 by 3, shifted
        // by its lower corner (2,1). The highest id is 7 although only two tiles exist.
        var content = level.FindRealContentSizeAndShift();
        Assert.Equal(new Point2D(3, 3), content.first);
        Assert.Equal(new Point2D(2, 1), content.second);
        Assert.Equal(7, level.FindHighestTileID());
        // Looking east along row 1 from (0,1) finds block 3 at (2,1). From (4,3) east there is no
        // tile before the edge of the board.
        Assert.Equal(3, level.GetTileByPositionAndConnectionInLine(new Point2D(0, 1), E).id);
        Assert.Null(level.GetTileByPositionAndConnectionInLine(new Point2D(4, 3), E));
        Assert.True(level.ValidateDirection(W));
        Assert.False(level.ValidateDirection(new Point2D(1, 1)));
    }

    [Fact]
    public void ConnectionsAreUniqueAndCappedAndRotationWrapsOverEveryLayer()
    {
        // Starts with no layers and rotation 3. Layer 0 gets N then W, layer 1 gets E then S; N on
        // layer 1 is refused because layer 0 already holds it.
        TileModel tile = TileFactory.CreateTileModel(TileType.DoubleCorner, 0, Point2D.zero, 3, new List<ConnectionLayer>(), false, null);
        tile.AddConnection(0, N);
        tile.AddConnection(1, E);
        Assert.ThrowsAny<Exception>(() => tile.AddConnection(1, N));
        tile.AddConnection(1, S);
        tile.AddConnection(0, W);
        Assert.ThrowsAny<Exception>(() => tile.AddConnection(0, new Point2D(1, 1)));
        Assert.Equal(4, tile.connectionLayers.Sum(x => x.connections.Count));

        tile.Initialize();
        // Rotation wraps from 3 to 0, where the rotated connections equal the added ones. One more
        // turn maps N to E and W to N, and layer 1's E,S to S,W.
        tile.Rotate();
        Assert.Equal(0, tile.rotation);
        Assert.Equal(new[] { N, W }, tile.rotatedConnectionLayers[0].connections);
        tile.Rotate();
        Assert.Equal(new[] { E, N }, tile.rotatedConnectionLayers[0].connections);
        Assert.Equal(new[] { S, W }, tile.rotatedConnectionLayers[1].connections);
    }

    private static string Describe(LevelModel level)
    {
        // A text fingerprint of every serialized tile, used to compare two levels by content.
        return string.Join("; ", LevelFactory.SerializeLevelModel(level).serializedTiles.Select(t =>
            t.tileType + " " + t.position + " " + t.id + " r" + t.rotation + " " + t.linked + " " +
            string.Join("|", t.connectionLayers.Select(l => string.Join(",", l.connections)))));
    }

    [Fact]
    public void GeneratedLevelsAreRepeatableUnsolvedAndSolvedAtRotationZero()
    {
        // The test replaces a static handler, so it keeps the old one and restores it in the
        // finally block for other code that reads it.
        var previous = LevelGeneratorWrapper.LevelGenerationComplete;
        try
        {
            for (int parametersID = 0; parametersID < 3; parametersID++)
            {
                foreach (int seed in new[] { 1, 7, 12345 })
                {
                    LevelModel level = LevelGeneratorWrapper.GeneratePrebakedLevel(seed, parametersID);
                    // The same seed and parametersID must give the same level twice, and that
                    // level must not start won.
                    Assert.Equal(Describe(level), Describe(LevelGeneratorWrapper.GeneratePrebakedLevel(seed, parametersID)));
                    Assert.False(Play(level).CheckVictoryConditions());

                    SerializedLevelModel solved = LevelFactory.SerializeLevelModel(level);
                    // Setting every rotation to 0 must give a won level with all points collected.
                    solved.serializedTiles.ForEach(x => x.rotation = 0);
                    GameplayModel model = Play(LevelFactory.CreateLevelModel(solved));
                    Assert.True(model.CheckVictoryConditions());
                    Assert.True(model.Points.second > 0 && model.Points.first == model.Points.second);

                    LevelModel raised = null;
                    int raisedSeed = -1;
                    // The handler must be called with the seed before GenerateLevel returns, since
                    // the checks follow at once, and must receive the same level as
                    // GeneratePrebakedLevel.
                    LevelGeneratorWrapper.LevelGenerationComplete = (l, s) => { raised = l; raisedSeed = s; };
                    LevelGeneratorWrapper.GenerateLevel(seed, parametersID);
                    Assert.Equal(seed, raisedSeed);
                    Assert.Equal(Describe(level), Describe(raised));
                }
            }
            // About one random draw in 64 of row 0 comes out solved, so many seeds are needed to
            // catch a generator that does not check for it.
            for (int seed = 0; seed < 300; seed++)
            {
                Assert.False(Play(LevelGeneratorWrapper.GeneratePrebakedLevel(seed, 0)).CheckVictoryConditions());
            }
        }
        finally
        {
            LevelGeneratorWrapper.LevelGenerationComplete = previous;
        }
    }

    [Fact]
    public void TheGraphicsCatalogueGivesSpriteRotationAndFlags()
    {
        // Loads the catalogue asset that maps tile types and connection patterns to sprites.
        var container = Resources.Load<TilesGraphicsContainer>("TileGraphicsContainer");

        // "0110" (E,S) turns into the catalogue's "1100" at the 3rd code rotation: rotation 1.
        TileGraphicsUsableData corner = container.GetTileGraphicsWithRotation(TileType.Corner, new List<Point2D> { E, S }, true);
        Assert.Equal("Tile_Corner_1100", corner.mainSprite.name);
        Assert.Equal(1, corner.rotation);
        Assert.True(corner.rotatable);
        // The link sprite comes with the graphics because linked is true; the unlinked source
        // below gets none.
        Assert.Equal("Tile_Link", corner.linkSprite.name);

        // A source opening W uses the N-only sprite "1000" turned clockwise three steps (N, E, S,
        // W), so its rotation is 3.
        TileGraphicsUsableData source = container.GetTileGraphicsWithRotation(TileType.Source, new List<Point2D> { W }, false);
        Assert.Equal("Tile_Source_1000", source.mainSprite.name);
        Assert.Equal(3, source.rotation);
        Assert.Equal(1, source.parameter);
        Assert.Null(source.linkSprite);

        // The four-way divider has one sprite with no pattern code, rotation 0, and is not
        // rotatable.
        TileGraphicsUsableData divider = container.GetTileGraphicsWithRotation(TileType.Divider4, new List<Point2D> { N, E, S, W }, false);
        Assert.Equal("Tile_Divider4", divider.mainSprite.name);
        Assert.Equal(0, divider.rotation);
        Assert.False(divider.rotatable);
    }
}
