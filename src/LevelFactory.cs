/*
 * Converts levels between the runtime LevelModel and the SerializedLevelModel asset, with
 * TileFactory doing the per-tile conversion in both directions.
 */
using System.Collections.Generic;
using TapFramework.Utils;
using TapFramework.Utils.Math;
using UnityEngine;

public static class LevelFactory 
{
    public static LevelModel CreateLevelModel(Point2D size)
    {
        return new LevelModel(size);
    }

    public static LevelModel CreateLevelModel(SerializedLevelModel serializedLevelModel)
    {
        var levelModel = CreateLevelModel(serializedLevelModel.size);

        foreach (var serializedTile in serializedLevelModel.serializedTiles)
        {
            var model = TileFactory.CreateTileModel(serializedTile, levelModel);
            // Each tile is initialized before being added, so the level only receives tiles
            // already set up against it.
            model.Initialize();
            levelModel.AddTile(model);
        }

        return levelModel;
    }

    public static SerializedLevelModel SerializeLevelModel(LevelModel levelModel)
    {
        // SerializedLevelModel is a ScriptableObject, so it has to be created through
        // CreateInstance rather than new.
        var serializedLevelModel = ScriptableObject.CreateInstance<SerializedLevelModel>();
        serializedLevelModel.size = levelModel.size;

        serializedLevelModel.serializedTiles = new List<SerializedTileModel>();

        // Cells are read column by column, x outer and y inner, and empty cells are skipped, so
        // the saved tile order follows grid position rather than the order the tiles were added.
        for (int x = 0; x < levelModel.size.x; x++)
        {
            for (int y = 0; y < levelModel.size.y; y++)
            {
                var tile = levelModel.GetTile(x, y);
                if (tile != null)
                {
                    serializedLevelModel.serializedTiles.Add(TileFactory.SerializeTileModel(tile));
                }
            }
        }

        return serializedLevelModel;
    }
}
