using UnityEngine;

/// <summary>
/// The player's scare sounds: silence when a silent lock is picked, a scare when a monster turns
/// angry and the intense sound of a chase.
/// </summary>
public class SpookSounds : MonoBehaviour
{
    public AudioClip Silence;
    public AudioClip Scare;
    public AudioClip StrongScare;
    public AudioClip Intense;

    private AudioSource IntenseSource;

    public void PlaySilence()
    {
        AudioSource.PlayClipAtPoint(Silence, transform.position);
    }

    public void PlayScare(bool bStrong)
    {
        AudioSource.PlayClipAtPoint(bStrong ? StrongScare : Scare, transform.position);
    }

    /// <summary>
    /// Called on every frame of a chase: the intense sound starts again only once it has ended.
    /// </summary>
    public void PlayIntense()
    {
        if (IntenseSource == null)
        {
            IntenseSource = gameObject.AddComponent<AudioSource>();
            IntenseSource.clip = Intense;
        }

        if (!IntenseSource.isPlaying)
            IntenseSource.Play();
    }
}
