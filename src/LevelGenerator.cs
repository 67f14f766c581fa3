using System;
using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;

/// <summary>
/// Builds a random solvable level: one beam from a source, turned by corners, through stars, into
/// a destination. With every tile at rotation 0 the level is solved; the source and the corners
/// are then turned at random. The same seed and parameters give the same level, tile for tile.
/// </summary>
public static class LevelGenerator
{
    /// <summary>
    /// One row of the parameters table: board size, corners on the path, stars on the path.
    /// </summary>
    private class GeneratorParameters
    {
        public Point2D size;
        public int corners;
        public int stars;

        public GeneratorParameters(int width, int height, int corners, int stars)
        {
            size = new Point2D(width, height);
            this.corners = corners;
            this.stars = stars;
        }
    }

    /// <summary>
    /// Indexed by parametersID.
    /// </summary>
    private static readonly GeneratorParameters[] parametersTable =
    {
        new GeneratorParameters(5, 5, 2, 1),
        new GeneratorParameters(6, 6, 4, 2),
        new GeneratorParameters(7, 7, 6, 3),
    };

    /// <summary>
    /// Walks and rotation draws that fail are retried from the same stream up to these counts.
    /// </summary>
    private const int MAX_WALKS = 1000;
    private const int MAX_ROTATION_DRAWS = 100;

    private static Random random;

    /// <summary>
    /// Drops the stream left by the last generation; each generation seeds its own.
    /// </summary>
    public static void ResetRandomGenerator()
    {
        random = null;
    }

    public static LevelModel Generate(int seed, int parametersID)
    {
        if (parametersID < 0 || parametersID >= parametersTable.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(parametersID));
        }

        random = new Random(seed);

        for (int i = 0; i < MAX_WALKS; i++)
        {
            LevelModel levelModel = TryGenerate(parametersTable[parametersID]);

            if (levelModel != null)
            {
                return levelModel;
            }
        }

        throw new Exception("Level generation failed!");
    }

    /// <summary>
    /// Returns null when the walk gets stuck or no rotation draw leaves the level unsolved.
    /// </summary>
    private static LevelModel TryGenerate(GeneratorParameters parameters)
    {
        LevelModel levelModel = LevelFactory.CreateLevelModel(parameters.size);
        int directionsCount = typeof(DirectionTetra).NumItems();

        // Cells taken by a tile or crossed by the beam; later segments keep out of them, so the
        // beam never crosses itself nor passes over a tile before its turn.
        HashSet<Point2D> taken = new HashSet<Point2D>();
        // Beam cells between two tiles, where the beam runs straight: the places for stars.
        List<Point2D> straightCells = new List<Point2D>();
        // The source, the corners and the destination in beam order, each with its solved
        // connections; stars are added after them.
        List<Point2D> positions = new List<Point2D>();
        List<List<Point2D>> connections = new List<List<Point2D>>();

        Point2D position = new Point2D(random.Next(parameters.size.x), random.Next(parameters.size.y));
        Point2D direction = Point2D.FromDirection((DirectionTetra)random.Next(directionsCount));
        taken.Add(position);
        positions.Add(position);
        connections.Add(new List<Point2D> { direction });

        for (int segment = 0; segment <= parameters.corners; segment++)
        {
            List<Point2D> freeCells = GetFreeCells(levelModel, position, direction, taken);

            if (freeCells.Count == 0)
            {
                return null;
            }

            int length = random.Next(1, freeCells.Count + 1);

            for (int i = 0; i < length - 1; i++)
            {
                taken.Add(freeCells[i]);
                straightCells.Add(freeCells[i]);
            }

            position = freeCells[length - 1];
            taken.Add(position);
            positions.Add(position);

            if (segment == parameters.corners)
            {
                // The destination takes energy from any side.
                connections.Add(new List<Point2D>());
                break;
            }

            // A quarter turn either way, chosen among the turns that have room to go on.
            List<Point2D> turns = new List<Point2D>
            {
                GameplayUtils.RotateConnection(direction, 1),
                GameplayUtils.RotateConnection(direction, directionsCount - 1)
            };
            turns = turns.Where(x => GetFreeCells(levelModel, position, x, taken).Count > 0).ToList();

            if (turns.Count == 0)
            {
                return null;
            }

            Point2D entry = direction.Opposite();
            direction = turns[random.Next(turns.Count)];
            connections.Add(new List<Point2D> { entry, direction });
        }

        if (straightCells.Count < parameters.stars)
        {
            return null;
        }

        // Stars take distinct straight cells; a star passes the beam on unchanged.
        for (int i = 0; i < parameters.stars; i++)
        {
            int pick = random.Next(i, straightCells.Count);
            Point2D star = straightCells[pick];
            straightCells[pick] = straightCells[i];
            straightCells[i] = star;
        }

        int destinationIndex = positions.Count - 1;
        List<TileModel> tiles = new List<TileModel>();

        for (int i = 0; i < positions.Count; i++)
        {
            TileType tileType = i == 0 ? TileType.Source : i == destinationIndex ? TileType.Destination : TileType.Corner;
            tiles.Add(CreateTile(levelModel, tileType, tiles.Count, positions[i], connections[i]));
        }

        for (int i = 0; i < parameters.stars; i++)
        {
            tiles.Add(CreateTile(levelModel, TileType.Star, tiles.Count, straightCells[i], new List<Point2D>()));
        }

        List<TileModel> rotatableTiles = tiles.Where(x => x.tileType == TileType.Source || x.tileType == TileType.Corner).ToList();

        for (int i = 0; i < MAX_ROTATION_DRAWS; i++)
        {
            foreach (TileModel tile in rotatableTiles)
            {
                tile.rotation = random.Next(directionsCount);
                tile.Initialize();
            }

            if (rotatableTiles.Any(x => !x.IsProperlyRotated()) && !IsWon(levelModel))
            {
                return levelModel;
            }
        }

        return null;
    }

    /// <summary>
    /// The cells from position along direction up to the first cell that is off the board or
    /// taken.
    /// </summary>
    private static List<Point2D> GetFreeCells(LevelModel levelModel, Point2D position, Point2D direction, HashSet<Point2D> taken)
    {
        List<Point2D> freeCells = new List<Point2D>();
        Point2D next = levelModel.GetPositionByPositionAndConnection(position, direction);

        while (levelModel.ValidatePosition(next) && !taken.Contains(next))
        {
            freeCells.Add(next);
            next = levelModel.GetPositionByPositionAndConnection(next, direction);
        }

        return freeCells;
    }

    /// <summary>
    /// Created at rotation 0 and initialized before it joins the level, as LevelFactory does.
    /// </summary>
    private static TileModel CreateTile(LevelModel levelModel, TileType tileType, int id, Point2D position, List<Point2D> connections)
    {
        List<ConnectionLayer> connectionLayers = new List<ConnectionLayer> { new ConnectionLayer(connections) };
        TileModel tile = TileFactory.CreateTileModel(tileType, id, position, 0, connectionLayers, false, levelModel);
        tile.Initialize();
        levelModel.AddTile(tile);

        return tile;
    }

    /// <summary>
    /// Plays the level's start through GameplayModel; the game's own model energizes the level
    /// anew when it starts, so the energy left here does no harm.
    /// </summary>
    private static bool IsWon(LevelModel levelModel)
    {
        GameplayModel gameplayModel = new GameplayModel(levelModel);
        gameplayModel.PointsChanged = () => { };
        gameplayModel.Initialize();

        return gameplayModel.CheckVictoryConditions();
    }
}
