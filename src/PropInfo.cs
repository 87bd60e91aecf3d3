using UnityEngine;

/// <summary>
/// Prop footprint in cells, overriding the size measured from bounds; a WallProp is only placed
/// next to a wall.
/// </summary>
public class PropInfo : MonoBehaviour
{
    public bool WallProp;
    public int SizeX = 1;
    public int SizeY = 1;
}
