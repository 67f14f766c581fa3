/*
 * Maps a tile type and its connection list to the sprites and base rotation a TileView needs. Each
 * TileGraphics entry has either one default sprite or a list of sprites keyed by connection code.
 * GetTileGraphicsWithRotation finds the entry for the type and copies its shared data. When there
 * is no default sprite, it searches the keyed sprites across every rotation of the tile's code.
 */
using System;
using System.Collections.Generic;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using UnityEngine;

[System.Serializable]
public class TileGraphics
{
    public TileType type;
    public Sprite defaultSprite;
    public Sprite additionalSprite;
    public List<SpecificTileSprite> specificSprites;
    public Sprite glow;
    public bool rotatable;
    public List<ConnectionAnimationDistance> connectionDistances; 
}

[System.Serializable]
public class SpecificTileSprite
{
    /// <summary>
    /// Matched by exact string equality against the code GameplayViewUtils builds from the
    /// connections.
    /// </summary>
    public string connectionsString;
    public Sprite sprite;
}

[CreateAssetMenu(fileName = "TileGraphicsContainer", menuName = "LaserMaster/TileGraphicsContainer")]
public class TilesGraphicsContainer : ScriptableObject
{
    [SerializeField]
    private List<TileGraphics> tileGraphics;

    [SerializeField]
    private Sprite link;

    [SerializeField]
    private Sprite hint;

    public TileGraphicsUsableData GetTileGraphicsWithRotation(TileType type, List<Point2D> connections, bool linked)
    {
        TileGraphicsUsableData graphicsUsableData = new TileGraphicsUsableData();
        // Find returns null when the list holds no entry for the type, and the next line then
        // throws.
        TileGraphics tileGraphics = this.tileGraphics.Find(x => x.type == type);

        // A new list is made for each tile, so adding or removing entries does not touch the
        // asset's list.
        graphicsUsableData.connectionDistances = new List<ConnectionAnimationDistance>(tileGraphics.connectionDistances);
        graphicsUsableData.mainSprite = tileGraphics.defaultSprite;
        graphicsUsableData.glowSprite = tileGraphics.glow;
        graphicsUsableData.linkSprite = linked ? this.link : null;
        graphicsUsableData.additionalSprite = tileGraphics.additionalSprite;
        graphicsUsableData.rotatable = tileGraphics.rotatable;
        graphicsUsableData.hintSprite = this.hint;

        if (graphicsUsableData.mainSprite == null)
        {
            int numItems = typeof(DirectionTetra).NumItems();
            string connectionsCode = GameplayViewUtils.GetConnectionsSpriteCodeFromList(connections);
            for (int i = 0; i < numItems; i++)
            {
                for(int j = 0; j < tileGraphics.specificSprites.Count; j++)
                {
                    if (tileGraphics.specificSprites[j].connectionsString == connectionsCode)
                    {
                        graphicsUsableData.mainSprite = tileGraphics.specificSprites[j].sprite;
                        // The code matched after i rotations, so the sprite needs the remaining
                        // turns. With four directions, i = 1 gives 3 and i = 0 gives 0.
                        graphicsUsableData.rotation = (typeof(DirectionTetra).NumItems() - i) % typeof(DirectionTetra).NumItems();
                        if (type == TileType.Source)
                        {
                            // The switch reads the rotated code that matched, not the original
                            // one; codes not listed leave parameter at 0.
                            switch(connectionsCode)
                            {
                                case "1000":
                                    graphicsUsableData.parameter = 1;
                                    break;
                                case "1100":
                                    graphicsUsableData.parameter = 2;
                                    break;
                                case "1010":
                                    graphicsUsableData.parameter = 3;
                                    break;
                                case "1110":
                                    graphicsUsableData.parameter = 4;
                                    break;
                                case "1111":
                                    graphicsUsableData.parameter = 5;
                                    break;
                            }
                        }
                        return graphicsUsableData;
                    }
                }
                connectionsCode = GameplayViewUtils.RotateSpriteCode(connectionsCode);
            }
        }

        // Reached with a default sprite, or when no rotation matched, which leaves mainSprite null
        // and rotation 0.
        return graphicsUsableData;
    }
}
