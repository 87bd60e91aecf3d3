using System.Collections.Generic;

/// <summary>
/// A* search on the map grid, over the eight neighbours of each point. The callbacks decide
/// which steps are allowed and what they cost; a cost of float.MaxValue blocks the step.
/// </summary>
public class Pathfinder {

	public delegate bool CheckTraversal(Point from, Point to, object movementDesc);
	public delegate float GetTraversalCost(Point from, Point to, object movementDesc);
	public delegate float Heuristic(Point from, Point to);

	public class Query {
		internal Point Start;
		internal Point End;
		internal object MovementDesc;
		internal CheckTraversal CheckTraversal;
		internal GetTraversalCost GetTraversalCost;
		internal Heuristic Heuristic;
		internal float HeuristicWeight;
		// The points between Start and End, both left out, in walking order.
		public List<Point> Path = new List<Point>();
		internal bool Found;

		public bool IsSuccess() {
			return Found;
		}
	}

	private class Node : System.IComparable<Node> {
		public Point Position;
		public float Cost;
		public float Estimate;
		public Node Parent;

		public int CompareTo(Node other) {
			return Estimate.CompareTo(other.Estimate);
		}
	}

	private static readonly Point[] Neighbours = {
		new Point(-1, -1), new Point(0, -1), new Point(1, -1),
		new Point(-1, 0), new Point(1, 0),
		new Point(-1, 1), new Point(0, 1), new Point(1, 1)
	};

	private List<Query> queries = new List<Query>();

	/// <summary>
	/// A null heuristic means Manhattan distance. The heuristic is multiplied by heuristicWeight.
	/// </summary>
	public Query AddQuery(Point start, Point end, object movementDesc, CheckTraversal checkTraversal,
	                      GetTraversalCost getTraversalCost, Heuristic heuristic, float heuristicWeight) {
		Query query = new Query();
		query.Start = start;
		query.End = end;
		query.MovementDesc = movementDesc;
		query.CheckTraversal = checkTraversal;
		query.GetTraversalCost = getTraversalCost;
		query.Heuristic = heuristic != null ? heuristic : Manhattan;
		query.HeuristicWeight = heuristicWeight;
		queries.Add(query);
		return query;
	}

	public void FreeQuery(Query query) {
		queries.Remove(query);
	}

	/// <summary>
	/// Returns true once the search has run to its end; query.IsSuccess() then tells whether a path
	/// was found, and query.Path holds the points between start and end.
	/// Each point is expanded once, so the search ends once every reachable point is closed.
	/// </summary>
	public bool RunAStar(Query query) {
		query.Path.Clear();
		query.Found = false;

		BinaryHeap<Node> open = new BinaryHeap<Node>();
		Dictionary<Point, float> bestCost = new Dictionary<Point, float>();
		HashSet<Point> closed = new HashSet<Point>();

		Node first = new Node();
		first.Position = query.Start;
		first.Estimate = Estimate(query, query.Start);
		open.Push(first);
		bestCost[query.Start] = 0f;

		while (open.Count > 0) {
			Node node = open.Pop();
			// A point can sit in the heap more than once; only its cheapest entry is expanded.
			if (closed.Contains(node.Position))
				continue;
			closed.Add(node.Position);

			if (node.Position == query.End) {
				for (Node n = node.Parent; n != null && n.Parent != null; n = n.Parent) {
					query.Path.Add(n.Position);
				}
				query.Path.Reverse();
				query.Found = true;
				return true;
			}

			foreach (Point offset in Neighbours) {
				Point next = node.Position + offset;
				if (closed.Contains(next))
					continue;
				if (!query.CheckTraversal(node.Position, next, query.MovementDesc))
					continue;
				float stepCost = query.GetTraversalCost(node.Position, next, query.MovementDesc);
				if (stepCost >= float.MaxValue)
					continue;

				float cost = node.Cost + stepCost;
				float known;
				if (bestCost.TryGetValue(next, out known) && known <= cost)
					continue;
				bestCost[next] = cost;

				Node child = new Node();
				child.Position = next;
				child.Cost = cost;
				child.Estimate = cost + Estimate(query, next);
				child.Parent = node;
				open.Push(child);
			}
		}

		return true;
	}

	private static float Estimate(Query query, Point from) {
		return query.Heuristic(from, query.End) * query.HeuristicWeight;
	}

	private static float Manhattan(Point from, Point to) {
		return System.Math.Abs(to.X - from.X) + System.Math.Abs(to.Y - from.Y);
	}
}
