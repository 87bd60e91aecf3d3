using UnityEngine;

/// <summary>
/// Values count up from Rock = 0 in declaration order, so reordering entries changes their integer
/// values.
/// </summary>
public enum CellType
{
	Rock,					// Solid rock no-go zone
	Room,					// A regular room
	Perimeter,				// The rock on the edge of the room
	EntranceMark,
	Door,					// A door slotted into a perimeter area (can be open or currently solid)
	Corridor,				// A corridor found through the maze
	Blocked,				// Blocked by a door, must be on border of Room
	Spawn
}
