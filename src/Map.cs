using UnityEngine;
using System.Collections.Generic;

///describes the map layout
///Also includes functions to convert world to cell positions and back
///
/// Cell 0,0 is topleft corner. Map 0,0 is bottom left corner
public class Map
{
	public int Width;
	public int Height;
	public Cell[][] CellMap;
	public List<Room> Rooms;
	public List<PropMarker> PropPositions;
	public List<Point> DoorPositions;
	public List<Point> FogPositions;
	
	public Vector2 TileSize;
	
	public Point ExitPosition;

	/// <summary>
	/// The last Map constructed replaces any earlier one as the shared instance returned by Get.
	/// </summary>
	private static Map instance;

	public Map(int w, int h, Cell[][] cellMap, List<Room> rooms, List<PropMarker> propPositions, List<Point> doorPositions, List<Point> fogPositions)
	{
		Width = w;
		Height = h;
		CellMap = cellMap;
		Rooms = rooms;
		PropPositions = propPositions;
		DoorPositions = doorPositions;
		FogPositions = fogPositions;

		instance = this;
	}

	public static Map Get(){return instance;}
	///find cell in cellmap via a cell position
	/// Cell 0,0 is topleft corner. Map 0,0 is bottom left corner
	public Cell At(Point pos)
	{
		// Rows are indexed first: CellMap[y][x]. No bounds check is made.
		return CellMap[pos.Y][pos.X];
	}
	///find cell in cellmap via cell coordinates
	public Cell At(int x, int y)
	{
		return CellMap[y][x];
	}
	///find cell in cellmap via a worldposition
	/// Cell 0,0 is topleft corner. Map 0,0 is bottom left corner
	/// Currently processed by integer casting
	public Cell At(Vector3 vWPos)
	{
		Point cellPos = WorldToCell(vWPos);
		return CellMap[cellPos.Y][cellPos.X];
	}

	public Point WorldToCell(Vector3 vWorldPos)
	{
		// Cell y grows as world z falls, so world z is negative across the map. Casting to int
		// rounds toward zero. Example: tile 2, x 5.9 gives cell 2.
		return new Point((int)(vWorldPos.x / TileSize.x),(int)(-vWorldPos.z / TileSize.y));
	}

	public Vector3 CellToWorld(int x, int y)
	{
		// Returns the cell centre. Example: tile 2 by 2, cell (1,1) gives (3, 0, -3).
		return new Vector3(x * TileSize.x + TileSize.x / 2, 0, -y * TileSize.y - TileSize.y / 2);
	}

	public Vector3 CellToWorld(Point cellPos)
	{
		return CellToWorld(cellPos.X, cellPos.Y);
	}

	/// <summary>
	/// Checks the cell, then its 8 neighbours row by row, and returns the first one an enemy may
	/// enter; otherwise returns the input. Neighbours outside the map are skipped.
	/// </summary>
	public Point GetClosestWalkable(Point cellPos)
	{
		bool enemyThinksOccupied = IsBlockedToEnemy(At(cellPos));
		if (!enemyThinksOccupied)
			return cellPos;

		for (int offY = Mathf.Max(cellPos.Y - 1, 0); offY <= Mathf.Min(cellPos.Y + 1, Height - 1); ++offY)
		{
			for (int offX = Mathf.Max(cellPos.X - 1, 0); offX <= Mathf.Min(cellPos.X + 1, Width - 1); ++offX)
			{
				if (offX == cellPos.X && offY == cellPos.Y)
					continue;

				if (!IsBlockedToEnemy(At(offX, offY)))
				{
					return new Point(offX, offY);
				}
			}
		}

		//if nothing else, 
		return cellPos;
	}

	private bool IsBlockedToEnemy(Cell cell)
	{
		// Occupied room cells block enemies unless the cell holds a door.
		return !cell.CanWalk()
			|| (cell.Occupied && cell.Room != null && cell.Door == null && !cell.IsDoor);
	}

	//prints map to a texture for debugging purposes
	public void PrintToTexture(Texture2D texOut)
	{
		for (int corY=0 ; corY<Height ; ++corY)
		{			
			// Texture y grows upward and cell y downward, so rows are flipped.
			int ResultY = Height - 1 - corY; //flip it

			for (int corX=0 ; corX<Width ; ++corX)
			{
				CellType cellType = CellMap[corY][corX].Get();

				switch (cellType)
				{
				case CellType.Rock:
					texOut.SetPixel(corX, ResultY, Color.black);
					break;
				case CellType.Spawn:
					texOut.SetPixel(corX, ResultY, Color.white);
					break;
				case CellType.Blocked:
					texOut.SetPixel(corX, ResultY, Color.black);
					break;
				case CellType.Room:
					texOut.SetPixel(corX, ResultY, Color.white);
					break;
				case CellType.Corridor:
					texOut.SetPixel(corX, ResultY, Color.white);
					break;
				case CellType.Door:
					texOut.SetPixel(corX, ResultY, Color.white);
					break;
				case CellType.EntranceMark:
					texOut.SetPixel(corX, ResultY, Color.white);
					break;
				case CellType.Perimeter:
				                    texOut.SetPixel(corX, ResultY, Color.blue);
					break;
				// Red marks any type not listed.
				default:
					texOut.SetPixel(corX, ResultY, Color.red);
					break;
				}
			}
		}

		texOut.Apply();
	}
}
