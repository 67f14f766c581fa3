/*
 * Shows energy by tweening the main sprite's and glow's colors between the off and on colors, with
 * no material involved. Energize also fires a one-shot halo that starts faint, grows and fades.
 * Both paths share the energized and energizeDue guards, and IsEnergizedAnimation treats the main
 * sprite reaching the on color as done.
 */
using UnityEngine;
using DG.Tweening;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Physics;

public class StarTileView : TileView
{
    public override void Initialize(
                                    int id,
                                    TileGraphicsUsableData tileGraphicsUsableData, 
                                    Color foregroundOffColor, 
                                    Color foregroundOnColor, 
                                    Color CTAColor, 
                                    int rotation)
    {
        base.Initialize(id, 
                        tileGraphicsUsableData, 
                        foregroundOffColor, 
                        foregroundOnColor, 
                        CTAColor, 
                        rotation);

        //hide glow
        this.additionalGraphicsRenderer.color = this.additionalGraphicsRenderer.color.WithAlpha(0);
        // Applies the off state at once, and only when the energized flag is clear.
        this.DeenergizeAnimation(false);
    }

    public override float Deenergize()
    {
        return this.DeenergizeAnimation(true);
    }

    private float DeenergizeAnimation(bool animate)
    {
        if (this.energized)
        {
            return 0;
        }

        this.energizeDue = false;
        // Completing rather than just killing the tweens makes each off tween start from its
        // settled end value.
        this.KillSpriteAnimations(true);

        // One duration serves glow, main sprite and halo; a value of 0 makes all three jump.
        float animationDuration = animate ? AnimationConstants.Instance.STAR_DEENERGIZE_DURATION : 0f;
        this.glowRenderer.DOFade(0, animationDuration);
        this.rotatableGraphicsRenderer.DOColor(this.foregroundOffColor, animationDuration);
        this.additionalGraphicsRenderer.DOFade(0, animationDuration);

        return 0f;
    }

    public override float Energize(float delay, bool animate)
    {
        if (!this.energized || this.energizeDue)
        {
            return 0f;
        }

        // Stays set until a deenergize clears it, so a second Energize while on does nothing.
        this.energizeDue = true;
        this.KillSpriteAnimations();

        float animationDuration = animate ? AnimationConstants.Instance.STAR_ENERGIZE_DURATION : 0f;
        this.glowRenderer.DOColor(this.foregroundOnColor, animationDuration).SetDelay(delay);
        this.rotatableGraphicsRenderer.DOColor(this.foregroundOnColor, animationDuration).SetDelay(delay);

        if (animate)
        {
            AudioController.PlayStarSound();
            this.additionalGraphicsRenderer.color = this.foregroundOnColor.WithAlpha(0.25f);
            this.additionalGraphicsRenderer.DOFade(0f, AnimationConstants.Instance.STAR_ENERGIZE_HALO_DURATION).SetEase(Ease.OutSine);
            // Resetting the scale to 1 first makes every flash grow from 1 to 3, even when the
            // previous one was cut short.
            this.additionalGraphicsTransform.localScale = Vector3.one;
            this.additionalGraphicsTransform.DOScale(3f, AnimationConstants.Instance.STAR_ENERGIZE_HALO_DURATION).SetEase(Ease.OutSine);
        }
        else
        {
            this.additionalGraphicsRenderer.color = this.foregroundOnColor.WithAlpha(0);
        }

        return 0f;
    }

    public override bool IsEnergizedAnimation()
    {
        // Turns true once the color tween lands on the on color, which is delay plus
        // STAR_ENERGIZE_DURATION after an animated Energize.
        return this.rotatableGraphicsRenderer.color == foregroundOnColor;
    }
}
