/*
 * Holds the timing, width, alpha, scale and easing values for board, connection, win, teleport,
 * star, destination, link, grey-out and hint animations in one ScriptableObject asset. Code
 * reaches the asset through a lazily loaded static Instance. Views read these fields when an
 * animation starts. For example, ConnectionView multiplies CONNECTION_ANIMATION_DURATION by a
 * laser length to get a growth time. Values saved in the asset replace the field initializers
 * below.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(
    fileName = "AnimationConstants",
    menuName = "GameConfigs/AnimationConstants"
)]
public class AnimationConstants : ScriptableObject
{
    /// <summary>
    /// Cached asset; null until Instance is first read.
    /// </summary>
    private static AnimationConstants mInstance;

    public static AnimationConstants Instance {
        get {
            if (mInstance != null) {
                return mInstance;
            }

            // Loads every AnimationConstants asset found in any Resources folder and keeps the
            // first one. If no such asset exists, indexing [0] throws. If there are several,
            // nothing here controls which one comes first.
            mInstance = Resources.LoadAll<AnimationConstants>(string.Empty) [0];
            return mInstance;
        }
    }

    // Board Rotation Animation
    public float ROTATION_DURATION = 0.2f;
    public float ROTATION_REPORT_DURATION = 0.05f;

    // Board Sorry Animation
    public float IMPOSSIBLE_MOVE_DURATION = 0.3f;

    // Board Energize/Deenergize Animations
    public float CONNECTION_ANIMATION_DURATION = 0.04f;
    /// <summary>
    /// ConnectionView.AnimateWin tweens the laser width up to this value over PRE_WIN_DURATION,
    /// then back down to CONNECTION_NORMAL_WIDTH.
    /// </summary>
    public float CONNECTION_WIN_UP_WIDTH = 0.75f;
    public float CONNECTION_NORMAL_WIDTH = 0.3f;
    public Ease CONNECTION_WIN_UP_EASING;
    public Ease CONNECTION_WIN_DOWN_EASING;
    /// <summary>
    /// ConnectionView.AnimateWin returns this instead of the tween length, so the sequencer can
    /// move on almost at once while the width tweens keep running.
    /// </summary>
    public float CONNECTION_WIN_REPORTED_DURATION = 0.01f;

    // Win Animation
    public float PRE_WIN_DURATION = 10f;
    public float PRE_WIN_ANIMATION_SPEED_INIT = 4f;
    public float PRE_WIN_ANIMATION_SPEED = 10f;
    public Ease PRE_WIN_ANIMATION_SPEED_EASING;
    public float PRE_WIN_ANIMATION_AMPLITUDE_INIT = 0.1f;
    public float PRE_WIN_ANIMATION_AMPLITUDE = 0.3f;
    public Ease PRE_WIN_ANIMATION_AMPLITUDE_EASING;
    public float PRE_WIN_LEVEL_SIZE_FACTOR = 1.2f;
    public float PRE_WIN_LEVEL_SIZE_ANIMATION_BEFORE = 0.01f;
    public float PRE_WIN_LEVEL_SIZE_ANIMATION_TIME = 0.01f;
    public Ease PRE_WIN_LEVEL_SIZE_EASING;

    /// <summary>
    /// Has no initializer, so it is 0 unless the asset sets it. Win tweens use it as the length of
    /// the phase that starts after the PRE_WIN_DURATION delay.
    /// </summary>
    public float POST_WIN_DURATION;
    public float POST_WIN_LEVEL_SIZE_ANIMATION_TIME = 0.01f;
    public Ease POST_WIN_LEVEL_SIZE_EASING;

    /// <summary>
    /// GameplayBackground fades its effect sprite up to this alpha during the pre-win phase. At the
    /// end of that phase it snaps to POST_WIN_FLASH_ALPHA and then fades to zero.
    /// </summary>
    public float PRE_WIN_FLASH_ALHPA = 0.5f;
    public float POST_WIN_FLASH_ALPHA = 0.8f;

    // Teleport Animation
    public float DEENERGIZE_DURATION = 0.3f;
    public float TELEPORT_ANIMATION_DURATION = 2f;

    // Star Animation
    public float STAR_ENERGIZE_DURATION = 0.1f;
    public float STAR_DEENERGIZE_DURATION = 0.3f;
    public float STAR_ENERGIZE_HALO_DURATION = 0.5f;

    // Destination animation
    public float DESTINATION_ENERGIZE_DURATION = 0.3f;
    public float DESTINATION_ENERGIZE_REPORTED_DURATION = 0.2f;
    public float DESTINATION_DEENERGIZE_DURATION = 0.45f;
    public float DESTINATION_ENERGIZE_HALO_FLASH_DURATION = 0.02f;
    public float DESTINATION_ENERGIZE_HALO_FADEOUT_DURATION = 0.4f;
    public float DESTINATION_WIN_SCALE = 5f;
    public float DESTINATION_WIN_ALPHA = 0.5f;

    public float DESTINATION_GLOW_ENERGIZE_DURATION = 0.15f;
    public float DESTINATION_GLOW_DEENERGIZE_DURATION = 0.3f;

    // Link animation
    public float LINK_ROTATION_DURATON = 15f;
    public float LINK_SCALE = 1.2f;
    public float LINK_BOUCE_UP_DURATION = 0.2f;
    public Ease LINK_BOUNCE_UP_EASING;
    public float LINK_BOUNCE_DOWN_DURATION = 0.2f;
    public Ease LINK_BOUNCE_DOWN_EASING;

    // Grey Out Animation
    public float GREY_OUT_DURATION = 1f;

    //Ping Animation
    public float HINT_ANIMATION_DURATION = 1f;
    public float RESULT_WAIT_TIME = 3f;
}
