/*
 * Tests the level generator in parts. It checks the room template images and their refusal of an
 * extra image, A* pathing over small hand-built grids, spawn and exit placement, and whole 64 by
 * 64 maps. It also checks the random helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void TemplatesFollowTheLegendAndOddSizesAreRefused()
    {
        Assert.True(GBRoomGenerators.ReloadRoomTemplates());
        RoomTemplate[] all = GBRoomGenerators.roomTemplates;
        // Six templates are expected, each with an even number of rows and an even row length.
        Assert.Equal(6, all.Length);
        Assert.All(all, t => Assert.True(t.Layout.Length % 2 == 0 && t.Layout[0].Length % 2 == 0));
        Assert.Equal(new[] { "safe_hall", "shrine", "storage" }, all.Where(t => t.CanBeSafe).Select(t => t.Name));

        RoomTemplate kitchen = all.Single(t => t.Name == "kitchen");
        CellType[] row1 = kitchen.Layout[1];
        Assert.Equal(new[] { CellType.Rock, CellType.Perimeter, CellType.EntranceMark }, new[] { row1[0], row1[1], row1[6] });
        Assert.Equal(CellType.Room, kitchen.Layout[3][3]);
        Assert.Equal(CellType.Room, kitchen.Layout[7][2]);
        Assert.Contains(new Point(6, 1), kitchen.Doors);
        Assert.Contains(new Point(5, 8), kitchen.Doors);
        Assert.Equal(new[] { new Point(6, 0), new Point(0, 4) }, kitchen.DoubleDoors);
        IntRect[] props = { new IntRect(2, 2, 1, 1), new IntRect(10, 2, 2, 1), new IntRect(11, 3, 1, 2), new IntRect(2, 6, 1, 1), new IntRect(2, 7, 2, 1), new IntRect(9, 7, 1, 1) };
        Assert.Equal(props, all.Single(t => t.Name == "library").Props);

        // An extra template image is written into the loaded folder and deleted in finally, so
        // later reloads, including the last one here, see only the six originals.
        string odd = Path.Combine(AppContext.BaseDirectory, "Resources", "RoomTemplates", "odd.png");
        File.WriteAllBytes(odd, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAADklEQVR42mP4DwMMcBYAs2AR7yvfVyQAAAAASUVORK5CYII="));
        try
        {
            Assert.False(GBRoomGenerators.ReloadRoomTemplates());
        }
        finally
        {
            File.Delete(odd);
        }
        Assert.True(GBRoomGenerators.ReloadRoomTemplates());
    }

    /// <summary>
    /// Builds a size-by-size jagged grid indexed [y][x], typing each cell by type(x, y).
    /// </summary>
    private static Cell[][] Grid(int size, Func<int, int, CellType> type)
    {
        return Enumerable.Range(0, size).Select(y => Enumerable.Range(0, size).Select(x => new Cell(type(x, y))).ToArray()).ToArray();
    }

    [Fact]
    public void AStarTakesCheapCorridorsNeverDiagonalsNorBlockedSteps()
    {
        GBGenerator gen = new GBGenerator();
        gen.Options = new GBGenerator.MapOptions(7, 7);
        // Start (1,1) and goal (5,1) lie in rock above a corridor at y = 2. A straight run would
        // take 4 rock steps, but the expected path is the five corridor cells (1,2) to (5,2), so a
        // rock step must cost more than a corridor step.
        gen.CellMap = Grid(7, (x, y) => y == 2 ? CellType.Corridor : CellType.Rock);
        Pathfinder finder = new Pathfinder();
        Pathfinder.Query query = finder.AddQuery(new Point(1, 1), new Point(5, 1), null, gen.TunnelCheckTraversal, gen.TunnelGetTraversalCost, null, 0.5f);
        Assert.True(finder.RunAStar(query));
        Assert.True(query.IsSuccess());
        Assert.Equal(Enumerable.Range(1, 5).Select(x => new Point(x, 2)), query.Path);

        // A wall of perimeter costs float.MaxValue: even a check that lets every step through finds no way.
        gen.CellMap = Grid(7, (x, y) => x == 3 ? CellType.Perimeter : CellType.Rock);
        query = finder.AddQuery(new Point(1, 1), new Point(5, 1), null, (a, b, m) => b.X >= 0 && b.Y >= 0 && b.X < 7 && b.Y < 7, gen.TunnelGetTraversalCost, null, 0.5f);
        Assert.True(finder.RunAStar(query));
        Assert.False(query.IsSuccess());
        // With no way through, Tunnel is expected to carve nothing: cell (1,1) stays rock.
        Play.Call(gen, "Tunnel", new Point(1, 1), new Point(5, 1));
        Assert.Equal(CellType.Rock, gen.CellMap[1][1].Type);
        // Making cell x = 3, y = 4 a room opens the perimeter wall there, and the same query, run
        // again, is expected to route through (3,4).
        gen.CellMap[4][3].Set(CellType.Room);
        Assert.True(finder.RunAStar(query));
        Assert.Contains(new Point(3, 4), query.Path);
    }

    [Fact]
    public void SpawnAndExitNeedAnExitMarkerAndAWayBetween()
    {
        GBGenerator gen = new GBGenerator();
        gen.Options = new GBGenerator.MapOptions(9, 9);
        // A rock column at x = 4 splits the room cells into two rooms, x 1 to 3 and x 5 to 7.
        // Placement fails both with no prop markers and with one generic marker.
        gen.CellMap = Grid(9, (x, y) => x > 0 && y > 0 && x < 8 && y < 8 && x != 4 ? CellType.Room : CellType.Rock);
        RoomTemplate safe = new RoomTemplate();
        safe.CanBeSafe = true;
        gen.Rooms = new List<Room> { new Room(1, 1, 3, 7, safe), new Room(5, 1, 3, 7, safe) };
        gen.PropPositions = new List<PropMarker>();
        object[] args = { new Point(), new Point() };
        Assert.False((bool)Play.Call(gen, "SetSpawnAndExit", args));
        gen.PropPositions.Add(new PropMarker(new Point(5, 2), 2, 1, PropMarker.PropType.Generic));
        Assert.False((bool)Play.Call(gen, "SetSpawnAndExit", args));

        args = new object[] { new Point(2, 2), new Point(5, 2), 0 };
        Assert.False((bool)Play.Call(gen, "CheckSolutionPath", args));
        // This opens cell x = 4, y = 3. A shortest route with no diagonal steps, such as
        // (2,2),(3,2),(3,3),(4,3),(5,3),(5,2), holds six cells counting both ends, and that is the
        // count read back from args[2].
        gen.CellMap[3][4].Set(CellType.Corridor);
        Assert.True((bool)Play.Call(gen, "CheckSolutionPath", args));
        Assert.Equal(6, args[2]);
    }

    [Fact]
    public void MapsJoinSpawnAndExitFarApartAndMasksBlockSome()
    {
        GBRoomGenerators.ReloadRoomTemplates();
        GBGenerator gen = new GBGenerator();
        int masked = 0;
        // A null map from Generate is retried without being counted, so the loop ends after twelve
        // built maps.
        for (int maps = 0; maps < 12;)
        {
            Map map = gen.Generate(64, 64, new Texture2D(64, 64));
            if (map == null)
                continue;
            maps++;
            Cell[] cells = map.CellMap.SelectMany(row => row).ToArray();
            Point spawn = Enumerable.Range(0, 64 * 64).Select(i => new Point(i % 64, i / 64)).Single(p => map.At(p).Type == CellType.Spawn);
            Assert.True(Play.Steps(map, spawn, map.ExitPosition) >= 59);
            // Counts maps with at least one Blocked cell; at least one of the twelve is expected
            // to have one.
            masked += cells.Any(c => c.Type == CellType.Blocked) ? 1 : 0;
        }
        Assert.True(masked > 0);
    }

    [Fact]
    public void RandIntKeepsBothEndsAndWeightedChoiceFollowsTheWeights()
    {
        // Over 300 draws, RandInt(0, 2) is expected to produce exactly 0, 1 and 2, so both ends
        // are included.
        int[] ints = Enumerable.Range(0, 300).Select(i => RandomExt.RandInt(0, 2)).Distinct().OrderBy(i => i).ToArray();
        Assert.Equal(new[] { 0, 1, 2 }, ints);

        List<Pair<string, int>> choices = new List<Pair<string, int>>
        {
            new Pair<string, int>("never", 0), new Pair<string, int>("rare", 1), new Pair<string, int>("often", 9),
        };
        string[] picks = Enumerable.Range(0, 1000).Select(i => choices.WeightedChoice()).ToArray();
        Assert.DoesNotContain("never", picks);
        // A weight of 9 out of 10 expects about 900 of 1000 picks; the 800 to 980 range leaves
        // room for chance.
        Assert.InRange(picks.Count(p => p == "often"), 800, 980);
    }
}
