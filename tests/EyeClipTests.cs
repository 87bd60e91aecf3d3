/*
 * Puts the dungeon's player beside the first free, unoccupied cell that has a wall on its left. It
 * checks that EyeClip's factor is 1 when the player presses against the wall and 0 when a tile
 * width away. It also checks that Clip never lets a point come closer than a 0.15 radius to the
 * wall face.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EyeClipTests
{
    [Fact]
    public void EyeClipFadesOutNearAWallAndKeepsTheEyeOutOfIt()
    {
        Transform player = Play.Dungeon();
        Map map = Map.Get();
        // With 2-unit tiles, cell X spans world x from 2X to 2X + 2, so the wall face is at x = 2X
        // and the cell's middle row is at z = -2Y - 1.
        Point cell = Enumerable.Range(0, 64 * 64).Select(i => new Point(i % 64 + 1, i / 64))
            .First(p => p.X < 63 && map.At(p).IsClear() && !map.At(p).Occupied && !map.At(p.X - 1, p.Y).IsClear());
        float wall = cell.X * 2f, z = -cell.Y * 2f - 1f;

        EyeClip eye = player.GetComponentInChildren<EyeClip>();
        player.rotation = Quaternion.identity;
        player.position = new Vector3(wall + 0.15f, 1.05f, z);
        Script.Frame();
        Assert.Equal(1f, eye.clippingFactor);
        player.position = new Vector3(wall + 1f, 1.05f, z);
        Script.Frame();
        Assert.Equal(0f, eye.clippingFactor);

        Vector3 origin = new Vector3(wall + 1f, 1.6f, z);
        float[] factors = new[] { 0.1f, 0.25f, 0.5f }.Select(d =>
        {
            float factor;
            Vector3 kept = EyeClip.Clip(origin, new Vector3(wall + d, 1.6f, z), 0.15f, Levels.DefaultLayer, out factor);
            Assert.Equal(System.Math.Max(wall + d, wall + 0.15f), kept.x, 4);
            return factor;
        }).ToArray();
        Assert.Equal(1f, factors[0]);
        Assert.Equal(0.25f, factors[1], 3);
        Assert.Equal(0f, factors[2]);
        Play.NoErrors();
    }
}
