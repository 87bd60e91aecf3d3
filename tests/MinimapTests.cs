/*
 * Checks the minimap in the Dungeon without prowlers: the alpha mask in the material's _LevelMap
 * texture, the _Marker texture offset, the map's tilt against its parent as the player looks
 * around or opens the inventory, and the visibility state of VisibilityProbe cells.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MinimapTests
{
    [Fact]
    public void MinimapRevealsAroundThePlayerAndDiscoveredCellsAndMarksThePlayer()
    {
        Transform player = Play.Dungeon();
        Renderer minimap = Play.Tagged<Renderer>(Tags.Minimap);
        Texture2D mask = (Texture2D)minimap.sharedMaterial.GetTexture("_LevelMap");
        // Map row Y is read at texture row 63 - Y, so row 0 is found at 63.
        System.Func<Point, float> alpha = p => mask.GetPixel(p.X, 63 - p.Y).a;
        Point first = Map.Get().WorldToCell(player.position);
        // On load the start cell reads 0.4 and the cell one row up reads 0.32; the corner cell
        // chosen on the far half of each axis reads 0, e.g. a start at X 10 checks column 62.
        Assert.Equal(0.4f, alpha(first), 3);
        Assert.Equal(0.32f, alpha(first + new Point(0, 1)), 3);
        Assert.Equal(0f, alpha(new Point(first.X < 32 ? 62 : 1, first.Y < 32 ? 62 : 1)));

        Script.Wait(0.5f);
        Point cell = Map.Get().WorldToCell(player.position + player.forward * 3f);
        player.position = Map.Get().CellToWorld(cell) + Vector3.up * 1.05f;
        Script.Wait(0.1f);
        Assert.Equal(1f, alpha(cell), 3);
        Vector2 marker = minimap.sharedMaterial.GetTextureOffset("_Marker");
        // The offset places the player's cell at the marker: cell (10, 20) gives ((0.5 - 10) / 64,
        // (0.5 - 63 + 20) / 64), which is about (-0.1484, -0.6641).
        Assert.Equal((0.5f - cell.X) / 64f, marker.x, 5);
        Assert.Equal((0.5f - 63 + cell.Y) / 64f, marker.y, 5);

        // The mask follows the player, even where the minimap itself stays behind.
        minimap.transform.parent = null;
        // Takes the first clear cell, in row-major order, that the mask has not revealed yet.
        Point unseen = Enumerable.Range(0, 64 * 64).Select(i => new Point(i % 64, i / 64)).First(p => Map.Get().At(p).IsClear() && alpha(p) == 0f);
        player.position = Map.Get().CellToWorld(unseen) + Vector3.up * 1.05f;
        Script.Wait(0.1f);
        Assert.True(alpha(unseen) >= 0.4f);
        Play.NoErrors();
    }

    private static float MapAngle()
    {
        Vector3 at = GameObject.FindWithTag(Tags.Minimap).transform.localPosition;
        // Gives in degrees the angle of the map's local position about the parent's x axis, from
        // atan2 of -y and z; a map straight ahead gives 0.
        return Mathf.Rad2Deg * (float)System.Math.Atan2(-at.y, at.z);
    }

    [Fact]
    public void LookingDownRaisesTheMapAndHidingDropsIt()
    {
        Transform player = Play.Dungeon();
        Script.Look(45f, 0f);
        Script.Wait(1.5f);
        Assert.Equal(28.5f, MapAngle(), 0);
        Script.Look(-60f, 0f);
        Script.Wait(1.5f);
        Assert.Equal(49f, MapAngle(), 0);
        Input.Set("Inventory", true);
        Script.Wait(1.5f);
        Assert.Equal(79f, MapAngle(), 0);
        Input.Set("Inventory", false);
        Script.Wait(1.5f);
        Assert.Equal(49f, MapAngle(), 0);

        Vector3 ahead = player.position + player.forward * 3f;
        // With generic prop 2 placed ahead, a 30 degree look down still raises the map to the same
        // 79 degrees as an open inventory does.
        Object.Instantiate(Play.All<MapBuilder>()[0].genericProps[2], new Vector3(ahead.x, 0f, ahead.z), Quaternion.identity);
        Script.Look(30f, 0f);
        Script.Wait(1.5f);
        Assert.Equal(79f, MapAngle(), 0);
        Play.NoErrors();
    }

    [Fact]
    public void ProbesInViewBecomeVisibleAndStayDiscovered()
    {
        Transform player = Play.Dungeon();
        Map map = Map.Get();
        VisibilityProbe ahead = map.At(player.position + player.forward * 3f).Probe;
        Assert.True(Play.Until(() => ahead.IsVisible, 0.5f));
        Assert.True(ahead.Discovered);

        player.rotation = player.rotation * Quaternion.Euler(0f, 180f, 0f);
        Script.Wait(0.1f);
        Assert.False(ahead.IsVisible);
        Assert.True(ahead.Discovered);
        player.rotation = player.rotation * Quaternion.Euler(0f, 180f, 0f);
        // A farDist of 1 keeps the probe three units ahead from becoming visible even after the
        // player faces it again.
        ahead.farDist = 1f;
        Script.Wait(0.5f);
        Assert.False(ahead.IsVisible);
        Play.NoErrors();
    }
}
