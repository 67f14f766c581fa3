using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils.Behaviours;
using TapFramework.Utils.Math;
using UnityEngine;

/// <summary>
/// Makes the view of one tile from the prefab of its type, placed on the board and dressed in the
/// catalogue graphics and the current theme's colours.
/// </summary>
public class TileViewFactory : Singleton<TileViewFactory>
{
    [SerializeField]
    private SourceTileView sourceTileViewPrefab;
    [SerializeField]
    private StarTileView starTileViewPrefab;
    [SerializeField]
    private TeleportTileView teleportTileViewPrefab;
    [SerializeField]
    private DestinationTileView destinationTileViewPrefab;
    [SerializeField]
    private CustomTileView customTileViewPrefab;
    [SerializeField]
    private TilesGraphicsContainer tilesGraphicsContainer;

    /// <summary>
    /// One unit a cell, with the bounding box of the board's tiles centred on the parent's origin:
    /// a 3-wide content puts its columns at -1, 0 and 1.
    /// </summary>
    public static TileView CreateTileView(TileModel tileModel, Transform parent, LevelModel levelModel)
    {
        TileView tileView = Object.Instantiate(Instance.GetPrefab(tileModel.tileType), parent);

        var sizeAndShift = levelModel.FindRealContentSizeAndShift();
        Point2D size = sizeAndShift.first;
        Point2D shift = sizeAndShift.second;
        tileView.transform.localPosition = new Vector3(
            tileModel.position.x - shift.x - (size.x - 1) / 2f,
            tileModel.position.y - shift.y - (size.y - 1) / 2f,
            0);

        // The catalogue picks the sprite from the design connections; the tile's rotation is
        // applied by the view on top of it.
        List<Point2D> connections = tileModel.connectionLayers.SelectMany(x => x.connections).ToList();
        var backgroundColorConfig = ColorConfigProvider.GetBackgroundColorConfig();
        var laserColorConfig = ColorConfigProvider.GetLaserColorConfig();

        tileView.Initialize(
            tileModel.id,
            Instance.tilesGraphicsContainer.GetTileGraphicsWithRotation(tileModel.tileType, connections, tileModel.linked),
            backgroundColorConfig.foregroundOffColor,
            laserColorConfig.foregroundOnColor,
            backgroundColorConfig.CTAColor,
            tileModel.rotation);

        return tileView;
    }

    private TileView GetPrefab(TileType tileType)
    {
        switch (tileType)
        {
            case TileType.Source:
                return sourceTileViewPrefab;
            case TileType.Star:
                return starTileViewPrefab;
            case TileType.Teleport:
                return teleportTileViewPrefab;
            case TileType.Destination:
                return destinationTileViewPrefab;
            default:
                return customTileViewPrefab;
        }
    }
}
