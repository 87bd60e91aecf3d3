/*
 * Fades a renderer's material alpha from FromOpacity to ToOpacity as Progress rises by Speed per
 * second. FadeOut and FadeIn set the direction and restart Progress. Optionally the global audio
 * volume fades the opposite way. When Progress reaches 1, OnEndFade is sent to the given Listener.
 */
using UnityEngine;

public class Fader : MonoBehaviour {

    public Texture2D FadeTexture;
    public Color fadeColor;

    public float ToOpacity = 1.0f;
    public float FromOpacity = 0.0f;

    public float Speed = 1.0f;

    public bool FadeAudio;
    public GameObject Listener;
    /// <summary>
    /// Progress is not clamped, but Lerp clamps its t, so the alpha and volume hold at their end
    /// values after 1.
    /// </summary>
    private float Progress;

	// Use this for initialization
	void Start () {
        Progress = 0.0f;
	}

    public void FadeOut(float speed = 1.0f, bool fadeAudio = false, GameObject listener = null)
    {
        FromOpacity = 0.0f;
        ToOpacity = 1.0f;
        Speed = speed;
        Progress = 0.0f;
        FadeAudio = fadeAudio;
        Listener = listener;
    }

    public void FadeIn(float speed = 1.0f, bool fadeAudio = false, GameObject listener = null)
    {
        FromOpacity = 1.0f;
        ToOpacity = 0.0f;
        Speed = speed;
        Progress = 0.0f;
        FadeAudio = fadeAudio;
        Listener = listener;
    }
	
	// Update is called once per frame
	void Update () {
	    Progress += Time.deltaTime * Speed;

        if(FadeAudio)
        {
            // The arguments are reversed relative to the alpha. During FadeOut the volume goes
            // from 1 to 0 while the alpha goes from 0 to 1.
            AudioListener.volume = Mathf.Lerp(ToOpacity, FromOpacity, Progress);
        }

        if(Progress >= 1.0f)
        {
            if(Listener)
            {
                Listener.SendMessage("OnEndFade", this);
                // Clearing Listener makes the callback fire once, since Progress keeps passing 1
                // on later frames.
                Listener = null;
            }
        }

        Color fadeColorRev = renderer.material.color;
        fadeColorRev.a = Mathf.Lerp(FromOpacity, ToOpacity, Progress);
        renderer.material.color = fadeColorRev;
    }
}
