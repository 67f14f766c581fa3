using System;
using TapFramework.Utils.Math;

/// <summary>
/// How far from the tile centre a laser starts or ends on one unrotated side of a tile, in cells;
/// 0 lets the beam reach the centre.
/// </summary>
[Serializable]
public class ConnectionAnimationDistance
{
    public DirectionTetra direction;
    public float distance;
}
