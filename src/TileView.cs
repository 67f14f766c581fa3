/*
 * Base view for one puzzle tile, holding the renderers, colors and rotation state that subclasses
 * animate. Awake subscribes to pointer presses, which either report the tile id through Clicked or
 * play a refusal shake, and OnDestroy removes that subscription. Initialize must run before the
 * rest: it loads sprites from TileGraphicsUsableData and applies both the fixed predefined
 * rotation and the player rotation. Rotate only stores a new rotation and ApplyRotation shows it.
 * Energize, Deenergize and IsEnergizedAnimation are defaults that subclasses replace, and those
 * replacements share the energized and energizeDue flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using TapFramework.Utils.Physics;

public class TileView : MonoBehaviour
{
    public int id;

    public Transform transform { get; private set; }

    [SerializeField]
    private Collider2DCallbacksHandler callbacksHandler;

    public Transform rootTransform;

    [SerializeField]
    protected Transform predefinedRotationRoot;

    [SerializeField]
    protected SpriteRenderer rotatableGraphicsRenderer;
    [SerializeField]
    protected Transform rotatableGraphicsTransform;

    [SerializeField]
    protected SpriteRenderer additionalGraphicsRenderer;
    [SerializeField]
    protected Transform additionalGraphicsTransform;

    [SerializeField]
    protected SpriteRenderer linkGraphicsRenderer;
    [SerializeField]
    protected Transform linkGraphicsTransform;
    [SerializeField]
    protected Transform linkRootTransform;

    [SerializeField]
    protected SpriteRenderer glowRenderer;

    [SerializeField]
    protected SpriteRenderer hintRenderer;

    /// <summary>
    /// Copied from the graphics data; decides whether a press is reported or refused.
    /// </summary>
    protected bool rotatable;

    public bool energized;
    /// <summary>
    /// Set by a subclass's Energize and cleared by its deenergize, so a repeated Energize does
    /// nothing.
    /// </summary>
    protected bool energizeDue;

    protected Color foregroundOnColor;
    protected Color foregroundOffColor;
    protected Color CTAColor;

    public UnityAction<int> Clicked;

    /// <summary>
    /// Player rotation, applied to rotatableGraphicsTransform. predefinedRotation is the fixed base
    /// turn applied once to predefinedRotationRoot, and both feed GetConnectionAnimationDistance.
    /// </summary>
    private int rotation;
    private int predefinedRotation;
    public bool hintTarget;

    private List<ConnectionAnimationDistance> connectionDistances;

    private void Awake()
    {
        this.transform = this.GetComponent<Transform>();
        this.callbacksHandler.PointerDown += this.OnPointerDown;
    }

    public virtual void Initialize(int id, TileGraphicsUsableData tileGraphicsUsableData, Color foregroundOffColor, Color foregroundOnColor, Color CTAColor, int rotation)
    {
        this.id = id;
        this.rotatableGraphicsRenderer.sprite = tileGraphicsUsableData.mainSprite;
        this.rotatableGraphicsRenderer.color = foregroundOnColor;
        this.additionalGraphicsRenderer.sprite = tileGraphicsUsableData.additionalSprite;
        this.additionalGraphicsRenderer.color = foregroundOnColor;
        this.glowRenderer.sprite = tileGraphicsUsableData.glowSprite;

        this.linkGraphicsRenderer.sprite = tileGraphicsUsableData.linkSprite;

        this.CTAColor = CTAColor;

        this.rotatable = tileGraphicsUsableData.rotatable;
        this.predefinedRotation = tileGraphicsUsableData.rotation;
        this.rotation = rotation;
        this.connectionDistances = tileGraphicsUsableData.connectionDistances;
        this.foregroundOffColor = foregroundOffColor;
        this.foregroundOnColor = foregroundOnColor;

        this.hintRenderer.sprite = tileGraphicsUsableData.hintSprite;
        this.hintRenderer.enabled = false;

        // Both turns are applied instantly, so the tile appears already in its starting pose.
        this.RotatePredefined();
        this.ApplyRotation(false);

        this.AnimateLink();
    }

    public float AnimateHint()
    {
        if (!this.hintTarget)
        {
            return 0;
        }

        // Killing first keeps repeated calls from stacking several endless color loops.
        this.hintRenderer.DOKill();
        this.hintRenderer.enabled = true;
        this.hintRenderer.color = Color.white.WithAlpha(0.2f);
        // Pulses endlessly between faint white and CTAColor until DeanimateHint kills it.
        this.hintRenderer.DOColor(this.CTAColor, AnimationConstants.Instance.HINT_ANIMATION_DURATION).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        return 0;
    }

    public void DeanimateHint()
    {
        this.hintTarget = false;
        this.hintRenderer.DOKill();
        // The renderer is disabled only after the 0.2 s fade finishes; a new AnimateHint kills
        // this fade, so its OnComplete never runs.
        this.hintRenderer.DOFade(0, 0.2f).OnComplete(()=>
        {
            this.hintRenderer.enabled = false;
        });
    }

    /// <summary>
    /// Only tiles with a link sprite spin. Each period the link root turns a full turn clockwise,
    /// and Incremental loops keep adding -360 so the spin never jumps back.
    /// </summary>
    private void AnimateLink()
    {
        if (this.linkGraphicsRenderer.sprite == null)
        {
            return;
        }

        this.linkRootTransform.DORotate(new Vector3(0, 0, -360), AnimationConstants.Instance.LINK_ROTATION_DURATON, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }

    private void RotatePredefined()
    {
        this.predefinedRotationRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, GameplayViewUtils.GetRotationInDegrees(this.predefinedRotation)));
    }

    /// <summary>
    /// Only stores the value; nothing moves until ApplyRotation runs.
    /// </summary>
    public void Rotate(int rotation)
    {
        this.rotation = rotation;
    }

    public virtual float ApplyRotation(bool animate)
    {
        // Completing the previous rotation tween first makes the new one start from its finished
        // angle rather than from mid-turn.
        this.rotatableGraphicsTransform.DOKill(true);

        if (animate)
        {
            this.rotatableGraphicsTransform.DOLocalRotate(new Vector3(0, 0, GameplayViewUtils.GetRotationInDegrees(this.rotation)), AnimationConstants.Instance.ROTATION_DURATION, RotateMode.Fast);

            if (this.linkGraphicsRenderer.sprite != null)
            {
                this.linkGraphicsTransform.DOKill();
                this.linkGraphicsTransform.localScale = Vector3.one;
                this.linkGraphicsTransform.DOScale(Vector3.one * AnimationConstants.Instance.LINK_SCALE, AnimationConstants.Instance.LINK_BOUCE_UP_DURATION).SetEase(AnimationConstants.Instance.LINK_BOUNCE_UP_EASING);
                // The shrink is delayed by the bounce-up length, so it starts as the grow ends.
                this.linkGraphicsTransform.DOScale(Vector3.one, AnimationConstants.Instance.LINK_BOUNCE_DOWN_DURATION).SetDelay(AnimationConstants.Instance.LINK_BOUCE_UP_DURATION).SetEase(AnimationConstants.Instance.LINK_BOUNCE_DOWN_EASING);
            }

            if (this.linkGraphicsRenderer.sprite != null)
            {
                AudioController.PlayLinkRotateSound();
            }
            else
            {
                AudioController.PlayRotateSund();
            }

            return AnimationConstants.Instance.ROTATION_REPORT_DURATION;
        }
        else
        {
            this.rotatableGraphicsTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, GameplayViewUtils.GetRotationInDegrees(this.rotation)));
            return 0;
        }
    }

    /// <summary>
    /// Converts a board direction into the tile's own unrotated frame before looking up the
    /// distance. The combined turn is taken modulo the direction count, and the direction is
    /// stepped back that many times. Example with four directions: rotation 3 and predefined 2 give
    /// 5 % 4 = 1, so one step back. If no entry matches, Find returns null and reading distance
    /// throws.
    /// </summary>
    public float GetConnectionAnimationDistance(Point2D direction)
    {
        int rotateNo = (this.rotation + this.predefinedRotation) % typeof(DirectionTetra).NumItems();
        DirectionTetra dir = direction.ToDirection();
        for(int i = 0; i < rotateNo; i++)
        {
            dir = dir.Previous();
        }
        return this.connectionDistances.Find(x => x.direction == dir).distance;
    }

    public virtual float Energize(float delay, bool animate)
    {
        //abstract
        return 0;
    }

    public virtual bool IsEnergizedAnimation()
    {
        //abstract
        return true;
    }

    public virtual float Deenergize()
    {
        //abstract
        return 0;
    }

    /// <summary>
    /// With complete set to true, each tween jumps to its end before removal. Renderers without a
    /// sprite are skipped.
    /// </summary>
    protected virtual void KillSpriteAnimations(bool complete = false)
    {
        if (this.rotatableGraphicsRenderer.sprite != null)
        {
            this.rotatableGraphicsRenderer.DOKill(complete);
        }

        if (this.additionalGraphicsRenderer.sprite != null)
        {
            this.additionalGraphicsRenderer.DOKill(complete);
        }

        if (this.linkGraphicsRenderer.sprite != null)
        {
            this.linkGraphicsRenderer.DOKill(complete);
        }

        if (this.glowRenderer.sprite != null)
        {
            this.glowRenderer.DOKill(complete);
        }
    }

    private void OnPointerDown(PointerEventData data)
    {

        if (this.rotatable)
        {
            this.Clicked.Dispatch(id);
        }
        else
        {
            // Tiles that cannot rotate answer a press with the shake instead of reporting it.
            this.AnimateImpossibleMove();
        }
    }

    protected void AnimateImpossibleMove()
    {
        // Completing the previous shake first returns the root to 0 before the new shake starts.
        this.rootTransform.DOKill(true);
        Sequence s = DOTween.Sequence();
        // The shake runs in three equal thirds of IMPOSSIBLE_MOVE_DURATION: tilt to -15, swing to
        // 7, then settle on 0 with an OutBack overshoot.
        s.Append(this.rootTransform.DORotate(new Vector3(0, 0, -15), AnimationConstants.Instance.IMPOSSIBLE_MOVE_DURATION / 3, RotateMode.Fast));
        s.Append(this.rootTransform.DORotate(new Vector3(0, 0, 7), AnimationConstants.Instance.IMPOSSIBLE_MOVE_DURATION / 3, RotateMode.Fast));
        s.Append(this.rootTransform.DORotate(new Vector3(0, 0, 0), AnimationConstants.Instance.IMPOSSIBLE_MOVE_DURATION / 3, RotateMode.Fast).SetEase(Ease.OutBack));
        s.Play();
    }

    private void OnDestroy()
    {
        // Guards against an unassigned or already destroyed handler before unsubscribing.
        if (this.callbacksHandler != null)
        {
            this.callbacksHandler.PointerDown -= OnPointerDown;
        }
    }
}
