/*
 * Drives the Intro level and judges it by the alpha of its step texts: a Fire1 press at the start
 * still leaves Intro loaded after 2 seconds, the keyboard set shows unless Play.Load is given a
 * joystick name, and Fire1 after the sequence loads the Dungeon within 1.5 seconds.
 */
using UnityEngine;
using Xunit;

public class IntroTests
{
    private static float Alpha(string step)
    {
        return GameObject.Find(step).GetComponent<TextMesh>().color.a;
    }

    [Fact]
    public void Fire1AfterTheSequenceFadesToTheDungeon()
    {
        Play.Load("Intro");
        Assert.Contains("prototype", GameObject.Find("Disclaimer").GetComponent<TextMesh>().text);
        Script.Hold("Fire1", 0f);
        Script.Wait(2f);
        Assert.Equal("Intro", Application.loadedLevelName);

        Script.Wait(20f);
        Assert.True(Alpha("KeyboardStep4") > 0f);
        Assert.Equal(0f, Alpha("GamepadStep4"));
        Script.Hold("Fire1", 0f);
        Script.Wait(1.5f);
        Assert.Equal("Dungeon", Application.loadedLevelName);
        Play.NoErrors();
    }

    [Fact]
    public void AJoystickShowsTheGamepadSet()
    {
        Play.Load("Intro", "Pad");
        Script.Wait(22f);
        Assert.True(Alpha("GamepadStep4") > 0f);
        Assert.Equal(0f, Alpha("KeyboardStep4"));
        Play.NoErrors();
    }
}
