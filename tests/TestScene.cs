using System;
using System.IO;
using System.Linq;
using LaserMaster.Example;
using TapFramework.Api;
using TapFramework.LevelPacks;
using TapFramework.Utils.Math;
using TapFramework.Utils.Physics;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene for a test and plays it: taps, frames, and what the game printed.
/// </summary>
public static class TestScene
{
    private static StringWriter output;

    /// <summary>
    /// Starts the game on pack/level (null: a generated level) in a fresh scene, and runs it
    /// until the start has settled.
    /// </summary>
    public static LevelView Start(int? pack, int level = 0)
    {
        output = new StringWriter();
        Console.SetOut(output);
        TApi.currentSkin = new string[2];
        TApi.currentLevel = pack.HasValue ? new TapFramework.Utils.Structures.Tuple<int, int>(pack.Value, level) : null;
        SceneBuilder.Build();
        SceneBuilder.RunUntilSettled();
        return UnityEngine.Object.FindObjectOfType<LevelView>();
    }

    /// <summary>
    /// Starts a level made by the test, served from pack 1 of the game's level packs.
    /// </summary>
    public static LevelView Start(SerializedLevelModel level)
    {
        var config = Resources.Load<LevelPacksConfig>("LevelPacksConfig");
        config.packs.RemoveRange(1, config.packs.Count - 1);
        config.packs.Add(new LevelPack { levels = new System.Collections.Generic.List<LevelConfig> { level } });
        return Start(1, 0);
    }

    public static SerializedLevelModel Level(int width, int height, bool tutorial, params SerializedTileModel[] tiles)
    {
        var level = ScriptableObject.CreateInstance<SerializedLevelModel>();
        level.size = new Point2D(width, height);
        level.isTutorial = tutorial;
        level.serializedTiles = tiles.ToList();
        return level;
    }

    public static SerializedTileModel Tile(int id, TileType type, int x, int y, int rotation = 0, bool linked = false, params Point2D[] connections)
    {
        var layers = new System.Collections.Generic.List<ConnectionLayer> { new ConnectionLayer(connections.ToList()) };
        return new SerializedTileModel(type, new Point2D(x, y), id, rotation, layers, linked);
    }

    public static void Tap(LevelView levelView, int id, bool settle = true)
    {
        levelView.tiles[id].GetComponent<Collider2DCallbacksHandler>().OnPointerDown(new PointerEventData());
        if (settle)
        {
            SceneBuilder.RunUntilSettled();
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame(SceneBuilder.FrameTime);
        }
    }

    /// <summary>
    /// What the game printed since the last call.
    /// </summary>
    public static string Output()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public static GameplayModel Model()
    {
        return SceneBuilder.Get<GameplayModel>(GameplayController.Instance, "gameplayModel");
    }

    /// <summary>
    /// The lit lasers as "tile direction", sorted.
    /// </summary>
    public static string[] Lasers()
    {
        return SceneBuilder.Get<System.Collections.Generic.List<ConnectionView>>(ConnectionViewPool.Instance, "connectionViews")
            .Where(laser => laser.active).Select(laser => laser.tileID + " " + laser.direction.ToDirection()).OrderBy(s => s).ToArray();
    }

    /// <summary>
    /// The world angle, in whole degrees, that a tile's rotatable graphics show.
    /// </summary>
    public static int Angle(TileView tile)
    {
        return (int)Math.Round(SceneBuilder.Get<Transform>(tile, "rotatableGraphicsTransform").rotation.eulerAngles.z) % 360;
    }
}
