/*
 * Loads the credits scene to see its Fader fade in alongside the audio volume. It then fades out
 * over 2 seconds with a listener and checks that the listener hears exactly one end notice.
 */
using UnityEngine;
using Xunit;

public class FaderTests
{
    /// <summary>A listener that counts the fader's end notices.</summary>
    private class Listener : MonoBehaviour
    {
        public int Notices;

        /// <summary>
        /// Nothing here calls this method; the test expects the fader to reach it by name when a
        /// fade ends.
        /// </summary>
        private void OnEndFade(Fader fader)
        {
            Notices++;
        }
    }

    [Fact]
    public void FadesInAndOutWithTheVolumeAndTellsItsListenerOnce()
    {
        Play.Load("Credits");
        Fader fader = GameObject.Find("Fader").GetComponent<Fader>();
        Script.Wait(0.48f);
        Assert.Equal(0.5f, fader.renderer.material.color.a, 2);
        Assert.Equal(0.5f, AudioListener.volume, 2);
        Script.Wait(0.6f);
        Assert.Equal(0f, fader.renderer.material.color.a);
        Assert.Equal(1f, AudioListener.volume);

        Listener listener = new GameObject("Listener").AddComponent<Listener>();
        fader.FadeOut(2f, true, listener.gameObject);
        Script.Wait(0.3f);
        Assert.Equal(0.6f, fader.renderer.material.color.a, 2);
        Assert.Equal(0, listener.Notices);
        Script.Wait(1f);
        Assert.Equal(1f, fader.renderer.material.color.a);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(1, listener.Notices);
        Play.NoErrors();
    }
}
