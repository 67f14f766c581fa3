/*
 * Chooses one background set and one laser set when the object wakes. Names are matched against
 * the first and second current skin strings, and a random index is used when nothing matches. The
 * static getters index the container with the stored choices, so they give meaningful results only
 * after Awake has run.
 */
using UnityEngine;
using TapFramework.Api;
using TapFramework.Utils.Behaviours;

public class ColorConfigProvider : ProtectedSingleton<ColorConfigProvider>
{

    [SerializeField]
    private ColorConfigContainer colorConfigContainer;
    private int backgroundIndex;
    private int laserIndex;

    void Awake()
    {
        ConfigureBackgroundIndex();
        ConfigureLaserIndex();
    }

    private void ConfigureBackgroundIndex()
    {
        for(int i=0; i<colorConfigContainer.backgroundColorConfigs.Count; i++)
        {
            // Stops at the first matching name, so later entries with the same name are never
            // picked.
            if(colorConfigContainer.backgroundColorConfigs[i].name == TApi.currentSkin[0])
            {
                backgroundIndex = i;
                return;
            }
        }
        // No match gives a random index in [0, Count). With an empty list Random.Range returns 0,
        // and the getter then throws when it indexes the list.
        backgroundIndex = Random.Range(0, colorConfigContainer.backgroundColorConfigs.Count);
    }

    private void ConfigureLaserIndex()
    {
        for(int i=0; i<colorConfigContainer.laserColorConfigs.Count; i++)
        {
            if(colorConfigContainer.laserColorConfigs[i].name == TApi.currentSkin[1])
            {
                laserIndex = i;
                return;
            }
        }
        laserIndex = Random.Range(0, colorConfigContainer.laserColorConfigs.Count);
    }

    public static BackgroundColorConfig GetBackgroundColorConfig()
    {
        return instance.colorConfigContainer.backgroundColorConfigs[instance.backgroundIndex];
    }

    public static LaserColorConfig GetLaserColorConfig()
    {
        return instance.colorConfigContainer.laserColorConfigs[instance.laserIndex];
    }
}
