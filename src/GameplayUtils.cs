/*
 * Rotates connection directions by whole steps of DirectionTetra.
 */
using System.Collections.Generic;
using TapFramework.Utils.Math;

public static class GameplayUtils
{
    public static Point2D RotateConnection(Point2D connectionToRotate, int rot)
    {
        // The direction's int value plus rot wraps by the enum's name count; with four names, 3
        // rotated by 2 gives 5 % 4 = 1.
        return Point2D.FromDirection((DirectionTetra)(((int)connectionToRotate.ToDirection() + rot) % System.Enum.GetNames(typeof(DirectionTetra)).Length));
    }

    public static ConnectionLayer RotateConnectionLayer(ConnectionLayer layerToRotate, int rot)
    {
        var connections = new List<Point2D>();

        foreach (var connection in layerToRotate.connections)
        {
            connections.Add(RotateConnection(connection, rot));
        }

        // Only connections are replaced; other layer fields come from the clone.
        var connectionLayer = layerToRotate.DeepClone();
        connectionLayer.connections = connections;
        return connectionLayer;
    }
}
