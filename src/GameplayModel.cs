/*
 * Holds the puzzle rules: rotating tiles on input, spreading energy from source tiles, counting
 * energized stars and flagging a win when every destination tile is energized. Each move replaces
 * gameplayEventData, which records rotated tile ids and, per source tile, a list of connection
 * records filled by the recursive energize pass; ParseGameplayEventData then collapses runs of
 * joint tiles into a single connection. Results leave through MoveCompleted and PointsChanged.
 * Initialize must run before input, since it creates the first event data and the Points tuple.
 * GetHintData runs the same traversal with the flag false between two clearing sweeps and also
 * replaces the stored event data.
 */
using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils;
using TapFramework.Utils.Math;
using UnityEngine.Events;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Structures;

public class GameplayModel
{
    public UnityAction<GameplayEventData> MoveCompleted;
    public UnityAction PointsChanged; 

    private GameplayEventData gameplayEventData;

    public GameplayModel(LevelModel levelModel)
    {
        this.levelModel = levelModel;
    }

    public LevelModel levelModel { get; private set; }
    public bool gameplayWon { get; private set; }
    public Tuple<int, int> Points { get; private set; }

    public void Initialize()
    {
        gameplayEventData = new GameplayEventData();
        Energize();
        CalculatePoints();
    }

    public void HandlePlayerInput(int id)
    {
        // Once won, further taps change nothing and raise no event; gameplayWon is never set back
        // to false here.
        if(gameplayWon)
        {
            return;
        }

        var tile = levelModel.GetTile(id);
        // Fresh data per move, so rotations and connections from the previous move are not
        // reported again.
        gameplayEventData = new GameplayEventData();
        if (tile != null)
        {
            // Tapping any linked tile rotates every tile in linkedTiles, and all their ids are
            // recorded.
            if(tile.linked)
            {
                foreach (var item in levelModel.linkedTiles)
                {
                    item.Rotate();
                    gameplayEventData.rotatedTilesID.Add(item.id);
                    
                }
            }
            else
            {
                tile.Rotate();
                gameplayEventData.rotatedTilesID.Add(tile.id);
            }
        }

        Energize();
        CalculatePoints();

        if (CheckVictoryConditions()) 
        {
            gameplayWon = true;
        }

        // MoveCompleted may have no subscribers, for example after the controller has unsubscribed
        // in OnDestroy.
        if(MoveCompleted != null)
        {
            MoveCompleted(gameplayEventData);
        }
    }

    public GameplayEventData GetCurrentConnectionData()
    {
        return gameplayEventData;
    }
    public GameplayEventData GetHintData()
    {
        // Replacing the field means GetCurrentConnectionData returns this hint data until the next
        // move or energize pass.
        gameplayEventData = new GameplayEventData();

        for (int x = 0; x < levelModel.size.x; x++)
        {
            for (int y = 0; y < levelModel.size.y; y++)
            {
                var tile = levelModel.GetTile(x, y);
                if( tile != null)
                {
                    tile.DeenergizeAndClearRecursiveCheck(false);
                }
            }
        }

        foreach (var sourceTile in levelModel.sourceTiles)
        {
            gameplayEventData.tileConnections[sourceTile.id] = new List<TileConnectionData>();

            sourceTile.RecursivlyEnergize(gameplayEventData.tileConnections[sourceTile.id], false);
        }

        for (int x = 0; x < levelModel.size.x; x++)
        {
            for (int y = 0; y < levelModel.size.y; y++)
            {
                TileModel tile = levelModel.GetTile(x, y);
                if (tile != null)
                {
                    // The second sweep clears state left by the hint traversal, so the tiles do
                    // not keep it.
                    tile.DeenergizeAndClearRecursiveCheck(false);
                }
            }
        }

        ParseGameplayEventData();

        return gameplayEventData;
    }

    private void Energize()
    {
        for (int x = 0; x < levelModel.size.x; x++)
        {
            for (int y = 0; y < levelModel.size.y; y++)
            {
                var tile = levelModel.GetTile(x, y);
                if( tile != null)
                {
                    // Every tile is cleared with the true flag first, so energy from the previous
                    // arrangement cannot survive a rotation.
                    tile.DeenergizeAndClearRecursiveCheck(true);
                }
            }
        }

        foreach (var startTile in levelModel.sourceTiles)
        {
            gameplayEventData.tileConnections[startTile.id] = new List<TileConnectionData>();

            startTile.RecursivlyEnergize(gameplayEventData.tileConnections[startTile.id], true);
        }

        ParseGameplayEventData();
    }

    private void ParseGameplayEventData()
    {
        foreach (var connectionPair in gameplayEventData.tileConnections)
        {
            // The first record in each source's list is the root the walk starts from.
            RecurseParseGameplayEventdata(connectionPair.Value.First(), connectionPair.Value);
        }
    }

    /// <summary>
    /// Depth-first walk over connection records. For a joint connection it follows joint
    /// connections in the same direction, appending each joint tile's id to passingTilesID and
    /// removing its record from the list, then retargets the connection to what leaves the last
    /// joint. Example: source to joint A to joint B to tile C, all one direction, gives
    /// passingTilesID [A, B] and target C, with A and B dropped from the list.
    /// </summary>
    private void RecurseParseGameplayEventdata(TileConnectionData data, List<TileConnectionData> tileConnectionDataList)
    {
        if (data == null)
        {
            return;
        }
     
        foreach(var connection in data.nextTileConnections)
        {
            if(connection.joint)
            {
                var jointData = connection.target;
                connection.passingTilesID.Add(jointData.currentTileID);
                tileConnectionDataList.Remove(jointData);
                    
                // Only a joint connection in the same direction continues the run; a turn or a
                // non-joint link ends it.
                var jointConnection = jointData.nextTileConnections.Find(x => x.direction == connection.direction && x.joint);

                while(jointConnection != null)
                {
                    jointData = jointConnection.target;
                    connection.passingTilesID.Add(jointData.currentTileID);
                    tileConnectionDataList.Remove(jointData);
                    jointConnection = jointData.nextTileConnections.Find(x => x.direction == connection.direction && x.joint);
                }
                // A last joint with no outgoing connection in the same direction ends the beam
                // there: the target is null and the passing tiles mark where it stops.
                connection.target = jointData.nextTileConnections.Find(x => x.direction == connection.direction)?.target;
            }
            // Recursion continues from the retargeted record, so collapsed joints are never
            // visited on their own; a null target returns at once.
            RecurseParseGameplayEventdata(connection.target, tileConnectionDataList);
        }
    }

    /// <summary>
    /// An empty destination list returns true, so such a level counts as won after the first input.
    /// </summary>
    public bool CheckVictoryConditions()
    {
        foreach (var destinationTile in levelModel.destinationTiles)
        {
            if (!destinationTile.IsEnergized())
            {
                return false;
            }
        }

        return true;
    }
    private void CalculatePoints()
    {
        int collected = 0;
        int total = levelModel.starTiles.Count;

        // The first call creates the tuple with zero collected, so a change event fires only if
        // stars are already energized.
        if(Points == null)
        {
            Points = new Tuple<int, int>(collected, total);
        }

        for (int x = 0; x < levelModel.size.x; x++)
        {
            for (int y = 0; y < levelModel.size.y; y++)
            {
                var tile = levelModel.GetTile(x, y);

                if (tile == null || tile.tileType != TileType.Star)
                {
                    continue;
                }

                if (tile.IsEnergized())
                {
                    collected++;
                }
            }
        }

        // Only a change in the collected count replaces Points and notifies, so moves that leave
        // the star count unchanged send nothing.
        if(Points.first != collected)
        {
            Points = new Tuple<int, int>(collected, total);

            PointsChanged.Dispatch();
        }
    }
}
