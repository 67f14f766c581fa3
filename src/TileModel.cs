/*
 * Models tiles and the energy pass over them. A source starts a depth-first walk: each tile's
 * RecursivlyEnergize energizes one connection layer, appends a TileConnectionData entry to a
 * shared list and links it from the caller's entry. It then calls EnergizeFurther on its outgoing
 * sides, which finds the nearest tile on that line and recurses. Tiles keep unrotated
 * connectionLayers plus a rotated copy built by Initialize, and the rotated flag picks which set a
 * pass uses. Visited marks stop loops and must be cleared with DeenergizeAndClearRecursiveCheck
 * before the next pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using UnityEngine;

[Serializable]
public class ConnectionLayer : IDeepCloneable<ConnectionLayer>
{
    public bool energized;
    public List<Point2D> connections;
    public bool recursivelyChecked;

    public ConnectionLayer()
    {
        energized = false;
        connections = new List<Point2D>();
    }

    /// <summary>
    /// Stores the given list itself, not a copy, and turns null into an empty list.
    /// recursivelyChecked starts false.
    /// </summary>
    public ConnectionLayer(List<Point2D> connections, bool energized = false)
    {
        this.connections = connections ?? new List<Point2D>();
        this.energized = energized;
    }

    /// <summary>
    /// Copies both flags and rebuilds the offsets into a new list, so editing the clone's
    /// connections leaves this layer untouched.
    /// </summary>
    public ConnectionLayer DeepClone()
    {
        ConnectionLayer clone = new ConnectionLayer();

        clone.energized = energized;
        clone.recursivelyChecked = recursivelyChecked;
        clone.connections = new List<Point2D>();

        foreach (Point2D connection in connections)
        {
            clone.connections.Add(new Point2D(connection.x, connection.y));
        }

        return clone;
    }
}

/// <summary>
/// Accepts energy from any side and ends the walk there: it energizes only its first layer and
/// never calls EnergizeFurther.
/// </summary>
public class DestinationTileModel : TileModel
{
    public DestinationTileModel(int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, LevelModel levelModel)
        : base(id, position, rotation, connectionLayers, linked, TileType.Destination, levelModel)
    {
    }

    public override bool HasConnection(Point2D connection, bool rotated)
    {
        return true;
    }
    
    /// <summary>
    /// Always returns true, so EnergizeFurther never takes its already-visited branch for a
    /// destination. Two tiles reaching it add two entries carrying its id.
    /// </summary>
    public override bool RecursivlyEnergize(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = true;
        }
        else
        {
            connectionLayers[0].energized = true;

        }

        TileConnectionData tileConnection = new TileConnectionData();
        tileConnection.currentTileID = id;

        // The caller link is skipped while the list is still empty, that is, when the destination
        // is the pass's first entry.
        if (tileConnections.Count > 0)
        {
            invokerData.nextTileConnections.Add(new SingleConnection(tileConnection, connection.Opposite()));
        }

        tileConnections.Add(tileConnection);

        return true;
    }
}

/// <summary>
/// One edge out of an entry. target is null when the line runs off the board, direction zero
/// appears on teleport jumps and source layer links, and joint is set on edges into stars and
/// tunnels. passingTilesID starts empty and is not filled here.
/// </summary>
public class SingleConnection
{
    public TileConnectionData target;
    public Point2D direction;
    public bool joint;
    public List<int> passingTilesID;

    public SingleConnection(TileConnectionData target, Point2D direction, bool joint = false)
    {
        this.target = target;
        this.direction = direction;
        this.joint = joint;
        this.passingTilesID = new List<int>();
    }
}

/// <summary>
/// A node of the pass graph; currentTileID stays -1 until a tile fills it in. Entries made only as
/// edge targets for blocked or already-visited tiles are never added to the shared list.
/// </summary>
public class TileConnectionData
{
    public int currentTileID;
    public List<SingleConnection> nextTileConnections;

    public TileConnectionData()
    {
        nextTileConnections = new List<SingleConnection>();
        currentTileID = -1;
    }
}

public class GameplayEventData
{
    public Dictionary<int, List<TileConnectionData>> tileConnections;
    public List<int> rotatedTilesID;

    public GameplayEventData()
    {
        tileConnections = new Dictionary<int, List<TileConnectionData>>();
        rotatedTilesID = new List<int>();
    }
}

/// <summary>
/// Holds the unrotated layers plus the rotation count; Initialize on the built tile derives the
/// rotated set. A null layer list becomes empty.
/// </summary>
[Serializable]
public class SerializedTileModel
{
    public Point2D position;
    public int id;
    public TileType tileType;
    public bool linked;
    public int rotation;
    public List<ConnectionLayer> connectionLayers;

    public SerializedTileModel(TileType tileType, Point2D position, int id, int rotation, List<ConnectionLayer> connectionLayers, bool linked)
    {
        this.position = position;
        this.id = id;
        this.connectionLayers = connectionLayers ?? new List<ConnectionLayer>();
        this.tileType = tileType;
        this.rotation = rotation;
        this.linked = linked;
    }
}

/// <summary>
/// Stays energized: the constructor marks every given layer energized, and its reset clears only
/// the visited marks.
/// </summary>
public class SourceTileModel : TileModel
{
    public SourceTileModel(int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, LevelModel levelModel)
        : base(id, position, rotation, connectionLayers, linked, TileType.Source, levelModel)
    {
        // Tests the parameter, not the stored list. With null, the base constructor adds one fresh
        // layer, and that layer stays unenergized here.
        if (connectionLayers != null)
        {
            foreach (ConnectionLayer connectionLayer in connectionLayers)
            {
                connectionLayer.energized = true;
            }
        }
    }
    
    /// <summary>
    /// Leaves energized set so the source still shows as powered between passes. Only
    /// recursivelyChecked is reset, so the next pass can enter each layer again.
    /// </summary>
    public override void DeenergizeAndClearRecursiveCheck(bool rotated)
    {
        foreach (ConnectionLayer connectionLayer in rotated ? rotatedConnectionLayers : connectionLayers)
        {
            connectionLayer.recursivelyChecked = false;
        }
    }

    /// <summary>
    /// Entry point of a pass. Point2D.zero makes the base method take the first layer not yet
    /// checked, whatever its connections, so each call energizes the next layer. Later layers hang
    /// off the first layer's entry by a zero-direction link, as a teleport jump does, so the walk
    /// from the list's first entry reaches them all.
    /// </summary>
    public void RecursivlyEnergize(List<TileConnectionData> tileConnections, bool rotated)
    {
        // Walks rotatedConnectionLayers even when rotated is false, so Initialize must have run.
        // The loop variable is unused and only sets the number of calls, one per layer.
        foreach (ConnectionLayer connectionLayer in rotatedConnectionLayers)
        {
            // On the first call the list is empty, FirstOrDefault gives null, and the base method
            // creates the source's own entry with no incoming link.
            base.RecursivlyEnergize(tileConnections, Point2D.zero, tileConnections.FirstOrDefault(), rotated);
        } 
    }

    /// <summary>
    /// Returning false makes a neighbour that points back into the source see it as already
    /// visited. EnergizeFurther then adds a detached edge carrying the source's id, unless an entry
    /// with that id already links to the neighbour.
    /// </summary>
    public override bool RecursivlyEnergize(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        return false;
    }
}

/// <summary>
/// Lets energy cross in a straight line once per axis. Entering on one side records both that side
/// and its opposite, so a second pass along the same axis from either end returns false, while a
/// crossing pass on the other axis still gets in.
/// </summary>
public class StarTileModel : TileModel
{
    private List<Point2D> recursiveCheckDirections;
    
    public StarTileModel(int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, LevelModel levelModel)
        : base(id, position, rotation, connectionLayers, linked, TileType.Star, levelModel)
    {
        recursiveCheckDirections = new List<Point2D>();
    }

    public override bool HasConnection(Point2D connection, bool rotated)
    {
        return true;
    }

    public override bool RecursivlyEnergize(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        if (recursiveCheckDirections.Contains(connection) || recursiveCheckDirections.Contains(connection.Opposite()))
        {
            return false;
        }
        
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = true;
        }
        else
        {
            connectionLayers[0].energized = true;

        }

        recursiveCheckDirections.Add(connection);
        recursiveCheckDirections.Add(connection.Opposite());

        TileConnectionData tileConnection = new TileConnectionData();
        tileConnection.currentTileID = id;

        if (invokerData != null)
        {
            invokerData.nextTileConnections.Add(new SingleConnection(tileConnection, connection.Opposite(), true));
        }

        tileConnections.Add(tileConnection);
        
        // connection points back at the caller, so its opposite continues the same line. Energy
        // from the tile at x-1 arrives as (-1,0) and leaves toward (1,0).
        EnergizeFurther(tileConnections, connection.Opposite(), tileConnection, rotated);

        return true;
    }
    
    /// <summary>
    /// Clears every recorded side and the chosen set's first layer. Star layers never get
    /// recursivelyChecked set, so it is left alone.
    /// </summary>
    public override void DeenergizeAndClearRecursiveCheck(bool rotated)
    {
        recursiveCheckDirections.Clear();
        
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = false;
        }
        else
        {
            connectionLayers[0].energized = false;

        }
    }
}

/// <summary>
/// Entering one teleport energizes it and then every other teleport in the level, each of which
/// sends energy on from the side opposite the entry.
/// </summary>
public class TeleportTileModel : TileModel
{
    /// <summary>
    /// Entry sides seen this pass, plus exit sides set by EnergizeTeleported. Unlike the star, a
    /// side and its opposite are tracked separately.
    /// </summary>
    private List<Point2D> recursiveCheckDirections;
    
    public TeleportTileModel(int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, LevelModel levelModel)
        : base(id, position, rotation, connectionLayers, linked, TileType.Teleport, levelModel)
    {
        recursiveCheckDirections = new List<Point2D>();
    }

    public override bool HasConnection(Point2D connection, bool rotated)
    {
        return true;
    }

    public override bool RecursivlyEnergize(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        if (recursiveCheckDirections.Contains(connection))
        {
            return false;
        }
        
        recursiveCheckDirections.Add(connection);
        
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = true;
        }
        else
        {
            connectionLayers[0].energized = true;
        }

        TileConnectionData tileConnection = new TileConnectionData();
        tileConnection.currentTileID = id;

        if (invokerData != null)
        {
            invokerData.nextTileConnections.Add(new SingleConnection(tileConnection, connection.Opposite()));
        }

        tileConnections.Add(tileConnection);

        // Reads the level's teleportTiles list, so only teleports placed through
        // LevelModel.AddTile take part. The reference test skips this tile itself.
        foreach (TeleportTileModel teleportTile in levelModel.teleportTiles)
        {
            if (teleportTile != this)
            {
                teleportTile.EnergizeTeleported(tileConnections, connection, tileConnection, rotated);
            }
        }

        return true;
    }

    /// <summary>
    /// Acts as the far end of a jump: links from the entered teleport's entry with a zero
    /// direction, records its exit side and spreads energy out of that side only. It calls no other
    /// teleport, so a jump makes exactly one hop.
    /// </summary>
    public bool EnergizeTeleported(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = true;
        }
        else
        {
            connectionLayers[0].energized = true;
        }

        // Example: energy entering the other teleport from the tile at x-1 arrives as (-1,0). This
        // one exits toward (1,0) and records it, so energy later pushed back into it from the tile
        // at x+1, which arrives as (1,0), is refused.
        recursiveCheckDirections.Add(connection.Opposite());

        TileConnectionData tileConnection = new TileConnectionData();
        tileConnection.currentTileID = id;

        if (invokerData != null)
        {
            invokerData.nextTileConnections.Add(new SingleConnection(tileConnection, Point2D.zero));
        }

        tileConnections.Add(tileConnection);
        
        EnergizeFurther(tileConnections, connection.Opposite(), tileConnection, rotated);

        return true;
    }

    public override void DeenergizeAndClearRecursiveCheck(bool rotated)
    {
        recursiveCheckDirections.Clear();
        
        if (rotated)
        {
            rotatedConnectionLayers[0].energized = false;
        }
        else
        {
            connectionLayers[0].energized = false;
        }
    }
}

/// <summary>
/// Builds the subclass matching a tile type, each with its own copy of the layers; unlisted types
/// such as Empty give null. The built tile has no rotated layers until Initialize is called.
/// </summary>
public static class TileFactory
{
    public static TileModel CreateTileModel(TileType tileType, int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, LevelModel levelModel)
    {
        switch(tileType)
        {
            case TileType.Source:
                return new SourceTileModel(id, position, rotation, connectionLayers.DeepClone(), linked, levelModel);
            
            case TileType.Teleport:
                return new TeleportTileModel(id, position, rotation, connectionLayers.DeepClone(), linked, levelModel);
            
            case TileType.Star:
                return new StarTileModel(id, position, rotation, connectionLayers.DeepClone(), linked, levelModel);

            case TileType.Destination:
                return new DestinationTileModel(id, position, rotation, connectionLayers.DeepClone(), linked, levelModel);

            case TileType.Corner:
            case TileType.DoubleCorner:
            case TileType.Divider3:
            case TileType.Divider4:
            case TileType.Tunnel:
            case TileType.Block:
                return new TileModel(id, position, rotation, connectionLayers.DeepClone(), linked, tileType, levelModel);
                
            default:
                return null;
        }
    }

    public static TileModel CreateTileModel(SerializedTileModel serializedTileModel, LevelModel levelModel)
    {
        return CreateTileModel(serializedTileModel.tileType,serializedTileModel.id,serializedTileModel.position,serializedTileModel.rotation,serializedTileModel.connectionLayers.DeepClone(), serializedTileModel.linked, levelModel);
    }

    /// <summary>
    /// Uses the unrotated layers and the rotation count, not rotatedConnectionLayers.
    /// </summary>
    public static SerializedTileModel SerializeTileModel(TileModel tileModel)
    {
        return new SerializedTileModel(tileModel.tileType, tileModel.position, tileModel.id, tileModel.rotation, tileModel.connectionLayers.DeepClone(), tileModel.linked);
    }
}

/// <summary>
/// Used directly for plain tile types; subclasses override the energy methods. Each energy method
/// reads and writes whichever layer set the rotated flag picks.
/// </summary>
public class TileModel
{
    /// <summary>
    /// Built by Initialize and recomputed on each Rotate from connectionLayers; null until
    /// Initialize runs.
    /// </summary>
    public List<ConnectionLayer> rotatedConnectionLayers { get; private set; }
    public List<ConnectionLayer> connectionLayers  { get; private set; }
    public Point2D position;
    public int id;
    public TileType tileType;
    public int rotation;
    public bool linked;
    
    protected readonly LevelModel levelModel;
    
    public TileModel(int id, Point2D position, int rotation, List<ConnectionLayer> connectionLayers, bool linked, TileType tileType, LevelModel levelModel)
    {
        this.position = position;
        this.id = id;
        // Kept non-empty so subclasses and IsProperlyRotated can read the first layer without a
        // count check.
        this.connectionLayers = connectionLayers ?? new List<ConnectionLayer>();

        if (this.connectionLayers.Count == 0)
        {
            this.connectionLayers.Add(new ConnectionLayer());
        }
        
        this.tileType = tileType;
        this.rotation = rotation;
        this.levelModel = levelModel;
        this.linked = linked;
    }

    /// <summary>
    /// The order is required: CloneConnnectionLayers sizes the rotated list to match, and
    /// ApplyRotation then overwrites it by index.
    /// </summary>
    public void Initialize()
    {
        CloneConnnectionLayers();
        ApplyRotation();
    }

    public virtual bool HasConnection(Point2D connection, bool rotated)
    {
        foreach (ConnectionLayer connectionLayer in rotated ? rotatedConnectionLayers : connectionLayers)
        {
            if (connectionLayer.connections.Contains(connection))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Edits only the unrotated layers, so call Initialize again to bring the rotated set in step.
    /// Throws if any layer already holds the offset, or if the tile already has as many connections
    /// as DirectionTetra has items. Missing layers are created up to layerNumber: with one layer,
    /// adding to layer 2 creates layers 1 and 2.
    /// </summary>
    public void AddConnection(int layerNumber, Point2D connection)
    {
        int connectionsCount = 0;
        
        foreach (ConnectionLayer connectionLayer in connectionLayers)
        {
            if (connectionLayer.connections.Contains(connection))
            {
                throw new Exception("Connectioin already exists!");
            }
            
            connectionsCount += connectionLayer.connections.Count;
        }

        if (connectionsCount >= EnumExtensions.NumItems(typeof(DirectionTetra)))
        {
            throw new Exception("Connection count per tile exceeded!");
        }
        
        if (layerNumber >= connectionLayers.Count)
        {
            for (int i = connectionLayers.Count; i < layerNumber + 1; i++)
            {
                connectionLayers.Add(new ConnectionLayer());
            }
        }

        connectionLayers[layerNumber].connections.Add(connection);
    }

    /// <summary>
    /// Finds the layer holding the entry side (connection points back at the caller), or, for
    /// Point2D.zero, the first unvisited layer. It marks that layer visited and energized and
    /// spreads through all its sides. Only that layer lights, so a two-layer tile carries two
    /// separate paths. Returns false if the layer was already visited or no layer has the side.
    /// </summary>
    public virtual bool RecursivlyEnergize(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData invokerData, bool rotated)
    {
        foreach (ConnectionLayer connectionLayer in rotated ? rotatedConnectionLayers : connectionLayers)
        {
            // AddConnection keeps offsets unique across layers, so a nonzero connection can match
            // only one layer.
            if (connectionLayer.connections.Contains(connection) || (connection == Point2D.zero && !connectionLayer.recursivelyChecked))
            {
                if (connectionLayer.recursivelyChecked)
                {
                    return false;
                }
                
                connectionLayer.recursivelyChecked = true;
                connectionLayer.energized = true;

                TileConnectionData tileConnection = new TileConnectionData();
                tileConnection.currentTileID = id;

                if (invokerData != null)
                {
                    invokerData.nextTileConnections.Add(new SingleConnection(tileConnection, connection.Opposite(), tileType == TileType.Tunnel));
                }

                tileConnections.Add(tileConnection);

                // The entry side is included, so EnergizeFurther also probes the caller. The
                // caller normally answers false, and the back-edge check finds its existing link
                // to this tile, so no extra edge is added.
                foreach (Point2D checkConnection in connectionLayer.connections)
                {
                    EnergizeFurther(tileConnections, checkConnection, tileConnection, rotated);
                }

                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Three outcomes along the line: no tile before the edge gives an open edge with a null
    /// target, and a tile lacking the matching side gets a detached, unenergized entry. A matching
    /// tile is energized recursively.
    /// </summary>
    protected void EnergizeFurther(List<TileConnectionData> tileConnections, Point2D connection, TileConnectionData currentTileConnectionData, bool rotated)
    {
        TileModel adjacentTile = levelModel.GetTileByPositionAndConnectionInLine(position, connection);
                            
        if (adjacentTile != null)
        {
            if (adjacentTile.HasConnection(connection.Opposite(), rotated))
            {
                bool newlyEnergized = adjacentTile.RecursivlyEnergize(tileConnections, connection.Opposite(), currentTileConnectionData, rotated);

                // The neighbour was already visited or refused entry. An edge is added only if
                // none of the neighbour's entries already links to this tile, so a contact found
                // from both ends is recorded once.
                if (!newlyEnergized)
                {
                    List<TileConnectionData> tilesDataConnectedWithAdjacentTile = tileConnections.FindAll(x => x.currentTileID == adjacentTile.id);

                    if (!tilesDataConnectedWithAdjacentTile.Any(x => x.nextTileConnections.Any(y => y.target != null && y.target.currentTileID == id)))
                    {
                        TileConnectionData adjacentTileData = new TileConnectionData();
                        adjacentTileData.currentTileID = adjacentTile.id;
                        currentTileConnectionData.nextTileConnections.Add(new SingleConnection(adjacentTileData, connection));   
                    }
                }
            }
            else
            {
                TileConnectionData adjacentTileData = new TileConnectionData();
                adjacentTileData.currentTileID = adjacentTile.id;
                currentTileConnectionData.nextTileConnections.Add(new SingleConnection(adjacentTileData, connection));
            }
        }
        else
        {
            currentTileConnectionData.nextTileConnections.Add(new SingleConnection(null, connection));
        }
    }

    /// <summary>
    /// Subclasses override this to also clear their side lists, and the source keeps its energized
    /// flag.
    /// </summary>
    public virtual void DeenergizeAndClearRecursiveCheck(bool rotated)
    {
        foreach (ConnectionLayer connectionLayer in rotated ? rotatedConnectionLayers : connectionLayers)
        {
            connectionLayer.recursivelyChecked = false;
            connectionLayer.energized = false;
        }
    }

    /// <summary>
    /// Reads rotatedConnectionLayers whichever set the pass used. True only when every layer is
    /// energized, so a two-layer tile with one path lit reports false.
    /// </summary>
    public bool IsEnergized()
    {
        bool isEnergized = true;

        foreach (var rotatedConnectionLayer in rotatedConnectionLayers)
        {
            isEnergized &= rotatedConnectionLayer.energized;
        }

        return isEnergized;
    }

    private void CloneConnnectionLayers()
    {
        rotatedConnectionLayers = new List<ConnectionLayer>();
        
        foreach (ConnectionLayer connectionLayer in connectionLayers)
        {
            rotatedConnectionLayers.Add(connectionLayer.DeepClone());
        }
    }

    public void Rotate()
    {
        // Wraps at the number of DirectionTetra names; with four, rotation 3 becomes 0.
        rotation = (rotation + 1) % Enum.GetNames(typeof(DirectionTetra)).Length;

        ApplyRotation();
    }

    /// <summary>
    /// Always rotates from the unrotated layers by the full count, so rotations never compound.
    /// Needs the rotated list to have as many entries as connectionLayers.
    /// </summary>
    private void ApplyRotation()
    {
        for (int i = 0; i < connectionLayers.Count; i++)
        {
            rotatedConnectionLayers[i] = GameplayUtils.RotateConnectionLayer(connectionLayers[i], rotation);
        }
    }
    
    /// <summary>
    /// Types listed first pass at any rotation, and DoubleCorner and Tunnel accept 0 or 2. Corner
    /// and Divider3 need 0.
    /// </summary>
    public bool IsProperlyRotated()
    {
        switch (tileType)
        {
            case TileType.Empty:
            case TileType.Destination:
            case TileType.Divider4:
            case TileType.Block:
            case TileType.Teleport:
            case TileType.Star:
                return true;
            
            case TileType.DoubleCorner:
            case TileType.Tunnel:
                return rotation == 0 || rotation == 2;

            case TileType.Corner:
            case TileType.Divider3:
                return rotation == 0;

            // Depends on the first layer: one or three sides need 0, and four sides pass at any
            // rotation. Two opposite sides accept 0 or 2, two bent sides need 0, and no sides
            // passes.
            case TileType.Source:
                if (connectionLayers[0].connections.Count == 1 || connectionLayers[0].connections.Count == 3)
                {
                    return rotation == 0;
                }
                
                if (connectionLayers[0].connections.Count == 4)
                {
                    return true;
                }

                if (connectionLayers[0].connections.Count == 2)
                {
                    if (connectionLayers[0].connections[0] == connectionLayers[0].connections[1].Opposite())
                    {
                        return rotation == 0 || rotation == 2;
                    }
                    else
                    {
                        return rotation == 0;
                    }
                }
                
                return true;

            default:
                return true;
        }

    }

    /// <summary>
    /// Builds the same subclass from the unrotated layers and rotation, then Initialize derives the
    /// rotated set. Subclass side lists start empty, and the clone points at the given level, so
    /// its teleports search that level's list.
    /// </summary>
    public TileModel DeepClone(LevelModel levelModel)
    {
        TileModel clonedTileModel = TileFactory.CreateTileModel(tileType, id, position, rotation, connectionLayers, linked, levelModel);
        clonedTileModel.Initialize();

        return clonedTileModel;
    }
}
