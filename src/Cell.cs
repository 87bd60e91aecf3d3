/*
 * Holds one map cell's type and flags, and keeps Occupied equal to the inverse of IsClear whenever
 * the type is set through the constructor or Set.
 */
using UnityEngine;


///
/// The cell structure of the map. Each entry in the CellMap is a Cell
/// 
public class Cell
{ 
	public CellType Type;
    public Room Room;
    public Door Door;
    public bool Occupied;
    public bool IsDoor;
	public VisibilityProbe Probe;
	public VisibilityProbe Spawn;

	public Cell(CellType type) 
	{
		Type = type;
		this.Room = null;
        this.Door = null;
		Probe = null;
		Spawn = null;

        Occupied = true;
	    Occupied = !IsClear();
        IsDoor = false;
	}


	public void Set(CellType type)
	{
		Type = type;
	    Occupied = !IsClear();
	}


	public CellType Get()
	{
		return Type;
	}


	public bool IsClear()
	{
		return Type == CellType.Room || Type == CellType.Corridor || Type == CellType.Spawn;
	}

	/// <summary>
	/// Doors are walkable but not clear, so a door cell still counts as occupied.
	/// </summary>
	public bool CanWalk()
	{
	    return IsClear() || Type == CellType.Door;
	}

    public bool CanTunnel()
    {
        return Type != CellType.Blocked && Type != CellType.Perimeter; 
    }

    public bool IsCorridor()
    {
        // A corridor is any clear cell that has no room assigned.
        return IsClear() && Room == null; 
    }

}
