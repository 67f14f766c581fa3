/*
 * Plays the game's sound effects through static methods that reach the single shared instance,
 * with each effect on its own serialized AudioSource. The rotate, link-rotate and star sounds pick
 * a random clip from their arrays, and the other effects use one fixed clip. Most effects use a
 * bool lock: playing sets it and schedules the matching public unlock method by name 0.2 seconds
 * later through Invoke, so calls inside that window are dropped instead of stacking. The plain
 * rotate sound and the win sound have no lock and play on every call.
 */
using DG.Tweening;
using TapFramework.Api;
using TapFramework.Utils.Behaviours;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioController : Singleton<AudioController>
{
    [SerializeField] private AudioSource rotateAudioSource;
    [SerializeField] private AudioClip[] rotateAudioClips;

    [SerializeField] private AudioSource destinationOnAudioSource;
    [SerializeField] private AudioClip destinationOnAudioClip;
    private bool destinationOnAudioSourceLocked;

    [SerializeField] private AudioSource destinationOffAudioSource;
    [SerializeField] private AudioClip destinationOffAudioClip;
    private bool destinationOffAudioSourceLocked;

    [SerializeField] private AudioSource starAudioSource;
    [SerializeField] private AudioClip[] starAudioClips;
    private bool starAudioSourceLocked;

    [SerializeField] private AudioSource winAudioSource;
    [SerializeField] private AudioClip winAudioClip;

    [SerializeField] private AudioSource teleportAudioSource;
    [SerializeField] private AudioClip teleportAudioClip;
    private bool teleportAudioSourceLocked;

    [SerializeField] private AudioSource linkRotateAudioSource;
    [SerializeField] private AudioClip[] linkRotateAudioClips;
    private bool linkAudioSourceLocked;

    public static void PlayRotateSund()
    {
        // Random.Range with int arguments excludes the upper bound, so with three clips the index
        // is 0, 1 or 2; an empty array leaves no valid index.
        Instance.rotateAudioSource.PlayOneShot(Instance.rotateAudioClips[Random.Range(0, Instance.rotateAudioClips.Length)]);
    }

    public static void PlayLinkRotateSound()
    {
        if (!Instance.linkAudioSourceLocked)
        {
            Instance.linkRotateAudioSource.PlayOneShot(Instance.linkRotateAudioClips[Random.Range(0, Instance.linkRotateAudioClips.Length)]);
            Instance.linkAudioSourceLocked = true;
            // Invoke finds the target by this string, so renaming UnlockLinkRotateAudioSource
            // without changing the string leaves the lock set and the sound silent from then on.
            Instance.Invoke("UnlockLinkRotateAudioSource", 0.2f);
        }
    }

    /// <summary>
    /// Public and called only by name through Invoke; it clears the lock so the next
    /// PlayLinkRotateSound call can play.
    /// </summary>
    public void UnlockLinkRotateAudioSource()
    {
        linkAudioSourceLocked = false;
    }

    public static void PlayStarSound()
    {
        if (!Instance.starAudioSourceLocked)
        {
            Instance.starAudioSource.PlayOneShot(Instance.starAudioClips[Random.Range(0, Instance.starAudioClips.Length)]);
            Instance.starAudioSourceLocked = true;
            // Stars energized together in one move would otherwise each trigger a clip; the lock
            // lets only the first within 0.2 seconds through.
            Instance.Invoke("UnlockStarAudioSource", 0.2f);
        }
    }

    public void UnlockStarAudioSource()
    {
        starAudioSourceLocked = false;
    }

    public static void PlayDestinationOnSound()
    {
        if (!Instance.destinationOnAudioSourceLocked)
        {
            Instance.destinationOnAudioSource.PlayOneShot(Instance.destinationOnAudioClip);
            Instance.destinationOnAudioSourceLocked = true;
            Instance.Invoke("UnlockDestinationOnAudioSource", 0.2f);
        }
    }

    public void UnlockDestinationOnAudioSource()
    {
        destinationOnAudioSourceLocked = false;
    }

    public static void PlayDestinationOffSound()
    {
        if (!Instance.destinationOffAudioSourceLocked)
        {
            Instance.destinationOffAudioSource.PlayOneShot(Instance.destinationOffAudioClip);
            Instance.destinationOffAudioSourceLocked = true;
            Instance.Invoke("UnlockDestinationOffAudioSource", 0.2f);
        }
    }

    public void UnlockDestinationOffAudioSource()
    {
        destinationOffAudioSourceLocked = false;
    }

    public static void PlayWinSound()
    {
        // The clip is assigned only while the source has none, so a clip already set on the source
        // in the inspector is kept.
        if (Instance.winAudioSource.clip == null)
        {
            Instance.winAudioSource.clip = Instance.winAudioClip;
        }

        // Unlike PlayOneShot, Play drives the source's own clip, so a second call while the win
        // sound is playing restarts it rather than layering a copy.
        Instance.winAudioSource.Play();
    }

    public static void PlayTeleportSound()
    {
        if (Instance.teleportAudioSource.clip == null)
        {
            Instance.teleportAudioSource.clip = Instance.teleportAudioClip;
        }

        // The clip check above runs even while locked, but Play and the 0.2 second lock happen
        // only when the previous teleport lock has expired.
        if (!Instance.teleportAudioSourceLocked)
        {
            Instance.teleportAudioSource.Play();
            Instance.teleportAudioSourceLocked = true;
            Instance.Invoke("UnlockTeleportAudioSource", 0.2f);
        }
    }

    public void UnlockTeleportAudioSource()
    {
        teleportAudioSourceLocked = false;
    }
}
