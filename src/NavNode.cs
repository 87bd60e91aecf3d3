using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One walkable cell of the NavGraph; Neighbours are the nodes of the cells beside it.
/// </summary>
public class NavNode : MonoBehaviour
{
    public List<NavNode> Neighbours = new List<NavNode>();
}
