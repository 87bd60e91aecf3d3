using UnityEngine;

/// <summary>
/// While Playing, plays one of Clips every MinInterval to MaxInterval seconds.
/// </summary>
public class RandomSounds : MonoBehaviour
{
    public bool Playing;
    public AudioClip[] Clips;
    public float MinInterval = 2.0f;
    public float MaxInterval = 5.0f;

    private float NextSound;

    void Update()
    {
        if (!Playing)
            return;

        NextSound -= Time.deltaTime;
        if (NextSound <= 0.0f)
        {
            AudioSource.PlayClipAtPoint(Clips[Random.Range(0, Clips.Length)], transform.position);
            NextSound = Random.Range(MinInterval, MaxInterval);
        }
    }
}
