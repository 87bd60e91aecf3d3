/*
 * Exercises Unlockable locks on doors, a chest and the exit in the Dungeon without prowlers. Lock
 * puts the target's lock into one known state so that every test starts alike. Progress reads the
 * private pick progress. Play.Static sets the shared private BashChance and EmptySeq fields so
 * that random outcomes are fixed. Sounds are checked in the console text captured by Play.Printed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LockTests
{
    /// <summary>Makes the lock of a door, chest or exit a plain one: locked, strength 1, no bash, no silence.</summary>
    private static Unlockable Lock(Component target)
    {
        Unlockable lockOn = target.GetComponentInChildren<Unlockable>();
        lockOn.Locked = true;
        lockOn.Strength = 1f;
        lockOn.CanBash = false;
        lockOn.PlaySilence = false;
        return lockOn;
    }

    private static float Progress(Unlockable lockOn)
    {
        // Progress is private, so it is read through reflection and unboxed; a renamed or retyped
        // field makes this fail.
        return (float)Play.Field(lockOn, "Progress");
    }

    [Fact]
    public void HoldingFire1OnALockPicksItAndTheDoorOpens()
    {
        Play.Dungeon();
        Door door = (Door)Script.Goto("door");
        Unlockable lockOn = Lock(door);
        Script.Hold("Fire1", 3f);
        Assert.False(lockOn.Locked);
        Assert.True(door.IsOpen);
        Play.NoErrors();
    }

    [Fact]
    public void AShortHoldDrainsAndAnUnlockedDoorTogglesWhenStill()
    {
        Play.Dungeon();
        Door door = (Door)Script.Goto("door");
        Unlockable lockOn = Lock(door);
        // At strength 1 a one-second hold leaves progress between 0.3 and 0.4, and 0.3 seconds
        // after release it has drained back to exactly 0.
        Script.Hold("Fire1", 1f);
        Assert.False(door.IsOpen);
        Assert.InRange(Progress(lockOn), 0.3f, 0.4f);
        Script.Wait(0.3f);
        Assert.Equal(0f, Progress(lockOn));

        // Once the door is unlocked a press opens it, but a second press straight after leaves it
        // open; only after a one-second wait does the next press close it.
        lockOn.Locked = false;
        Script.Hold("Fire1", 0f);
        Assert.True(door.IsOpen);
        Script.Hold("Fire1", 0f);
        Assert.True(door.IsOpen);
        Script.Wait(1f);
        Script.Hold("Fire1", 0f);
        Assert.False(door.IsOpen);
        Play.NoErrors();
    }

    [Fact]
    public void ABashRollStrikesOnceMidPickAndASilentLockPlaysSilence()
    {
        Play.Dungeon();
        Door door = (Door)Script.Goto("door");
        Unlockable lockOn = Lock(door);
        lockOn.Strength = 0.5f;
        lockOn.CanBash = true;
        lockOn.PlaySilence = true;
        // The shared bash roll is replaced by a fixed Permutator so the outcome repeats from run
        // to run, and it is set back to null once the hold ends.
        Play.Static(typeof(Unlockable), "BashChance", new Permutator(1, 1, 0));
        string printed = Play.Printed(() => Script.Hold("Fire1", 6.5f));
        Play.Static(typeof(Unlockable), "BashChance", null);
        // Only one bash lands during the 6.5 second hold: strength ends between 1 and 2.5, CanBash
        // turns off, and splitting on the scream gives two pieces, which means a single
        // occurrence.
        Assert.InRange(lockOn.Strength, 1f, 2.5f);
        Assert.False(lockOn.CanBash);
        Assert.True(door.IsOpen);
        Assert.Contains("sound silence", printed);
        Assert.Equal(2, printed.Split("sound bash_scream").Length);
        Play.NoErrors();
    }

    [Fact]
    public void BashAndDestroyBashesFourTimesThenRemovesTheDoor()
    {
        Play.Dungeon();
        Door door = Play.All<Door>()[0];
        door.PlayBashAndDestroy();
        Script.Wait(2.1f);
        // Within 2.1 seconds four spark clones appear while the door mesh child is still in place;
        // 1.2 seconds later that child is gone and the door counts as open.
        Assert.Equal(4, Play.All<Transform>().Count(t => t.name == "BashSparks(Clone)"));
        Assert.NotNull(door.transform.Find("wall_02_c/door_01_c"));
        Assert.False(door.IsOpen);
        Script.Wait(1.2f);
        Assert.Null(door.transform.Find("wall_02_c/door_01_c"));
        Assert.True(door.IsOpen);
        Play.NoErrors();
    }

    [Fact]
    public void PickingAChestOpensItWithOneToThreeItems()
    {
        Play.Static(typeof(Chest), "EmptySeq", null);
        Transform player = Play.Dungeon();
        Vector3 ahead = player.position + player.forward * 3f;
        Object.Instantiate(Play.All<MapBuilder>()[0].genericProps[0], new Vector3(ahead.x, 0f, ahead.z), Quaternion.identity);
        Script.Frame();
        Chest chest = (Chest)Script.Goto("chest");
        Lock(chest);
        Input.Set("Fire1", true);
        Assert.True(Play.Until(() => chest.IsOpen, 3f));
        Input.Set("Fire1", false);
        Assert.InRange(chest.GetComponentsInChildren<Collectable>().Length, 1, 3);
        Play.NoErrors();
    }

    [Fact]
    public void PickingTheExitWinsAndFadesToTheCredits()
    {
        Play.Dungeon();
        Lock(Script.Goto("exit"));
        Script.Hold("Fire1", 3f);
        Assert.Equal("Dungeon", Application.loadedLevelName);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Credits", 1.2f));
        Play.NoErrors();
    }
}
