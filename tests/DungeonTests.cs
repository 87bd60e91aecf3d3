/*
 * Generates a dungeon through Play and checks it against the live scene. The player stands on a
 * safe spawn facing open cells, each door and fog object matches the map, and the minimap texture
 * shows the level. The second test feeds a single bench prefab to MapBuilder's private prop code
 * by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    [Fact]
    public void GenerationBuildsTheLevelAndPlacesThePlayerAtTheSpawn()
    {
        Transform player = Play.Dungeon();
        Map map = Map.Get();
        Point spawn = map.WorldToCell(player.position);
        Assert.Equal(CellType.Spawn, map.At(spawn).Type);
        Assert.True(map.At(spawn).Room.Safe);
        // Turns the player's facing into a grid step: world x maps to cell X and world z to minus
        // cell Y, so facing +z, forward (0,0,1), gives the step (0,-1).
        Point way = new Point((int)System.Math.Round(player.forward.x), (int)System.Math.Round(-player.forward.z));
        Assert.True(map.At(spawn + way).IsClear() && map.At(spawn + way + way).IsClear());
        Assert.True(Play.Steps(map, spawn, map.ExitPosition) >= 59);
        Assert.Equal(map.ExitPosition, map.WorldToCell(Play.All<Exit>().Single().transform.position));

        foreach (Door door in Play.All<Door>())
            Assert.Same(door, map.At(map.WorldToCell(door.transform.position)).Door);
        Assert.NotEmpty(Play.All<Door>());
        Assert.NotEmpty(Play.All<PropInfo>());
        Assert.Equal(map.FogPositions.Count, Play.All<Transform>().Count(t => t.name == "Fog(Clone)"));
        for (int y = 0; y < map.Height; y++)
        {
            for (int x = 0; x < map.Width; x++)
                Assert.Equal(map.At(x, y).IsClear(), map.At(x, y).Probe != null);
        }

        Texture2D texture = (Texture2D)Play.Tagged<Renderer>(Tags.Minimap).sharedMaterial.GetTexture("_LevelMap");
        Assert.Same(Play.All<MapBuilder>()[0].levelMap, texture);
        // Cell (x, y) is read from texture pixel (x, 63 - y), so pixel (0, 63) is cell (0, 0),
        // which is expected to be black rock.
        Color rock = texture.GetPixel(0, 63), floor = texture.GetPixel(spawn.X, 63 - spawn.Y);
        Assert.Equal(new[] { 0f, 0f, 0f, 1f, 1f, 1f }, new[] { rock.r, rock.g, rock.b, floor.r, floor.g, floor.b });
        Play.NoErrors();
    }

    [Fact]
    public void APropSizedFromItsBoundsTurnsToFitAnUprightMarker()
    {
        Play.Dungeon();
        MapBuilder builder = Play.All<MapBuilder>()[0];
        GameObject bench = Engine.Prefab(new GameObject("Bench"));
        bench.AddComponent<BoxCollider>().size = new Vector3(3.6f, 1f, 1.4f);
        // The index built from the lone bench replaces all three prop tables, so any selection can
        // only draw the bench.
        object index = Play.Call(builder, "ProcessPropPrefabs", new[] { bench }, new Vector2(2f, 2f));
        foreach (string table in new[] { "indexGenericProps", "indexHorrorProps", "indexLightProps" })
            typeof(MapBuilder).GetField(table, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(builder, index);
        // The marker spans 1 by 2 cells, while the 3.6 by 1.4 bench lies along x. After the call,
        // the test reads args[3] and expects it to be true, since the bench has to turn to fit.
        object[] args = { new PropMarker(new Point(1, 1), 1, 2, PropMarker.PropType.Generic), null, true, false };
        Assert.Same(bench, Play.Call(builder, "SelectPropPrefab", args));
        Assert.True((bool)args[3]);
    }
}
