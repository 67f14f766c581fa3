/*
 * Plays an endless pulse of three copies of the additional sprite, each shrinking from its
 * starting scale to 0 and then restarting. Initialize gives the second and third renderers the
 * same sprite. StartTeleportAnimation then starts the first loop and schedules the other two a
 * third and two thirds of the period later, so the three stay evenly spaced in phase. PlaySound is
 * a separate call that holds no state.
 */
using UnityEngine;
using DG.Tweening;
using TapFramework.Utils.Physics;

public class TeleportTileView : TileView
{
    [SerializeField]
    private Transform additionalGraphics2Transform;

    [SerializeField]
    private SpriteRenderer additionalGraphics2Renderer;

    [SerializeField]
    private Transform additionalGraphics3Transform;

    [SerializeField]
    private SpriteRenderer additionalGraphics3Renderer;

    private bool energizedAnimation;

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

        this.additionalGraphics2Renderer.sprite = tileGraphicsUsableData.additionalSprite;
        this.additionalGraphics3Renderer.sprite = tileGraphicsUsableData.additionalSprite;

        this.StartTeleportAnimation();
    }

    public float PlaySound()
    {
        AudioController.PlayTeleportSound();

        return 0;
    }

    public override bool IsEnergizedAnimation()
    {
        return this.energizedAnimation;
    }

    private void StartTeleportAnimation()
    {
        Sequence s = DOTween.Sequence();
        s.Insert(0, this.additionalGraphicsTransform.DOScale(0.0f, AnimationConstants.Instance.TELEPORT_ANIMATION_DURATION));
        // -1 loops forever, and Restart puts the scale back to its starting value before each
        // shrink.
        s.SetLoops(-1, LoopType.Restart);
        s.Play();

        // Invoke finds these methods by their name string, so renaming StartSecondSequence or
        // StartThirdSequence breaks this without a compile error. Example: a 0.9 s period starts
        // them at 0.3 s and 0.6 s.
        Invoke("StartSecondSequence", AnimationConstants.Instance.TELEPORT_ANIMATION_DURATION / 3);
        Invoke("StartThirdSequence", AnimationConstants.Instance.TELEPORT_ANIMATION_DURATION * 2 / 3);
    }

    private void StartSecondSequence()
    {
        Sequence s = DOTween.Sequence();
        s.Insert(0, this.additionalGraphics2Transform.DOScale(0.0f, AnimationConstants.Instance.TELEPORT_ANIMATION_DURATION));
        s.SetLoops(-1, LoopType.Restart);
        s.Play();
    }

    private void StartThirdSequence()
    {
        Sequence s = DOTween.Sequence();
        s.Insert(0, this.additionalGraphics3Transform.DOScale(0.0f, AnimationConstants.Instance.TELEPORT_ANIMATION_DURATION));
        s.SetLoops(-1, LoopType.Restart);
        s.Play();
    }
}
