/*
 * Plays a timed credits sequence by cross-fading two text labels, then fades the screen and loads
 * the Intro scene. Pressing Fire1 starts that screen fade at any point. Each step sets a label's
 * text, starts fade coroutines and waits 8, 6, 7 and 6 seconds, then 2 before the final fade.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Simple credits screen with main menu button
/// </summary>
public class Outro : MonoBehaviour
{
    public TextLabel CreditsLabel1;
    public TextLabel CreditsLabel2;

    public float FadeInSpeed = 0.6f;
    public float FadeOutSpeed = 0.6f;

    void Start()
    {
        StartCoroutine(OutroSequence());
    }

    IEnumerator OutroSequence()
    {
        CreditsLabel1.Text = "Design & Development:\n\nAlex Example";

        StartCoroutine(FadeIn(CreditsLabel1.renderer));

        yield return new WaitForSeconds(8.0f);

        CreditsLabel2.Text = "Uses models and textures from:\n\nUnity Asset Store\nModelArtist\nwww.myfreetextures.com";
        StartCoroutine(FadeOut(CreditsLabel1.renderer));
        StartCoroutine(FadeIn(CreditsLabel2.renderer));

        yield return new WaitForSeconds(6.0f);

        string sSound = "Uses sound and music from:\n\nwww.freesound.org\n";
        sSound += "SoundArtist01, SoundArtist02, SoundArtist03, SoundArtist04,\n";
        sSound += "SoundArtist05, SoundArtist06, SoundArtist07, SoundArtist08,\n";
        sSound += "SoundArtist09, SoundArtist10, SoundArtist11, SoundArtist12,\n";
        sSound += "SoundArtist13, SoundArtist14, SoundArtist15, SoundArtist16\n";

        // Label 1 was faded out seven seconds earlier, so its text changes while it is invisible.
        // Label 2 gets the same treatment at the last step.
        CreditsLabel1.Text = sSound;
        StartCoroutine(FadeOut(CreditsLabel2.renderer));
        StartCoroutine(FadeIn(CreditsLabel1.renderer));

        yield return new WaitForSeconds(7.0f);

        CreditsLabel2.Text = "Thanks for playing.";
        StartCoroutine(FadeOut(CreditsLabel1.renderer));
        StartCoroutine(FadeIn(CreditsLabel2.renderer));

        yield return new WaitForSeconds(6.0f);

        StartCoroutine(FadeOut(CreditsLabel2.renderer));

        yield return new WaitForSeconds(2.0f);

        Fader fader = GameObject.Find("Fader").GetComponent<Fader>();
        fader.FadeOut(1.0f, false, gameObject);
    }

    IEnumerator FadeIn(Renderer renderer)
    {
        // Alpha rises by FadeInSpeed per second, clamped to 1. At 0.6 a full fade takes about 1.7
        // seconds, well inside each wait. renderer.material gives this renderer its own material
        // instance.
        while (renderer.material.color.a < 1.0f)
        {
            Color c = renderer.material.color;
            c.a = Mathf.Clamp(c.a + FadeInSpeed * Time.deltaTime, 0.0f, 1.0f);
            renderer.material.color = c;

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeOut(Renderer renderer)
    {
        while (renderer.material.color.a > 0.0f)
        {
            Color c = renderer.material.color;
            c.a = Mathf.Clamp(c.a - FadeOutSpeed * Time.deltaTime, 0.0f, 1.0f);
            renderer.material.color = c;

            yield return new WaitForEndOfFrame();
        }
    }


    // Skip to main menu
    void Update()
    {
        // Fire1 skips ahead, and the credit coroutines keep running while the screen fades.
        if (Input.GetButtonDown("Fire1"))
        {
            Fader fader = GameObject.Find("Fader").GetComponent<Fader>();
            fader.FadeOut(1.0f, false, gameObject);
        }
    }

    /// <summary>
    /// Loads the Intro scene. Both exit paths pass this game object to Fader.FadeOut, and this
    /// public method takes a Fader.
    /// </summary>
    public void OnEndFade(Fader fader)
    {
        Application.LoadLevel("Intro");
    }

}
