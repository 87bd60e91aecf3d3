using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Navigation graph for the monsters: one NavNode per map cell that an enemy may enter, linked to
/// the nodes of the four cells beside it. Start runs after MapBuilder.Awake has built the map.
/// </summary>
public class NavGraph : MonoBehaviour
{
    public List<Transform> SpawnPositions;

    void Start()
    {
        Map map = Map.Get();
        NavNode[,] nodes = new NavNode[map.Width, map.Height];

        for (int x = 0; x < map.Width; x++)
        {
            for (int y = 0; y < map.Height; y++)
            {
                // Map.IsBlockedToEnemy's rule (private there). GetClosestWalkable can't tell it
                // apart: it also returns a blocked cell whose eight neighbours are all blocked.
                Cell cell = map.At(x, y);
                if (!cell.CanWalk() || (cell.Occupied && cell.Room != null && cell.Door == null && !cell.IsDoor))
                    continue;

                // Layer 2 (Ignore Raycast) lets rays pass through; OverlapSphere still finds it.
                GameObject nodeGO = new GameObject("NavNode_" + x + "_" + y);
                nodeGO.tag = Tags.NavNode;
                nodeGO.layer = 2;
                nodeGO.AddComponent<SphereCollider>().radius = 0.1f;
                nodeGO.transform.parent = transform;
                nodeGO.transform.position = map.CellToWorld(x, y);
                nodes[x, y] = nodeGO.AddComponent<NavNode>();
            }
        }

        int[] offX = { -1, 1, 0, 0 };
        int[] offY = { 0, 0, -1, 1 };
        for (int x = 0; x < map.Width; x++)
        {
            for (int y = 0; y < map.Height; y++)
            {
                if (nodes[x, y] == null)
                    continue;

                for (int k = 0; k < 4; k++)
                {
                    int nx = x + offX[k];
                    int ny = y + offY[k];
                    if (nx >= 0 && nx < map.Width && ny >= 0 && ny < map.Height && nodes[nx, ny] != null)
                        nodes[x, y].Neighbours.Add(nodes[nx, ny]);
                }
            }
        }

        SpawnPositions = new List<Transform>();
        foreach (Transform spawn in GameObject.Find("GhostSpawns").transform)
        {
            SpawnPositions.Add(spawn);
        }
    }

    /// <summary>
    /// Breadth-first search over Neighbours. Returns the nodes from 'from' up to 'to', without
    /// 'to' (empty when from is to), or null when 'to' can't be reached.
    /// </summary>
    public Queue<NavNode> SearchPath(NavNode from, NavNode to)
    {
        Dictionary<NavNode, NavNode> cameFrom = new Dictionary<NavNode, NavNode>();
        Queue<NavNode> open = new Queue<NavNode>();
        cameFrom[from] = null;
        open.Enqueue(from);

        while (open.Count > 0)
        {
            NavNode node = open.Dequeue();
            if (node == to)
            {
                List<NavNode> path = new List<NavNode>();
                for (NavNode step = cameFrom[to]; step != null; step = cameFrom[step])
                    path.Insert(0, step);
                return new Queue<NavNode>(path);
            }

            foreach (NavNode next in node.Neighbours)
            {
                if (!cameFrom.ContainsKey(next))
                {
                    cameFrom[next] = node;
                    open.Enqueue(next);
                }
            }
        }

        return null;
    }
}
