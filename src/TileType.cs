/// <summary>
/// Kind of a board cell; Empty is a cell with no tile, which TileFactory turns into null.
/// </summary>
public enum TileType
{
    Empty,
    Source,
    Destination,
    Corner,
    DoubleCorner,
    Divider3,
    Divider4,
    Tunnel,
    Block,
    Star,
    Teleport
}
