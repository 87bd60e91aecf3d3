using UnityEngine;

///
/// Describes a Room or corridor. Corridors are defined as cells with no
/// Room associated to them AND clear (floor type)
/// 
public class Room 
{
	public Point Start;
	public Point Size;
	public RoomTemplate Template;
	/// <summary>
	/// Starts false; nothing in this class sets it otherwise.
	/// </summary>
	public bool Safe;
	
	public Room(int StartX, int StartY, int SizeX, int SizeY, RoomTemplate template)
	{
		Start = new Point(StartX, StartY);
		Size = new Point (SizeX, SizeY);
		Template = template;

		Safe = false;
	}
}

public class PropMarker
{
	/// <summary>
	/// Cell position; Width and Height give the footprint in cells.
	/// </summary>
	public Point Position;
	public int Width;
	public int Height;

	public enum PropType {Generic, Light, Horror, Exit};

	public PropType Type;

	public PropMarker(Point position, int width, int height, PropType type)
	{
		Position = position;
		Width = width;
		Height = height;
		Type = type;
	}
}
