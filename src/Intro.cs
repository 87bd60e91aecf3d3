/*
 * Plays the intro screen. It fills the disclaimer text, then runs a timed coroutine that fades
 * through four renderers chosen for gamepad or keyboard. The first three crossfade in turn and the
 * fourth stays up. Only after the fourth starts does Fire1 trigger a screen fade with audio. The
 * Fader then calls OnEndFade, which loads the dungeon.
 */
using UnityEngine;
using System.Collections;

public class Intro : MonoBehaviour {

    public Renderer[] IntroGamepad;
    public Renderer[] IntroKeyboard;
    public float FadeInSpeed = 0.6f;
    public float FadeOutSpeed = 0.6f;

    private bool CanContinue;

	// Use this for initialization
	void Start () {

        TextMesh Disclaimer = GameObject.Find("Disclaimer").GetComponent<TextMesh>();
        Disclaimer.text = "This is the original prototype of Dreadhalls\n" +
            "submitted to the 2013 VR Jam\n\n" +
            "If you like it, please visit\n\n" +
            "www.game-site.example\n\n" +
            "for more info about the full game";

        // The chosen array needs at least four renderers for the sequence below.
        Renderer[] IntroSeq = GameController.Get().UsingGamepad ? IntroGamepad : IntroKeyboard;
        StartCoroutine( IntroSequence(IntroSeq) );

        // Reset input flag
        CanContinue = false;
    }

    IEnumerator IntroSequence(Renderer[] introSeq)
    {
        // Timeline: the first renderer appears at 1 second, the second at 11, the third at 17, and
        // the fourth at 21, when input is accepted.
        yield return new WaitForSeconds(1.0f);

        // The renderer is enabled before its fade so the rising alpha becomes visible.
        introSeq[0].enabled = true;
        StartCoroutine(FadeIn(introSeq[0]));

        yield return new WaitForSeconds(10.0f);
        StartCoroutine(FadeOut(introSeq[0]));
        StartCoroutine(FadeIn(introSeq[1]));

        yield return new WaitForSeconds(6.0f);
        StartCoroutine(FadeOut(introSeq[1]));
        StartCoroutine(FadeIn(introSeq[2]));

        yield return new WaitForSeconds(4.0f);

        StartCoroutine(FadeIn(introSeq[3]));
        CanContinue = true;
    }

    /// <summary>
    /// Each frame adds FadeInSpeed times deltaTime to the alpha. At 0.6, going from 0 to 1 takes
    /// about 1.7 seconds. The clamp lands exactly on 1, so the loop ends.
    /// </summary>
    IEnumerator FadeIn(Renderer renderer)
    {
        while (GetFadeColor(renderer).a < 1.0f)
        {
            TextMesh tm = renderer.GetComponent<TextMesh>();
            // A TextMesh keeps its own color, so text is read and written through it, and the
            // material is written too.
            Color FadeCol = (tm == null ? renderer.material.color : tm.color);
            FadeCol.a = Mathf.Clamp(FadeCol.a + FadeInSpeed * Time.deltaTime, 0.0f, 1.0f);
            renderer.material.color = FadeCol;
            if (tm != null)
            {
                tm.color = FadeCol;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeOut(Renderer renderer)
    {
        while (GetFadeColor(renderer).a > 0.0f)
        {
            TextMesh tm = renderer.GetComponent<TextMesh>();
            Color FadeCol = ( tm == null ? renderer.material.color : tm.color);
            // Mirrors FadeIn, lowering the alpha until the clamp reaches exactly 0.
            FadeCol.a = Mathf.Clamp(FadeCol.a - FadeOutSpeed * Time.deltaTime, 0.0f, 1.0f);
            renderer.material.color = FadeCol;
            if (tm != null)
            {
                tm.color = FadeCol;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Reads from the same source the fade loops write to, so the loop condition sees the value
    /// just set.
    /// </summary>
    Color GetFadeColor(Renderer renderer)
    {
        TextMesh tm = renderer.GetComponent<TextMesh>();
        return (tm == null ? renderer.material.color : tm.color);
    }

	// Update is called once per frame
	void Update () {
        if(CanContinue && Input.GetButtonDown("Fire1"))
        {
            // Cleared at once so further presses during the fade do not restart it.
            CanContinue = false;
            Fader fader = GameObject.Find("Fader").GetComponent<Fader>();
            fader.FadeOut(1.0f, true, this.gameObject);
        }
	}

    public void OnEndFade(Fader fader)
    {
        AudioListener.volume = 1.0f;
        Application.LoadLevel("Dungeon");
    }
}
