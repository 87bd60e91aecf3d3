/*
 * Loads the credits scene and drives its Outro through time. The labels swap their material alpha
 * between 0 and 1, holding Fire1 reaches the Intro level within 1.2 seconds, and if nothing is
 * pressed the last label has faded out by 29.5 seconds, with the Intro following within a second.
 */
using UnityEngine;
using Xunit;

public class CreditsTests
{
    /// <summary>
    /// The label's fade state is read as the alpha of its renderer's material colour.
    /// </summary>
    private static float Alpha(TextLabel label)
    {
        return label.renderer.material.color.a;
    }

    [Fact]
    public void LabelsFadeInTurnAndFire1SkipsToTheIntro()
    {
        Play.Load("Credits");
        Outro outro = Play.All<Outro>()[0];
        Script.Wait(2f);
        Assert.StartsWith("Design", outro.CreditsLabel1.Text);
        Assert.Equal(1f, Alpha(outro.CreditsLabel1));
        Assert.Equal(0f, Alpha(outro.CreditsLabel2));

        Script.Wait(8f);
        Assert.StartsWith("Uses models", outro.CreditsLabel2.Text);
        Assert.Equal(0f, Alpha(outro.CreditsLabel1));
        Assert.Equal(1f, Alpha(outro.CreditsLabel2));

        Script.Hold("Fire1", 0f);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Intro", 1.2f));
        Play.NoErrors();
    }

    [Fact]
    public void TheLastLabelFadesOutThenTheIntro()
    {
        Play.Load("Credits");
        Outro outro = Play.All<Outro>()[0];
        Script.Wait(29.5f);
        Assert.Equal("Credits", Application.loadedLevelName);
        Assert.Equal("Thanks for playing.", outro.CreditsLabel2.Text);
        Assert.Equal(0f, Alpha(outro.CreditsLabel2));
        Assert.True(Play.Until(() => Application.loadedLevelName == "Intro", 1f));
        Play.NoErrors();
    }
}
