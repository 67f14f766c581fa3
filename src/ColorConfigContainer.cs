/*
 * Asset that stores the background and laser lists ColorConfigProvider searches by name; list
 * order determines the stored indices.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(
    fileName = "ColorConfigContainer",
    menuName = "GameConfigs/ColorConfigContainer"
)]
public class ColorConfigContainer : ScriptableObject
{
    public List<BackgroundColorConfig> backgroundColorConfigs;
    public List<LaserColorConfig> laserColorConfigs;
}
