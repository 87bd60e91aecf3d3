using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void Fire1AfterTheSequenceFadesToTheDungeon()
    {
        Play.Load("Intro");
        Script.Hold("Fire1", 0f);
        Script.Wait(2f);
        Assert.Equal("Intro", Application.loadedLevelName);

        Script.Wait(20f);
        Script.Hold("Fire1", 0f);
        Script.Wait(1.5f);
        Assert.Equal("Dungeon", Application.loadedLevelName);
    }
}
