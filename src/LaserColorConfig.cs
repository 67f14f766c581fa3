/*
 * A named laser set. ColorConfigProvider selects one by matching the second skin string; it holds
 * the laser color and a foreground color.
 */
using UnityEngine;

[System.Serializable]
public class LaserColorConfig
{
    public string name;
    public Color foregroundOnColor;
    public Color laserColor;
}
