/*
 * Draws one laser segment for a tile in a given direction, growing it frame by frame when shown
 * and fading it out when hidden. Activate stores the segment's data and marks it active. Show
 * applies color, rotation and offset, starts the growth and returns how long it will take. Update
 * drives either the growth or the fade; when growth ends it places the optional beginner cap,
 * finisher cap and non-reflection particles. Hide only fades a segment that Deactivate has already
 * marked inactive. ConnectionViewPool reuses a view once it is inactive and fully transparent.
 */
using DG.Tweening;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using UnityEngine;

public class ConnectionView : MonoBehaviour
{
    /// <summary>
    /// Set by Show, cleared by Hide or when the target length is reached. Update checks it before
    /// isFadingOut.
    /// </summary>
    private bool isAnimatingLength = false;
    private bool isFadingOut = false;
    /// <summary>
    /// Seconds since the current growth or fade began; reset to zero at the start and end of each.
    /// </summary>
    private float timePassed = 0;
    [SerializeField]
    private LaserRenderer laserRenderer;
    public float length = 0;
    public float offset = 0;
    public int tileID;
    public Point2D direction;
    [SerializeField]
    private Transform rotationTransform;
    /// <summary>
    /// Length at the moment growth began; Update lerps from this value to length.
    /// </summary>
    private float animationStartingSize;
    /// <summary>
    /// Target length minus the renderer length at the last animated Show; scaled by
    /// CONNECTION_ANIMATION_DURATION to give targetAnimationTime.
    /// </summary>
    private float lengthToBeAnimated;
    private float targetAnimationTime;
    private Color color;
    [SerializeField]
    private SpriteRenderer finisherRenderer;
    [SerializeField]
    private Transform finisherTransform;
    [SerializeField]
    private SpriteRenderer beginnerRenderer;
    [SerializeField]
    private Transform beginnerTransform;
    private bool finisher;
    private bool beginner;
    private bool nonReflectionFinisher;

    [SerializeField]
    private ParticleSystem nonReflectionLeft;
    [SerializeField]
    private ParticleSystem nonReflectionRight;
    [SerializeField]
    private Transform nonReflectionTransform;
    /// <summary>
    /// Fraction of the beam drawn at full strength. A negative value is pushed to the renderer as
    /// 0.
    /// </summary>
    public float fill;

    private ParticleSystem.MainModule nonReflectionLeftMainModule;
    private ParticleSystem.MainModule nonReflectionRightMainModule;

    public bool active { get; private set; }

    /// <summary>
    /// Replaces the inherited transform with a settable property that Awake assigns from the
    /// component.
    /// </summary>
    public Transform transform { get; set;  }

    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    void Start()
    {
        // MainModule forwards its settings to the particle system, so keeping this copy lets
        // Update set startColor later.
        nonReflectionLeftMainModule = nonReflectionLeft.main;
        nonReflectionRightMainModule = nonReflectionRight.main;
    }

    public bool energizedAnimation
    {
        get
        {
            // True while the renderer alpha still equals the stored color's alpha, meaning no fade
            // has lowered it.
            return laserRenderer.Color.a == color.a;
        }
    }

    /// <summary>
    /// Only records data and sets active; nothing on screen changes until Show.
    /// </summary>
    public void Activate(Vector3 position, int tileID, Point2D direction, float offset, float length, Color color, bool finisher, bool beginner, bool nonReflectionFinisher, float fill)
    {
        transform.position = position;
        this.tileID = tileID;
        this.direction = direction;
        this.length = length;
        this.offset = offset;
        this.color = color;
        this.finisher = finisher;
        this.beginner = beginner;
        this.fill = fill;
        this.nonReflectionFinisher = nonReflectionFinisher;
        active = true;
    }

    public bool IsVisible
    {
        get
        {
            // The pool uses this check, so a view that is still fading out is not handed out
            // again.
            return (laserRenderer.Color.a > 0);
        }
    }

    public void Deactivate()
    {
        active = false;
    }

    public float AnimateWin()
    {
        // Width rises to the win width over PRE_WIN_DURATION. A second tween, delayed by the same
        // time, returns it to normal width over POST_WIN_DURATION.
        DOTween.To(() => laserRenderer.Width, x => laserRenderer.Width = x, AnimationConstants.Instance.CONNECTION_WIN_UP_WIDTH, AnimationConstants.Instance.PRE_WIN_DURATION).SetEase(AnimationConstants.Instance.CONNECTION_WIN_UP_EASING);
        DOTween.To(() => laserRenderer.Width, x => laserRenderer.Width = x, AnimationConstants.Instance.CONNECTION_NORMAL_WIDTH, AnimationConstants.Instance.POST_WIN_DURATION).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION).SetEase(AnimationConstants.Instance.CONNECTION_WIN_DOWN_EASING);
        return AnimationConstants.Instance.CONNECTION_WIN_REPORTED_DURATION;
    }

    public float Show(bool animate)
    {
        // An inactive view draws nothing and reports zero time.
        if (!active)
        {
            return 0;
        }
        laserRenderer.Color = color;
        // Rotating about z by the direction's angle turns the beam's local y axis toward that
        // direction.
        rotationTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, direction.ToDegrees()));
        laserRenderer.Offset = offset;
        isFadingOut = false;
        isAnimatingLength = true;
        timePassed = 0;

        // Caps are turned off here and turned back on by Update only once growth has finished.
        if (!finisher)
        {
            finisherRenderer.enabled = false;
        }

        if (!beginner)
        {
            beginnerRenderer.enabled = false;
        }

        // Particles are stopped and cleared so a reused view does not keep an old effect.
        if (!nonReflectionFinisher)
        {
            nonReflectionLeft.Stop();
            nonReflectionLeft.Clear();
            nonReflectionRight.Stop();
            nonReflectionRight.Clear();
        }

        // Example: the renderer is enabled at length 1 and the target is 3, so growth starts at 1
        // and lengthToBeAnimated is 2. If the renderer was disabled, its length resets to 0 and
        // lengthToBeAnimated is 3.
        if (animate)
        {
            if (!laserRenderer.enabled)
            {
                laserRenderer.Length = 0;
                animationStartingSize = 0;
            }
            else
            {
                animationStartingSize = laserRenderer.Length;
            }
            lengthToBeAnimated = length - laserRenderer.Length;
        }
        else
        {
            // Without animation, lengthToBeAnimated keeps its old value, so the reported time
            // comes from the previous animated call. Update starts from full length and keeps it.
            laserRenderer.Length = length;
            animationStartingSize = length;
        }
        // Example: 0.04 seconds per unit times 3 units gives targetAnimationTime 0.12 seconds.
        targetAnimationTime = AnimationConstants.Instance.CONNECTION_ANIMATION_DURATION * lengthToBeAnimated;
        laserRenderer.enabled = true;
        return targetAnimationTime;
    }

    void Update()
    {
        if (isAnimatingLength)
        {
            timePassed += Time.deltaTime;
            // Lerp clamps t to [0, 1], so once timePassed reaches targetAnimationTime the length
            // equals the target.
            laserRenderer.Length = Mathf.Lerp(animationStartingSize, length, timePassed / targetAnimationTime);

            if (laserRenderer.Fill != fill)
            {
                laserRenderer.Fill = fill >= 0 ? fill : 0;
            }

            // If the target is shorter than the starting length, the first frame already passes
            // this test, so shrinking happens in a single step.
            if (laserRenderer.Length >= length)
            {
                laserRenderer.Length = length;
                isAnimatingLength = false;
                timePassed = 0;

                if (finisher)
                {
                    finisherRenderer.enabled = true;
                    // The finisher sits at the far end of the beam, at length plus offset along
                    // local y.
                    finisherTransform.localPosition = new Vector3(finisherTransform.localPosition.x, length + offset, finisherTransform.localPosition.z);
                    finisherRenderer.color = laserRenderer.Color;
                }

                if (beginner)
                {
                    beginnerRenderer.enabled = true;
                    beginnerTransform.localPosition = new Vector3(beginnerTransform.localPosition.x, offset, beginnerTransform.localPosition.z);
                    beginnerRenderer.color = laserRenderer.Color;
                }

                if (nonReflectionFinisher)
                {   
                    nonReflectionLeftMainModule.startColor = color;
                    nonReflectionLeft.Play();
                    nonReflectionRightMainModule.startColor = color;
                    nonReflectionRight.Play();
                    // The particles sit at the end of the filled part plus 0.275. Example: fill
                    // 0.5, length 2 and offset 0.1 give 1.375.
                    nonReflectionTransform.localPosition = new Vector2(nonReflectionTransform.localPosition.x, fill * length + offset + 0.275f);
                }
            }
        }
        else if (isFadingOut)
        {
            timePassed += Time.deltaTime;
            // Example: with alpha 1 and DEENERGIZE_DURATION 0.3, alpha is 0.5 after 0.15 seconds.
            laserRenderer.Color = color.WithAlpha(Mathf.Lerp(color.a, 0, timePassed / AnimationConstants.Instance.DEENERGIZE_DURATION));
            finisherRenderer.color = laserRenderer.Color;
            beginnerRenderer.color = laserRenderer.Color;

            if (nonReflectionLeft.isPlaying)
            {
                nonReflectionLeft.Stop();
                nonReflectionLeft.Clear();
                nonReflectionRight.Stop();
                nonReflectionRight.Clear();
            }

            // Alpha reaches 0 once t reaches 1. The renderers are then disabled and IsVisible
            // turns false, which frees the view for the pool.
            if (laserRenderer.Color.a <= 0)
            {
                laserRenderer.Color = color.WithAlpha(0);
                timePassed = 0;
                laserRenderer.enabled = false;
                finisherRenderer.enabled = false;
                finisherRenderer.color = laserRenderer.Color.WithAlpha(0);
                beginnerRenderer.enabled = false;
                beginnerRenderer.color = laserRenderer.Color.WithAlpha(0);
                isFadingOut = false;
            }
        }
    }

    public float Hide()
    {
        // An active view is left as it is, so Deactivate must be called first. Every path returns
        // 0, so the sequencer does not wait for the fade.
        if (active)
        {
            return 0;
        }
        isAnimatingLength = false;
        timePassed = 0;
        isFadingOut = true;
        return 0;
    }
}
