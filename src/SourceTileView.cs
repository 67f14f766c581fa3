/*
 * Tile view that keeps all of TileView's behaviour unchanged.
 */
using UnityEngine;

public class SourceTileView : TileView
{
}
