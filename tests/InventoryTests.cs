/*
 * Checks the player's Inventory in the Dungeon after Play.Dungeon has removed the prowlers. Items
 * are counted through NumItems, indexed by the integer value of Collectable.EItemType. Holding the
 * Inventory input shows the held items and hides the minimap, and the item used on release depends
 * on the look angle set before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    [Fact]
    public void SpawnMarkersDrawAnItemAndALookPicksItUp()
    {
        Transform player = Play.Dungeon();
        CollectableSpawnController spawns = Play.Tagged<CollectableSpawnController>(Tags.GameController);
        // Before any extra spawn runs, the level's collectables number exactly the configured
        // treasury, oil and note totals.
        Assert.Equal(spawns.TotalTreasury + spawns.TotalOil + spawns.TotalNotes, Play.All<Collectable>().Length);
        spawns.SpawnProbability = 1f;
        Vector3 ahead = player.position + player.forward * 3f;
        // Places generic prop 1 three units ahead at floor height; one frame later no
        // CollectableSpawn is left anywhere.
        Object.Instantiate(Play.All<MapBuilder>()[0].genericProps[1], new Vector3(ahead.x, 0f, ahead.z), Quaternion.identity);
        Script.Frame();
        Assert.Empty(Play.All<CollectableSpawn>());

        Inventory inventory = Play.Tagged<Inventory>(Tags.Player);
        Collectable item = (Collectable)Script.Goto("item");
        int held = inventory.NumItems[(int)item.ItemType];
        // Looking at the item picks it up: the destroyed object tests false under Unity's
        // overloaded bool, and the count for its type rises by one.
        Assert.True(Play.Until(() => !item, 2f));
        Assert.Equal(held + 1, inventory.NumItems[(int)item.ItemType]);
        Play.NoErrors();
    }

    [Fact]
    public void UsingOilFromTheInventoryRefuelsTheTorch()
    {
        Play.Dungeon();
        Inventory inventory = Play.Tagged<Inventory>(Tags.Player);
        Script.Look(0f, -17f);
        Input.Set("Inventory", true);
        Script.Wait(1.5f);
        Assert.Equal(2, inventory.GetComponentsInChildren<Collectable>().Length);
        Assert.Equal("Oil x1", inventory.GetComponentInChildren<TextLabel>().Text);
        Assert.True(inventory.GetComponentInChildren<TextLabel>().renderer.enabled);
        Assert.True(Play.Tagged<MinimapPosition>(Tags.Minimap).Hide);

        Input.Set("Inventory", false);
        Script.Wait(1f);
        // Releasing with the oil selected refuels the torch to 2, empties the oil count and clears
        // both the shown items and the minimap's Hide flag.
        Assert.Equal(2f, Play.Tagged<TorchFuel>(Tags.PlayerTorch).Fuel);
        Assert.Equal(0, inventory.NumItems[0]);
        Assert.Empty(inventory.GetComponentsInChildren<Collectable>());
        Assert.False(Play.Tagged<MinimapPosition>(Tags.Minimap).Hide);
        Play.NoErrors();
    }

    [Fact]
    public void CoinsAreAlwaysListedAndANoteShowsItsText()
    {
        Play.Dungeon();
        Inventory inventory = Play.Tagged<Inventory>(Tags.Player);
        inventory.AddItem(Collectable.EItemType.Note);
        Input.Set("Inventory", true);
        Script.Wait(1.5f);
        TextLabel label = inventory.GetComponentInChildren<TextLabel>();
        Assert.Equal(3, inventory.GetComponentsInChildren<Collectable>().Length);
        Assert.Equal("Coins: 0", label.Text);
        Input.Set("Inventory", false);
        Script.Wait(1f);
        // Releasing on the coins uses nothing, so the starting oil stays at index 0 and the added
        // note stays at index 3.
        Assert.Equal(new[] { 1, 0, 0, 1 }, inventory.NumItems);

        Script.Look(0f, 25f);
        Script.Hold("Inventory", 1.5f);
        Assert.Equal("Notes x1", label.Text);
        Assert.Equal(0, inventory.NumItems[3]);
        TextLabel note = Play.Tagged<TextLabel>(Tags.PlayerNotes);
        Assert.Equal(note.GetComponent<PlayerNotes>().Notes[0], note.Text);
        Assert.True(note.renderer.enabled);
        Play.NoErrors();
    }
}
