/*
 * Applies the base tile rotation, then always returns zero instead of the base result.
 */
using UnityEngine;

public class CustomTileView : TileView {
    public override float ApplyRotation(bool animate) {
        base.ApplyRotation(animate);
        return 0.0f;
    }
}
