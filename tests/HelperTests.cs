/*
 * Tests the geometry and data helpers directly, without a scene. The helpers covered are Utils'
 * vector maths, Delaunay triangulation, diamond-square height maps, Map cell conversion and
 * walkable search, IntRect edges, BinaryHeap order, SEdge comparison and Permutator rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Triangulator;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void UtilsInterpolatesProjectsAndIntersects()
    {
        // Halfway between unit x and unit y lies (√½, √½) ≈ (0.7071, 0.7071), compared within 1e-3
        // through FloatTolerance.
        Vector2 half = Utils.Slerp(new Vector2(1, 0), new Vector2(0, 1), 0.5f);
        Assert.Equal(new[] { 0.7071f, 0.7071f }, new[] { half.x, half.y }, new FloatTolerance());
        float f;
        // The point (1,5) drops straight onto the segment from (0,0) to (2,0) at (1,0), halfway
        // along, so f = 0.5.
        Assert.True(Utils.ProjectPointOnSegment(new Vector2(1, 5), Vector2.zero, new Vector2(2, 0), out f) == new Vector2(1, 0));
        Assert.Equal(0.5f, f);
        // The point (3,1) falls beyond the segment's end, so its projection is clamped to the
        // endpoint (2,0).
        Assert.True(Utils.ProjectPointOnSegment(new Vector2(3, 1), Vector2.zero, new Vector2(2, 0)) == new Vector2(2, 0));
        // The point (-1,3) is nearest to the endpoint (0,0), giving a squared distance of 1 + 9 =
        // 10.
        Assert.Equal(10f, Utils.DistanceToSegmentSq(new Vector2(-1, 3), Vector2.zero, new Vector2(2, 0)));
        // The point (3,1) is 1 from segment 1, which runs from (2,0) to (2,2), and √2 from segment
        // 0, so index 1 is expected.
        Assert.Equal(1, Utils.ClosestSegmentInPath(new List<Vector2> { Vector2.zero, new Vector2(2, 0), new Vector2(2, 2) }, new Vector2(3, 1)));

        Vector2 a = Vector2.zero, b = new Vector2(2, 2), c = new Vector2(0, 2), d = new Vector2(2, 0), cross;
        // The diagonals from (0,0) to (2,2) and from (0,2) to (2,0) cross at (1,1).
        Assert.True(Utils.SegmentIntersect(ref a, ref b, ref c, ref d, out cross));
        Assert.True(cross == new Vector2(1, 1));
        // The segments a–c and d–b lie on the parallel lines x = 0 and x = 2, so they never cross.
        Assert.False(Utils.SegmentIntersect(ref a, ref c, ref d, ref b, out cross));
        // The rectangle's nearest corner (0.5, 0.5) is about 0.707 from the centre, which is
        // inside radius 1.
        Assert.True(Utils.IntersectCircleRectangle(new Vector2(0, 0), 1f, new Rect(0.5f, 0.5f, 1, 1)));
        // The nearest rectangle point (0,1) is exactly 1 from the centre, so touching at the
        // radius is expected not to count.
        Assert.False(Utils.IntersectCircleRectangle(new Vector2(-1, 1), 1f, new Rect(0, 0, 2, 2)));
    }

    private class FloatTolerance : IEqualityComparer<float>
    {
        public bool Equals(float x, float y) { return Math.Abs(x - y) < 1e-3f; }
        /// <summary>
        /// Every float hashes to 0, which leaves the whole decision to Equals and its 1e-3
        /// tolerance.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }

    [Fact]
    public void DelauneyTriangulatesPointsIntoEdgesOnce()
    {
        List<Point> points = new List<Point>
        {
            new Point(0, 0), new Point(8, 0), new Point(8, 8), new Point(0, 8), new Point(3, 2), new Point(6, 4), new Point(2, 6), new Point(5, 6),
        };
        List<Pair<int, int>> edges = new List<Pair<int, int>>();
        Delauney.TriangulateEdges(points, edges);
        // With 8 points and 4 on the hull, a triangulation has 3·8 − 4 − 3 = 17 edges. Equal
        // distinct and total counts mean that no edge appears twice.
        Assert.Equal(17, edges.Distinct().Count());
        Assert.Equal(17, edges.Count);
        Assert.Subset(new HashSet<Pair<int, int>>(edges), new HashSet<Pair<int, int>> { new Pair<int, int>(0, 1), new Pair<int, int>(1, 2), new Pair<int, int>(2, 3), new Pair<int, int>(0, 3) });
        Assert.DoesNotContain(new Pair<int, int>(0, 2), edges);
        Assert.Equal(8, points.Count);
        // The edges list is reused. Because (0,1) from the first call must be gone, the call is
        // expected to replace the list's contents. Of the rhombus's two diagonals, the short one,
        // (2,3), is the Delaunay edge.
        Delauney.TriangulateEdges(new List<Point> { new Point(0, 0), new Point(10, 0), new Point(5, 1), new Point(5, -1) }, edges);
        Assert.Contains(new Pair<int, int>(2, 3), edges);
        Assert.DoesNotContain(new Pair<int, int>(0, 1), edges);
        // Two points cannot form a triangle, and an ArgumentException is expected.
        Assert.Throws<ArgumentException>(() => Delauney.Triangulate(new List<Triangulator.Geometry.Point> { new Triangulator.Geometry.Point(0, 0), new Triangulator.Geometry.Point(1, 1) }));
    }

    [Fact]
    public void DiamondSquareMakesATileableHeightMap()
    {
        // Size 9 gives a 9 by 9 grid stored row by row: index 9·row + column, with corners at 0,
        // 8, 72 and 80. The fixed seed makes the map repeatable.
        float[] map = Prison.DiamondSquare.Generate(9, new System.Random(7));
        Assert.Equal(81, map.Length);
        Assert.All(map, h => Assert.InRange(h, 0f, 255f));
        Assert.Equal(new[] { 128f, 128f, 128f, 128f }, new[] { map[0], map[8], map[72], map[80] });
        for (int i = 0; i < 9; i++)
        {
            // The left column must equal the right column and the top row the bottom row, so that
            // copies of the map placed side by side meet without a seam.
            Assert.Equal(map[9 * i], map[9 * i + 8]);
            Assert.Equal(map[i], map[72 + i]);
        }
        Assert.True(map.Distinct().Count() > 10);
    }

    [Fact]
    public void MapConvertsCellsAndFindsTheClosestWalkable()
    {
        // A 4 by 4 grid indexed [y][x] holds two room cells, (1,1) and (2,1). Cell (2,1) is
        // occupied and belongs to a room.
        Cell[][] cells = Enumerable.Range(0, 4).Select(y => Enumerable.Range(0, 4).Select(x => new Cell(CellType.Rock)).ToArray()).ToArray();
        cells[1][1].Set(CellType.Room);
        cells[1][2].Set(CellType.Room);
        cells[1][2].Room = new Room(1, 1, 2, 1, null);
        cells[1][2].Occupied = true;
        Map map = new Map(4, 4, cells, new List<Room>(), new List<PropMarker>(), new List<Point>(), new List<Point>());
        map.TileSize = new Vector2(2, 2);
        Assert.Same(map, Map.Get());
        // With 2-unit tiles, the centre of cell (1,1) is x = 1·2 + 1 = 3 and z = -(1·2 + 1) = -3.
        Assert.True(map.CellToWorld(1, 1) == new Vector3(3, 0, -3));
        // Here x = 5.9 lies in the tile spanning 4 to 6, giving column 2, and z = -0.5 lies in the
        // first row, giving row 0.
        Assert.Equal(new Point(2, 0), map.WorldToCell(new Vector3(5.9f, 1, -0.5f)));
        Assert.Same(cells[1][2], map.At(new Vector3(5, 0, -3)));
        Assert.Equal(new Point(1, 1), map.GetClosestWalkable(new Point(1, 1)));
        // The occupied cell (2,1) does not count as walkable, so the search moves to (1,1).
        // Marking it a door at the end makes it count again.
        Assert.Equal(new Point(1, 1), map.GetClosestWalkable(new Point(2, 1)));
        Assert.Equal(new Point(1, 1), map.GetClosestWalkable(new Point(2, 2)));
        Assert.Equal(new Point(1, 1), map.GetClosestWalkable(new Point(0, 0)));
        Assert.Equal(new Point(3, 3), map.GetClosestWalkable(new Point(3, 3)));
        cells[1][2].IsDoor = true;
        Assert.Equal(new Point(2, 1), map.GetClosestWalkable(new Point(2, 1)));
    }

    [Fact]
    public void IntRectKeepsItsEdges()
    {
        IntRect rect = new IntRect(2, 3, 4, 5);
        Assert.Equal(new[] { 2, 3, 6, 8 }, new[] { rect.left, rect.top, rect.right, rect.bottom });
        // Setting x keeps the right edge: after width becomes 1, xMax is 3, and moving x from 2 to
        // 0 widens the rectangle to 3.
        rect.width = 1;
        rect.x = 0;
        Assert.Equal(new[] { 3, 3 }, new[] { rect.xMax, rect.width });
        IntRect same = new IntRect(0, 3, 3, 5);
        Assert.True(rect == same && rect.Equals((object)same) && rect.GetHashCode() == same.GetHashCode());
        Assert.True(rect != new IntRect(0, 3, 3, 4));
        Assert.False(rect.Equals("rect"));
    }

    [Fact]
    public void BinaryHeapPopsTheSmallestFirst()
    {
        System.Random random = new System.Random(3);
        int[] values = Enumerable.Range(0, 200).Select(i => random.Next(1000)).ToArray();
        BinaryHeap<int> heap = new BinaryHeap<int>();
        foreach (int v in values)
            heap.Push(v);
        Assert.Equal(200, heap.Count);
        Assert.Equal(values.Min(), heap.Peek());
        // Each pop happens only as Assert.Equal enumerates the lazy Select, so the count of 0
        // checked next depends on the whole sequence having been read.
        Assert.Equal(values.OrderBy(v => v), values.Select(v => heap.Pop()));
        Assert.Equal(0, heap.Count);
    }

    [Fact]
    public void SEdgesCompareByDistanceOnly()
    {
        List<GBGenerator.SEdge> edges = new List<GBGenerator.SEdge>
        {
            new GBGenerator.SEdge(0, 1, 3f), new GBGenerator.SEdge(1, 2, 1f), new GBGenerator.SEdge(2, 0, 2f),
        };
        edges.Sort((a, b) => a.CompareTo(b));
        Assert.Equal(new[] { 1f, 2f, 3f }, edges.Select(e => e.Item3));
        // Edges with different ends but equal distance compare as 0.
        Assert.Equal(0, new GBGenerator.SEdge(5, 6, 1f).CompareTo(new GBGenerator.SEdge(0, 1, 1f)));
    }

    [Fact]
    public void PermutatorStartsFalseThenDealsExactRounds()
    {
        // The first Next is false, and each of the following three runs of 10 calls is expected to
        // give exactly 3 trues.
        Permutator chests = new Permutator(3, 10, 1);
        Assert.False(chests.Next);
        for (int round = 0; round < 3; round++)
            Assert.Equal(3, Enumerable.Range(0, 10).Count(i => chests.Next));
        // Twenty fresh instances are tried, so a random arrangement that breaks the rule is likely
        // to show up. A Permutator(1, 10, 3) gives three false calls before its first round,
        // against one for the Permutator(3, 10, 1) above.
        for (int locks = 0; locks < 20; locks++)
        {
            Permutator bashes = new Permutator(1, 10, 3);
            Assert.Equal(new[] { false, false, false }, new[] { bashes.Next, bashes.Next, bashes.Next });
            Assert.Equal(1, Enumerable.Range(0, 10).Count(i => bashes.Next));
        }
    }
}
