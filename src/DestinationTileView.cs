/*
 * Drives a tile view whose lit state is a material float, _Fill, tweened between 0 and 1 on this
 * tile's own copy of the renderer's material. Initialize makes that copy and snaps the tile to
 * off. Energize and Deenergize then tween fill, glow and halo, play sounds and start or stop
 * sparks, gated by the inherited energized and energizeDue flags. KillSpriteAnimations also stops
 * the material's tweens, so a fill in progress cannot run against a new state. AnimateWin plays a
 * separate delayed halo burst.
 */
using UnityEngine;
using DG.Tweening;
using TapFramework.Api;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Physics;

public class DestinationTileView : TileView
{
    private Material material;

    [SerializeField]
    private ParticleSystem sparks;

    [SerializeField]
    private Sprite winSprite;

    public override void Initialize(
                                    int id,
                                    TileGraphicsUsableData tileGraphicsUsableData, 
                                    Color foregroundOffColor, 
                                    Color foregroundOnColor, 
                                    Color CTAColor, 
                                    int rotation)
    {
        //light material
        this.material = new Material(this.rotatableGraphicsRenderer.material);
        this.rotatableGraphicsRenderer.material = this.material;
        this.material.SetColor("_FillColor", foregroundOnColor);
        this.material.SetColor("_EmptyColor", foregroundOffColor);

        base.Initialize(id, 
                        tileGraphicsUsableData, 
                        foregroundOffColor, 
                        foregroundOnColor, 
                        CTAColor, 
                        rotation);

        //hide glow
        this.additionalGraphicsRenderer.color = this.additionalGraphicsRenderer.color.WithAlpha(0);
        this.DeenergizeAnimation(false);
    }

    public override float Deenergize()
    {
        return this.DeenergizeAnimation(true);
    }

    /// <summary>
    /// Does nothing while the energized flag is set, so the flag must be cleared before calling.
    /// Tweens are completed first so the off tweens start from settled values, and clearing
    /// energizeDue lets a later Energize run again. A zero duration turns each tween into an
    /// immediate jump.
    /// </summary>
    private float DeenergizeAnimation(bool animate)
    {
        if (this.energized)
        {
            return 0;
        }

        this.energizeDue = false;
        this.KillSpriteAnimations(true);

        this.glowRenderer.DOFade(0, animate ? AnimationConstants.Instance.DESTINATION_GLOW_DEENERGIZE_DURATION : 0);
        this.material.DOFloat(0, "_Fill", animate ? AnimationConstants.Instance.DESTINATION_DEENERGIZE_DURATION : 0);
        this.additionalGraphicsRenderer.DOFade(0, animate ? AnimationConstants.Instance.STAR_DEENERGIZE_DURATION : 0);

        if (animate)
        {
            AudioController.PlayDestinationOffSound();
        }

        this.sparks.Stop();

        return 0f;
    }

    /// <summary>
    /// Acts only when the energized flag is set and no energize is pending. energizeDue blocks
    /// repeat calls until a deenergize clears it. Glow and fill wait for delay, but the sound plays
    /// at once.
    /// </summary>
    public override float Energize(float delay, bool animate)
    {
        if (!this.energized || this.energizeDue)
        {
            return 0f;
        }

        this.energizeDue = true;

        this.KillSpriteAnimations();

        this.glowRenderer.DOColor(this.foregroundOnColor, animate ? AnimationConstants.Instance.DESTINATION_GLOW_ENERGIZE_DURATION : 0).SetDelay(delay);

        if (animate)
        {
            AudioController.PlayDestinationOnSound();
            this.material.DOFloat(1, "_Fill", AnimationConstants.Instance.DESTINATION_ENERGIZE_DURATION).SetDelay(delay).OnComplete(() => { this.HapticFeedback(); });
            this.additionalGraphicsRenderer.color = this.foregroundOnColor.WithAlpha(0);
            // Halo timing ignores delay: the flash to alpha 1 starts
            // DESTINATION_ENERGIZE_REPORTED_DURATION after the call, and the fade-out's delay adds
            // the flash length, so the fade-out begins exactly as the flash ends.
            this.additionalGraphicsRenderer.DOFade(1, AnimationConstants.Instance.DESTINATION_ENERGIZE_HALO_FLASH_DURATION).SetEase(Ease.Linear).SetDelay(AnimationConstants.Instance.DESTINATION_ENERGIZE_REPORTED_DURATION);
            this.additionalGraphicsRenderer.DOFade(0, AnimationConstants.Instance.DESTINATION_ENERGIZE_HALO_FADEOUT_DURATION).SetEase(Ease.OutSine).SetDelay(AnimationConstants.Instance.DESTINATION_ENERGIZE_REPORTED_DURATION + AnimationConstants.Instance.DESTINATION_ENERGIZE_HALO_FLASH_DURATION);
        }
        else
        {
            // Without animation the fill jumps straight to 1, which is what IsEnergizedAnimation
            // checks, and no haptic fires.
            this.material.SetFloat("_Fill", 1);
            this.additionalGraphicsRenderer.color = this.foregroundOnColor.WithAlpha(0);
        }

        this.sparks.Play();
        return 0f;
    }

    private void HapticFeedback()
    {
        // An exact compare against 1 works because DOFloat ends on its target value and SetFloat
        // writes 1 directly. A fill completed early by a deenergize finds the tile no longer
        // energized.
        if (this.energized && this.IsEnergizedAnimation())
        {
            TApi.TriggerHapticFeedback();
        }
    }

    /// <summary>
    /// Every step waits PRE_WIN_DURATION, and the zero-length scale tween serves only as a timer
    /// whose completion swaps in the win sprite. The halo then takes the on color at
    /// DESTINATION_WIN_ALPHA and fades to 0 while growing to DESTINATION_WIN_SCALE over
    /// POST_WIN_DURATION.
    /// </summary>
    public float AnimateWin()
    {
        this.additionalGraphicsTransform.DOScale(Vector2.one, 0.0f)
                                        .SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION)
                                        .OnComplete(() => { this.additionalGraphicsRenderer.sprite = this.winSprite; });
        this.additionalGraphicsRenderer.DOColor(this.foregroundOnColor.WithAlpha(AnimationConstants.Instance.DESTINATION_WIN_ALPHA), 0.0f).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION);
        this.additionalGraphicsRenderer.DOFade(0, AnimationConstants.Instance.POST_WIN_DURATION).SetEase(Ease.OutSine).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION);
        this.additionalGraphicsTransform.DOScale(Vector2.one * AnimationConstants.Instance.DESTINATION_WIN_SCALE, AnimationConstants.Instance.POST_WIN_DURATION).SetEase(Ease.OutSine).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION);

        return 0;
    }

    /// <summary>
    /// With complete set to true, the _Fill tween jumps to its end value and runs its OnComplete
    /// before it is removed.
    /// </summary>
    protected override void KillSpriteAnimations(bool complete = false)
    {
        base.KillSpriteAnimations(complete);

        this.material.DOKill(complete);
    }

    public override bool IsEnergizedAnimation()
    {
        return this.material.GetFloat("_Fill") == 1f;
    }
}
