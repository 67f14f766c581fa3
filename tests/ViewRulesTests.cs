/*
 * Each test starts the example scene through TestScene and checks a view rule from what it can
 * observe: the board's scale, the theme configs picked by skin name, and the sound lines the game
 * printed. The theme test changes a shared config asset and the current skin, then restores both
 * in finally so later tests start from the same state.
 */
using System.Collections.Generic;
using System.Linq;
using LaserMaster.Example;
using TapFramework.Api;
using TapFramework.Utils.Math;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the views rest on: the board's scale, the theme pick and the sound locks.
/// </summary>
public class ViewRulesTests
{
    [Fact]
    public void BoardKeepsTheScaleCapUntilItOverflowsTheSafeArea()
    {
        var small = TestScene.Start(0, 0);
        Assert.Equal(1f, small.transform.localScale.x);

        // Seven columns overflow the camera's 5.625 world units of width (aspect 1080/1920 × 10).
        var wide = TestScene.Start(TestScene.Level(7, 1, false,
            TestScene.Tile(0, TileType.Source, 0, 0, 0, false, Point2D.E),
            TestScene.Tile(1, TileType.Destination, 6, 0)));
        // Seven columns at scale 1 would need 7 units, so the board shrinks to 5.625 / 7 ≈ 0.8036,
        // checked to four decimals.
        Assert.Equal(5.625f / 7, wide.transform.localScale.x, 4);
    }

    [Fact]
    public void ThemesFollowTheSkinNames()
    {
        var container = Resources.Load<ColorConfigContainer>("ColorConfigContainer");
        // The lists are copied so that finally can put the asset's own lists back after the added
        // configs.
        var backgrounds = container.backgroundColorConfigs.ToList();
        var lasers = container.laserColorConfigs.ToList();
        try
        {
            for (int i = 0; i < 8; i++)
            {
                container.backgroundColorConfigs.Add(new BackgroundColorConfig { name = "B" + i, particles = new List<ParticleSystem>() });
                container.laserColorConfigs.Add(new LaserColorConfig { name = "L" + i });
            }
            // The skin names the configs by name, so the checks below show the pick goes by name.
            TApi.currentSkin = new[] { "B5", "L2" };
            SceneBuilder.Build();

            Assert.Equal("B5", ColorConfigProvider.GetBackgroundColorConfig().name);
            Assert.Equal("L2", ColorConfigProvider.GetLaserColorConfig().name);
        }
        finally
        {
            container.backgroundColorConfigs = backgrounds;
            container.laserColorConfigs = lasers;
            TApi.currentSkin = new string[2];
        }
    }

    [Fact]
    public void LockedSoundsPlayOnceInTheirLockTime()
    {
        TestScene.Start(0, 0);
        // Clears what the start printed, so only the sound lines below are counted.
        TestScene.Output();

        for (int i = 0; i < 2; i++)
        {
            AudioController.PlayStarSound();
            AudioController.PlayLinkRotateSound();
            AudioController.PlayDestinationOnSound();
            AudioController.PlayDestinationOffSound();
            AudioController.PlayTeleportSound();
            AudioController.PlayRotateSund();
        }
        string twice = TestScene.Output();
        foreach (var sound in new[] { "star", "linkRotate", "destinationOn", "destinationOff", "teleport" })
        {
            // Each locked sound prints once despite two calls in a row; rotate is not locked and
            // prints twice.
            Assert.Single(twice.Split((char)10), line => line.Trim() == "Sound: " + sound);
        }
        Assert.Equal(2, twice.Split((char)10).Count(line => line.Trim() == "Sound: rotate"));

        // After 15 frames the lock has run out, so star and teleport each print one more line.
        TestScene.Frames(15);
        AudioController.PlayStarSound();
        AudioController.PlayTeleportSound();
        Assert.Equal(2, TestScene.Output().Split((char)10).Count(line => line.StartsWith("Sound: ")));
    }
}
