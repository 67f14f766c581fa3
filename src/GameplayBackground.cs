/*
 * Sets the gameplay background sprite, scales it to the camera's view and starts copies of the
 * given particle prefabs. AnimateWin runs the win flash on a separate effect sprite using the
 * pre-win and post-win timings from AnimationConstants.
 */
using System.Collections.Generic;
using DG.Tweening;
using TapFramework.Utils.Behaviours;
using TapFramework.Utils.Extensions;
using UnityEngine;

public class GameplayBackground : Singleton<GameplayBackground>
{
    [SerializeField]
    private SpriteRenderer effectRenderer;
    [SerializeField]
    private Transform bgTransform;
    [SerializeField]
    private Camera cam;
    private List<ParticleSystem> particles;

    public void Configure(Sprite sprite, List<ParticleSystem> particles)
    {
        this.particles = particles;
        spriteRenderer.sprite = sprite;
        // An orthographic camera shows 2 × orthographicSize units vertically and that times aspect
        // horizontally. Example: size 5 at aspect 16/9 gives a scale of about 17.8 by 10.
        bgTransform.localScale = new Vector2(cam.orthographicSize * 2 * cam.aspect, cam.orthographicSize * 2);
        StartParticles();
    }

    public float AnimateWin()
    {
        // Stops any running tweens so a repeated win starts again from transparent.
        effectRenderer.DOKill();
        effectRenderer.color = Color.white.WithAlpha(0);
        effectRenderer.DOFade(AnimationConstants.Instance.PRE_WIN_FLASH_ALHPA, AnimationConstants.Instance.PRE_WIN_DURATION);
        // A zero-length fade delayed by PRE_WIN_DURATION snaps alpha to POST_WIN_FLASH_ALPHA. The
        // next tween then fades it to 0 over POST_WIN_DURATION.
        effectRenderer.DOFade(AnimationConstants.Instance.POST_WIN_FLASH_ALPHA, 0).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION);
        effectRenderer.DOFade(0, AnimationConstants.Instance.POST_WIN_DURATION).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION).SetEase(Ease.InFlash);
        // Reports 0, so the sequencer does not wait for the flash.
        return 0;
    }

    private void StartParticles()
    {
        if(particles != null)
        {
            foreach(ParticleSystem particle in particles)
            {
                // Each copy is created without a parent and started. Calling Configure again adds
                // further copies.
                Instantiate(particle).Play();
            }
        }
    }

    /// <summary>
    /// Looks up the component each time it is read.
    /// </summary>
    private SpriteRenderer spriteRenderer
    {
        get
        {
            return GetComponent<SpriteRenderer>();
        }
    }

    Transform Transform
    {
        get
        {
            return GetComponent<Transform>();
        }
    }
}
