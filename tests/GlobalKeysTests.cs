using UnityEngine;
using Xunit;

public class GlobalKeysTests
{
    [Fact]
    public void F11TogglesFullScreenERecentresEscapeGoesBackThenQuits()
    {
        Play.Load("Credits");
        bool fullScreen = Screen.fullScreen;
        int recentres = OVRManager.display.recenterCount;
        Script.Hold("F11", 0f);
        Assert.Equal(!fullScreen, Screen.fullScreen);
        Script.Hold("E", 0f);
        // E and Recenter each recentre once, so the count rises by 2.
        Script.Hold("Recenter", 0f);
        Assert.Equal(recentres + 2, OVRManager.display.recenterCount);

        // The first Escape leaves Credits for Intro, and only the second one quits.
        Script.Hold("Escape", 0f);
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.False(Engine.quit);
        Script.Hold("Escape", 0f);
        Assert.True(Engine.quit);
        Play.NoErrors();
    }
}
