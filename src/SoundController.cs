/*
 * Plays game sound effects through one shared AudioSource, reached via a static instance that
 * Awake assigns, so Play works only after a SoundController has awoken. Play resets pitch and
 * volume, then each case picks a clip, adjusts those settings and plays it once.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController instance;
    public AudioSource audioSource;

    public AudioClip jump;
    public AudioClip levelComplete;
    public AudioClip death;
    public AudioClip click;
    public AudioClip gravity;

    public enum SOUND
    {
        JUMP,
        GRAVITY,
        BIG_JUMP,
        LEVEL_COMPLETE,
        DEATH,
        CLICKDOWN,
        CLICKUP
    }

    /// <summary>
    /// Each instance that wakes overwrites the static reference, so the last one to wake is used.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /** Plays the sound. Set the pitch based on the sound passed in.
     *
     * @param sound The sound as defined in the SOUND enum.
     */
    public static void Play(SOUND sound)
    {
        // Resetting on every call matters because the shared source keeps whatever a previous
        // sound set.
        instance.audioSource.pitch = Random.Range(.9f,1.1f);
        instance.audioSource.volume = 1;
        switch(sound)
        {
            case SOUND.JUMP:
                instance.audioSource.pitch = Random.Range(0.6f, 0.7f);
                instance.audioSource.volume = 0.5f;
                instance.audioSource.PlayOneShot(instance.jump);
                break;
            // BIG_JUMP reuses the jump clip, louder and higher than JUMP.
            case SOUND.BIG_JUMP:
                instance.audioSource.pitch = Random.Range(.9f,1.2f);
                instance.audioSource.volume = 0.8f;
                instance.audioSource.PlayOneShot(instance.jump);
                break;
            case SOUND.LEVEL_COMPLETE:
                instance.audioSource.PlayOneShot(instance.levelComplete);
                break;
            case SOUND.GRAVITY:
                instance.audioSource.PlayOneShot(instance.gravity);
                break;
            case SOUND.DEATH:
                instance.audioSource.PlayOneShot(instance.death);
                break;
            case SOUND.CLICKDOWN:
                instance.audioSource.PlayOneShot(instance.click);
                break;
            // CLICKUP reuses the click clip at a fixed higher pitch, unlike CLICKDOWN.
            case SOUND.CLICKUP:
                instance.audioSource.pitch = 1.5f;
                instance.audioSource.PlayOneShot(instance.click);
                break;
        }
    }
}
