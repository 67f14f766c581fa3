/*
 * A named background set. ColorConfigProvider selects one by matching the first skin string; it
 * holds two colors, a sprite and particle prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using TapFramework.Utils.Extensions;

[System.Serializable]
public class BackgroundColorConfig
{
    public string name;
    public Color foregroundOffColor;
    public Color CTAColor;
    public Sprite backgroundSprite;
    public List<ParticleSystem> particles;
}
