/*
 * Holds a level as a jagged grid of tile models indexed [x][y], plus per-type lists (destination,
 * source, teleport, star) and a linked list. Apart from Initialize, which resets everything,
 * AddTile and PopTile are the only writers, and they update the grid and the lists together. Query
 * helpers scan the grid in x-then-y order. The line-walk helpers step outward from a position
 * until they hit a tile or leave the board, using Point2D.minusOne as the off-board value. Tiles
 * hold a reference to their level, so DeepClone rebuilds every tile against the new level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TapFramework.LevelPacks;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using TapFramework.Utils.Structures;

public class LevelModel : IDeepCloneable<LevelModel>
{
    public Point2D size { get; private set; }
    
    /// <summary>
    /// Indexed tiles[x][y], and each inner array has size.y cells. An empty cell is null.
    /// </summary>
    private TileModel[][] tiles;

    /// <summary>
    /// Teleport tiles read this list to find every other teleport. Types not named in AddTile's
    /// switch, such as corners, are kept only in the grid.
    /// </summary>
    public List<TeleportTileModel> teleportTiles  { get; private set; }
    public List<SourceTileModel> sourceTiles  { get; private set; }
    public List<TileModel> destinationTiles  { get; private set; }
    public List<TileModel> starTiles  { get; private set; }
    /// <summary>
    /// Every tile whose linked flag was set when it was added, whatever its type, so a tile can sit
    /// in both a type list and this one.
    /// </summary>
    public List<TileModel> linkedTiles { get; private set; }


    public LevelModel(Point2D size)
    {
        this.size = size;
        Initialize();
    }

    /// <summary>
    /// Public so a level can be reset: calling it again drops every tile and empties all lists,
    /// keeping size.
    /// </summary>
    public void Initialize()
    {
        tiles = new TileModel[size.x][];
        
        for (int i = 0; i < size.x; i++)
        {
            tiles[i] = new TileModel[size.y];
        }
        
        destinationTiles = new List<TileModel>();
        sourceTiles = new List<SourceTileModel>();
        teleportTiles = new List<TeleportTileModel>();
        starTiles = new List<TileModel>();
        linkedTiles = new List<TileModel>();
    }

    /// <summary>
    /// The position is used directly as an index with no ValidatePosition check, so it must lie
    /// inside size. A tile on an occupied cell throws before any list changes, which keeps grid and
    /// lists consistent.
    /// </summary>
    public void AddTile(TileModel tile)
    {
        if (tiles[tile.position.x][tile.position.y] != null)
        {
            throw new Exception("Already occupied!");
        }

        tiles[tile.position.x][tile.position.y] = tile;

        switch (tile.tileType)
        {
            case TileType.Destination:
                destinationTiles.Add(tile);
                break;
            case TileType.Source:
                // TileFactory builds a SourceTileModel for this type, so the cast matches tiles
                // made there.
                sourceTiles.Add(tile as SourceTileModel);
                break;
            case TileType.Teleport:
                teleportTiles.Add(tile as TeleportTileModel);
                break;
            case TileType.Star:
                starTiles.Add(tile);
                break;
        }

        if (tile.linked)
        {
            linkedTiles.Add(tile);
        }
    }

    public TileModel GetTile(Point2D position)
    {
        return tiles[position.x][position.y];
    }

    public TileModel GetTile(int i, int j)
    {
        return GetTile(new Point2D(i, j));
    }

    /// <summary>
    /// The id must belong to a placed tile. The lookup is a full grid scan through GetTile(int).
    /// </summary>
    public TileModel PopTile(int id)
    {
        return PopTile(GetTile(id).position);
    }

    public TileModel PopTile(Point2D position)
    {
        return PopTile(position.x, position.y);
    }

    /// <summary>
    /// Scans x-major. For each occupied cell it tests the (x+1, y) neighbour before the (x, y+1)
    /// one and returns the ids of the first pair found, or null if no two tiles touch. Example:
    /// tiles at (0,1), (1,1) and (0,2) give the ids at (0,1) and (1,1).
    /// </summary>
    public TapFramework.Utils.Structures.Tuple<int, int> FindTwoNearbyTilesID()
    {
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                if (i + 1 < size.x && GetTile(i, j) != null && GetTile(i + 1, j) != null)
                {
                    return new TapFramework.Utils.Structures.Tuple<int, int>(GetTile(i, j).id, GetTile(i+1, j).id);
                }
                if (j + 1 < size.y && GetTile(i, j) != null && GetTile(i, j+1) != null)
                {
                    return new TapFramework.Utils.Structures.Tuple<int, int>(GetTile(i, j).id, GetTile(i, j+1).id);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the grid cell and removes the tile from whichever per-type and linked lists AddTile
    /// put it in. An empty cell gives null.
    /// </summary>
    public TileModel PopTile(int i, int j)
    {
        TileModel tile = GetTile(i, j);

        if (tile == null)
        {
            return null;
        }

        // Only the cell is cleared; the tile keeps its own position, so it can be added again with
        // AddTile.
        tiles[i][j] = null;
        
        // TileModel does not override Equals, so these list lookups match by reference.
        switch (tile.tileType)
        {
            case TileType.Destination:
                if (destinationTiles.Contains(tile))
                {
                    destinationTiles.Remove(tile);
                }
                break;
            case TileType.Star:
                if (starTiles.Contains(tile))
                {
                    starTiles.Remove(tile);
                }
                break;
            case TileType.Source:
                if (sourceTiles.Contains(tile as SourceTileModel))
                {
                    sourceTiles.Remove(tile as SourceTileModel);
                }
                break;
            case TileType.Teleport:
                if (teleportTiles.Contains(tile as TeleportTileModel))
                {
                    teleportTiles.Remove(tile as TeleportTileModel);
                }
                break;
        }
        
        if (tile.linked)
        {
            linkedTiles.Remove(tile);
        }

        return tile;
    }

    /// <summary>
    /// Returns -1 when no tile is placed. It reads ids from the whole grid, not from the type
    /// lists.
    /// </summary>
    public int FindHighestTileID()
    {
        int highestID = -1;
        
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                if (tiles[i][j] != null && tiles[i][j].id > highestID)
                {
                    highestID = tiles[i][j].id;
                }
            }
        }

        return highestID;
    }
    
    /// <summary>
    /// Linear scan. If ids repeat, the first match in x-then-y order wins; null means no tile has
    /// this id.
    /// </summary>
    public TileModel GetTile(int id)
    {
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                if (tiles[i][j] != null && tiles[i][j].id == id)
                {
                    return tiles[i][j];
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Checks bounds only, not occupancy. Any negative coordinate fails, so Point2D.minusOne can
    /// never pass as a real position.
    /// </summary>
    public bool ValidatePosition(Point2D position)
    {
        if (position.x < 0 || position.x >= size.x || position.y < 0 || position.y >= size.y)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Any exception from the DirectionTetra conversion counts as invalid, so this accepts exactly
    /// the offsets that conversion accepts.
    /// </summary>
    public bool ValidateDirection(Point2D direction)
    {
        try
        {
            direction.ToDirection<DirectionTetra>();
        }
        catch
        {
            return false;
        }

        return true;
    }

    public List<Point2D> GetEmptyPositions()
    {
        List<Point2D> emptyPositions = new List<Point2D>();
        
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                Point2D position = new Point2D(i, j);
                
                if (GetTile(position) == null)
                {
                    emptyPositions.Add(position);
                }
            }
        }

        return emptyPositions;
    }

    /// <summary>
    /// Returns the bounding box of occupied cells as (size, shift): size is max minus min plus one
    /// on each axis, and shift is the minimum corner. Example: tiles at (2,1) and (4,3) give size
    /// (3,3) and shift (2,1).
    /// </summary>
    public TapFramework.Utils.Structures.Tuple<Point2D, Point2D> FindRealContentSizeAndShift()
    {
        int minX = int.MaxValue;
        int maxX = 0;
        
        int minY = int.MaxValue;
        int maxY = 0;
        
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                if (GetTile(i, j) != null)
                {
                    if (i < minX)
                    {
                        minX = i;
                    }
                
                    if (i > maxX)
                    {
                        maxX = i;
                    }
                
                    if (j < minY)
                    {
                        minY = j;
                    }
                
                    if (j > maxY)
                    {
                        maxY = j;
                    }
                }
            }
        }

        return new TapFramework.Utils.Structures.Tuple<Point2D, Point2D>(new Point2D(maxX - minX + 1, maxY - minY + 1), new Point2D(minX, minY));
    }
    
    public List<Point2D> GetAdjacentPositions(Point2D position)
    {
        List<Point2D> adjacentPositions = new List<Point2D>();

        // Casts each index below the enum's name count to DirectionTetra, so it visits underlying
        // values 0 to n-1. Off-board neighbours are dropped, so edge cells get fewer entries.
        for (int i = 0; i < Enum.GetNames(typeof(DirectionTetra)).Length; i++)
        {
            Point2D connection = Point2D.FromDirection((DirectionTetra)i);
            Point2D checkPosition = GetPositionByPositionAndConnection(position, connection);
            
            if (ValidatePosition(checkPosition))
            {
                adjacentPositions.Add(checkPosition);   
            }
        }

        return adjacentPositions;
    }

    /// <summary>
    /// Walks outward along connection, growing each nonzero component by one per step, and returns
    /// the first tile found, skipping empty cells. Returns null once the walk leaves the board.
    /// Example: from (1,1) with (1,0) it checks (2,1), then (3,1); a diagonal (1,1) checks (2,2),
    /// then (3,3).
    /// </summary>
    public TileModel GetTileByPositionAndConnectionInLine(Point2D position, Point2D connection)
    {
        Point2D currentConnection = connection;
        
        Point2D nextAdjacentPosition = GetPositionByPositionAndConnection(position, currentConnection);
        
        if (nextAdjacentPosition == Point2D.minusOne)
        {
            return null;
        }

        while (nextAdjacentPosition != Point2D.minusOne)
        {
            TileModel nextTile = GetTile(nextAdjacentPosition);
            
            if (nextTile != null)
            {
                return nextTile;
            }
            
            currentConnection = new Point2D(currentConnection.x + MathInt.Sign(currentConnection.x), currentConnection.y + MathInt.Sign(currentConnection.y));
            nextAdjacentPosition = GetPositionByPositionAndConnection(position, currentConnection);
        }

        return null;
    }
    
    /// <summary>
    /// Same walk as GetTileByPositionAndConnectionInLine, but it records every visited cell,
    /// including the occupied one that stops it. An empty list means the first step already leaves
    /// the board.
    /// </summary>
    public List<Point2D> GetPathByPositionAndConnection(Point2D position, Point2D connection)
    {
        List<Point2D> path = new List<Point2D>();
        
        Point2D currentConnection = connection;
        
        Point2D nextAdjacentPosition = GetPositionByPositionAndConnection(position, currentConnection);
        
        if (nextAdjacentPosition == Point2D.minusOne)
        {
            return path;
        }

        while (nextAdjacentPosition != Point2D.minusOne)
        {
            TileModel nextTile = GetTile(nextAdjacentPosition);
            
            path.Add(nextAdjacentPosition);

            if (nextTile != null)
            {
                return path;
            }
            
            currentConnection = new Point2D(currentConnection.x + MathInt.Sign(currentConnection.x), currentConnection.y + MathInt.Sign(currentConnection.y));
            nextAdjacentPosition = GetPositionByPositionAndConnection(position, currentConnection);
        }

        return path;
    }

    /// <summary>
    /// Looks only at the immediate cell, unlike the in-line walk. An off-board step yields
    /// Point2D.minusOne, which fails ValidatePosition and gives null.
    /// </summary>
    public TileModel GetTileByPositionAndConnection(Point2D position, Point2D connection)
    {
        Point2D adjacentPosition = GetPositionByPositionAndConnection(position, connection);
        
        if (!ValidatePosition(adjacentPosition))
        {
            return null;
        }

        return GetTile(adjacentPosition);
    }

    public Point2D GetPositionByPositionAndConnection(Point2D position, Point2D connection)
    {
        Point2D adjacentPosition = position + connection;

        if (ValidatePosition(adjacentPosition))
        {
            return adjacentPosition;
        }

        return Point2D.minusOne;
    }

    /// <summary>
    /// Offset from source to destination. Example: (1,2) to (3,2) gives (2,0), which can span more
    /// than one cell.
    /// </summary>
    public Point2D GetConnectionBySourceAndDestination(Point2D source, Point2D destination)
    {
        return destination - source;
    }

    /// <summary>
    /// Each tile is cloned against the new level, so its level reference (used by teleports and
    /// EnergizeFurther) points at the clone. Tiles go through AddTile in x-then-y order, which
    /// rebuilds the clone's type and linked lists.
    /// </summary>
    public LevelModel DeepClone()
    {
        LevelModel clone = LevelFactory.CreateLevelModel(size);

        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                TileModel tile = GetTile(i, j);

                if (tile != null)
                {
                    clone.AddTile(tile.DeepClone(clone));   
                }
            }
        }

        return clone;
    }
}

/// <summary>
/// Stored form of a level, whose tiles are SerializedTileModel entries that TileFactory turns back
/// into tile models.
/// </summary>
public class SerializedLevelModel : LevelConfig
{
    public int id;
    public Point2D size;
    public List<SerializedTileModel> serializedTiles;
}
