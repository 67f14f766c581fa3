/*
 * Holds the per-tile graphics chosen by TilesGraphicsContainer and read by TileView.Initialize:
 * sprites, base rotation, rotatability and connection distances.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileGraphicsUsableData
{
    public Sprite mainSprite;
    public Sprite additionalSprite;
    public Sprite glowSprite;
    public Sprite linkSprite;
    public Sprite hintSprite;
    public int parameter;
    public int rotation;
    public bool rotatable;
    public List<ConnectionAnimationDistance> connectionDistances; 
}
