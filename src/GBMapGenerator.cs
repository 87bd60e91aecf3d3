/*
 * Builds a dungeon map in stages that share the generator's fields. The grid starts as rock, a
 * weighted mask blocks regions, rooms are stamped from image-based templates, doors are joined by
 * A* tunnels, spawn and exit are chosen, and leftover marks are converted to room or rock. Links
 * between rooms are planned first and carved afterwards. Each link is either one cell wide or laid
 * on a half-resolution grid where each step covers a 2x2 block. Generate returns null instead of a
 * map when fewer than two wide corridors are carved or no spawn-to-exit path is long enough.
 * Templates come from the static table that ReloadRoomTemplates fills, so it must have run before
 * Generate.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public partial class GBGenerator: MapGenerator {

	/// <summary>
	/// Used only for the door and prop clutter rolls; the other random choices go through
	/// RandomExt, WeightedChoice or UnityEngine.Random.
	/// </summary>
	public System.Random Random;

	/// <summary>
	/// Indexed [row][column], that is CellMap[y][x], throughout.
	/// </summary>
	public Cell[][] CellMap;
	public List<Room> Rooms;
	public List<PropMarker> PropPositions;
	public List<Point> DoorPositions;
	public List<Point> FogPositions;

	public MapOptions Options;

	public GBGenerator() {
	}

	/// <summary>
	/// Each call rebuilds every field, so one generator can be reused. The stage order matters
	/// because each stage reads the cell types the previous one wrote.
	/// </summary>
	public override Map Generate(int w, int h, Texture2D texOut) {
		Random = new System.Random();

		Options = new MapOptions(w, h);

		CellMap = new Cell[Options.Height][];
		for(int i = 0; i < Options.Height; i++) {
			CellMap[i] = new Cell[Options.Width];
			for(int j = 0; j < Options.Width; j++) {
				CellMap[i][j] = new Cell(CellType.Rock);
			}
		}
		Rooms = new List<Room>();
		PropPositions = new List<PropMarker>();
		DoorPositions = new List<Point>();
		FogPositions = new List<Point>();

		ApplyMask();

		GenTemplatedRooms();

		int iNumDoubleCorridors;
		ConnectRooms(out iNumDoubleCorridors);

		Debug.Log("iNumDoubleCorridors = " + iNumDoubleCorridors);
		// Only links carved on the 2x2 grid are counted, so a map whose wide links all fell back
		// to single tunnels is rejected.
		if (iNumDoubleCorridors < 2) {
			return null;
		}

		// Find the spawn and exit points
		Point pSpawn, pExit;
		// Spawn and exit are chosen before CleanMapCells, so the path check sees corridor, door
		// and entrance-mark cells as they were carved.
		if (!SetSpawnAndExit(out pSpawn, out pExit)) {
			return null;
		}

		// Convert empty cells to rooms or rock
		CleanMapCells();

		// One candidate per room, taken after cleanup so the clear-neighbour test sees the final
		// cell types.
		List<Point> fogCandidates = new List<Point>();
		foreach(Room room in Rooms) {
			fogCandidates.Add(GetPointInRoom(room));
		}
		// Repeated entries weight the fog count: two appears in four of the ten entries, one in
		// three, and zero, three and four once each.
		int[] pickArray = {0, 1, 1, 1, 2, 2, 2, 2, 3, 4};
		int iNumFogs = RandomExt.Choice(pickArray);
		for(int i = 0; i < iNumFogs; i++) {
			if (fogCandidates.Count == 0)
				break;
			// Used candidates are removed, so no candidate is picked twice, and a map with fewer
			// rooms than the drawn count gets one fog per room.
			int r = UnityEngine.Random.Range(0, fogCandidates.Count);
			FogPositions.Add(fogCandidates[r]);
			fogCandidates.RemoveAt(r);
		}

		Map map = new Map(Options.Width, Options.Height, CellMap, Rooms, PropPositions, DoorPositions, FogPositions);
		map.ExitPosition = pExit;
		map.PrintToTexture(texOut);

		return map;
	}

	// Se aplica una disposición genérica para definir los límites de la mazmorra.
	// Se copia el contenido en el mapa en lugar del original.
	private void ApplyMask() {
		// Each entry pairs a set of rectangles, given as fractions of width and height, with its
		// selection weight.
		List<Pair<CMask,int>> possibleMasks = new List<Pair<CMask,int>>();

		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0, 0, 0, 0), 
			5));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.25f, 0.25f, 0.25f, 0.25f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0, 0, 0.3f, 0.3f).Push(0.7f, 0, 0.3f, 0.3f).Push(0, 0.7f, 0.30f, 0.3f).Push(0.7f, 0.7f, 0.3f, 0.3f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.375f, 0, 0.25f, 0.25f).Push(0.375f, 0.75f, 0.25f, 0.25f).Push(0f, 0.375f, 0.25f, 0.25f).Push(0.75f, 0.375f, 0.25f, 0.25f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0, 0.5f, 0.3f, 0.5f).Push(0.7f, 0.5f, 0.3f, 0.5f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0, 0, 0.3f, 0.5f).Push(0.7f, 0, 0.3f, 0.5f),
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.5f, 0, 0.5f, 0.3f).Push(0.5f, 0.7f, 0.5f, 0.3f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0, 0, 0.5f, 0.3f).Push(0, 0.7f, 0.5f, 0.3f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.3f, 0, 0.4f, 0.6f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.3f, 0.4f, 0.4f, 0.6f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0.4f, 0.3f, 0.6f, 0.4f), 
			1));
		possibleMasks.Add(new Pair<CMask,int>(
			new CMask(0f, 0.3f, 0.6f, 0.4f), 
			1));

		// One mask is picked by weight: the first, all zeros, blocks nothing and is five times as
		// likely as each of the others.
		CMask mask = possibleMasks.WeightedChoice();
		foreach(Vector4 rect in mask) {
			// Fractions become cells by truncation. On a 40-wide map, x 0.375 gives column 15 and
			// width 0.25 gives 10 cells.
			IntRect irect = new IntRect((int)(rect.x*Options.Width), (int)(rect.y*Options.Height), 
										(int)(rect.z*Options.Width), (int)(rect.w*Options.Height));
			SetBlocked(irect);
		}
	}

	/// <summary>
	/// Loops run from top to bottom and left to right, end excluded, and cells outside the map are
	/// skipped, so masks near the edge only block what lies inside. The result is always true.
	/// </summary>
	private bool SetBlocked(IntRect blockRect) {
		for(int i = blockRect.top; i < blockRect.bottom; i++) {
			for(int j = blockRect.left; j < blockRect.right; j++) {
				if (i >= 0 && i < Options.Height && j >= 0 && j < Options.Width) {
					CellMap[i][j].Set(CellType.Blocked);
				}
			}
		}
		return true;
	}

	private void GenTemplatedRooms() {
		// Sets the number of placement attempts to the map area over the largest room area, e.g.
		// 80x60 = 4800, divided by 100, gives 48 attempts.
		float fMapArea = Options.Width * Options.Height;
        float fRoomArea = Options.SparseRoomMax * Options.SparseRoomMax;
		float fMaxRooms = fMapArea / fRoomArea;

        int rooms = (int)fMaxRooms;
		for (int i = 0; i < rooms; i++) {
			// roomX and roomY are made odd and only narrow the range of start positions; the
			// placed room's real size comes from the template picked below.
			int roomX = RandomExt.RandInt(Options.SparseRoomMin / 2, Options.SparseRoomMax / 2);
			int roomY = RandomExt.RandInt(Options.SparseRoomMin / 2, Options.SparseRoomMax / 2);
			
			roomX = roomX * 2 + 1;
			roomY = roomY * 2 + 1;
			
			// Start positions are bumped to even so template doors land on the 2x2 grid used by
			// wide tunnels, e.g. 7 becomes 8. A bump past the limit is caught by the bounds check
			// in PlaceRoomTemplated.
			int posX = RandomExt.RandInt(1, Options.Width - 2 - roomX);
			int posY = RandomExt.RandInt(1, Options.Height - 2 - roomY);

			// Para evitar generar pasillos en zonas no alineadas con rejillas de tamaño 2
			if (posX % 2 == 1)
				posX++;
			if (posY % 2 == 1)
				posY++;

			// Up to ten tries at the same position, each with a randomly chosen template; if all
			// of them leave the map or overlap, this attempt adds no room.
			for (int t = 0; t < 10; t++) {
				Room room = GBRoomGenerators.PlaceRoomTemplated(this, new Point(posX, posY));
				if (room != null) {
					Rooms.Add(room);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Plans one link for each room after the first, always to a room already processed, so the
	/// planned links form a tree that reaches every room. Tunnels are carved only after all
	/// planning, in planning order, so later tunnels can follow earlier corridors because of their
	/// lower cost.
	/// </summary>
	private void ConnectRooms(out int iNumDoubleCorridors) {
		iNumDoubleCorridors = 0;
		List<Room> processedRooms = new List<Room>();
		List<Room> notProcessedRooms = new List<Room>();

		foreach(Room room in Rooms) {
			notProcessedRooms.Add(room);
		}

		// Each entry holds the two door positions and whether the link is wide.
		List<Tuple<Point,Point,bool>> tunnels = new List<Tuple<Point,Point,bool>>();
		while (notProcessedRooms.Count > 0) {
			Room room1 = RandomExt.Choice(notProcessedRooms);
			notProcessedRooms.Remove(room1);

			Room room2 = null;
			// The first room drawn has nothing to connect to, so it skips the loop and plans no
			// link.
			bool isValid = (processedRooms.Count == 0);
			int iRetries = 0;
			bool tryDoubleDoor;
			// The door for room1 is fixed; only the target room and its door are redrawn on
			// retries.
			Point doorPoint1 = GetDoorInRoom(room1, out tryDoubleDoor);
			while(!isValid) {
				iRetries++;
				room2 = RandomExt.Choice(processedRooms);
				Point doorPoint2 = doorPoint1;
				// A wide link needs a double door in the target room. After more than three
				// misses, tryDoubleDoor is cleared, the next pass takes the single-door branch and
				// sets isValid, so the loop always ends.
				if (tryDoubleDoor) {
					isValid = GetDoubleDoorInRoom(room2, out doorPoint2);
					if (!isValid && iRetries > 3) {
						// Si despues de varios reintentos no se genera un doble acceso, se genera una puerta simple
						tryDoubleDoor = false;
					}
				} else {
					bool isDouble;
					doorPoint2 = GetDoorInRoom(room2, out isDouble);
					isValid = true;
				}
				if (isValid) {
					if (tryDoubleDoor) {
						// Double doors must sit on even coordinates so that halving them below
						// maps exactly onto a 2x2 block.
						if (doorPoint1.X % 2 != 0 || doorPoint1.Y % 2 != 0 ||
						    doorPoint2.X % 2 != 0 || doorPoint2.Y % 2 != 0) {
							Debug.LogError("Doble Incorrecto!");
						}
					}
					tunnels.Add(new Tuple<Point,Point,bool>(doorPoint1, doorPoint2, tryDoubleDoor));
				}
			}

			processedRooms.Add(room1);
		}



		Pathfinder pathBuilder = new Pathfinder ();
		foreach (Tuple<Point, Point, bool> tunnel in tunnels) {
			Point doorPoint1 = tunnel.Item1;
			Point doorPoint2 = tunnel.Item2;
			
			if (tunnel.Item3 == false) {
				Tunnel(doorPoint1, doorPoint2);
			} else {
				// Wide tunnels search a grid at half resolution: door (10,6) becomes (5,3), and
				// that half-grid point covers cells x 10-11, y 6-7.
				doorPoint1.X = doorPoint1.X / 2;
				doorPoint1.Y = doorPoint1.Y / 2;
				doorPoint2.X = doorPoint2.X / 2;
				doorPoint2.Y = doorPoint2.Y / 2;
				Pathfinder.Query query = pathBuilder.AddQuery (doorPoint1, doorPoint2, null, 
			                                                   TunnelCheckTraversalDouble, 
			                                                   TunnelGetTraversalCostDouble,
			                                                   null, 0.5f);
				if (pathBuilder.RunAStar(query)) {
					// If the wide search runs but finds no path, a one-cell tunnel between the
					// original door positions is carved instead. If RunAStar itself returns false,
					// nothing is carved for this link.
					if (!query.IsSuccess ()) {
						pathBuilder.FreeQuery (query);
						doorPoint1 = tunnel.Item1;
						doorPoint2 = tunnel.Item2;
						Tunnel (doorPoint1, doorPoint2);
					} else {
						// The endpoints are appended so the door blocks are carved even if the
						// returned path leaves them out; visiting a cell twice is harmless.
						query.Path.Add (doorPoint1);
						query.Path.Add (doorPoint2);
						foreach (Point pos in query.Path) {
							// Within each block, entrance marks become doors, and any cell not
							// already corridor or door, room cells included, becomes corridor.
							for (int i = pos.Y*2; i <= pos.Y*2+1; i++) {
								for (int j = pos.X*2; j <= pos.X*2+1; j++) {
									if (CellMap [i] [j].Get () == CellType.EntranceMark) {
										CellMap [i] [j].Set (CellType.Door);
									} else if (CellMap [i] [j].Get () != CellType.Corridor && CellMap [i] [j].Get () != CellType.Door) {
										CellMap [i] [j].Set (CellType.Corridor);
									}
								}
							}
						}
						pathBuilder.FreeQuery (query);
						iNumDoubleCorridors++;
					}
				}
			}
		}
	}

    /// <summary>
    /// Carves a one-cell-wide, non-diagonal path with the same carving rules as wide tunnels; if no
    /// path is found the map is left unchanged.
    /// </summary>
    private void Tunnel(Point start, Point end) {
		Pathfinder pathBuilder = new Pathfinder ();
		Pathfinder.Query query = pathBuilder.AddQuery (start, end, null, TunnelCheckTraversal, TunnelGetTraversalCost, null, 0.5f);
		if (pathBuilder.RunAStar(query) && query.IsSuccess ()) {
			query.Path.Add (start);
			query.Path.Add (end);
			foreach (Point pos in query.Path) {
				if (CellMap[pos.Y][pos.X].Get () == CellType.EntranceMark) {
					CellMap[pos.Y][pos.X].Set (CellType.Door);
				} else if (CellMap[pos.Y][pos.X].Get () != CellType.Corridor && CellMap[pos.Y][pos.X].Get () != CellType.Door) {
					CellMap[pos.Y][pos.X].Set (CellType.Corridor);
				}
			}
			pathBuilder.FreeQuery (query);
		}
	}

	/// <summary>
	/// Draws one index over the single and double lists laid end to end: with 3 singles and 2
	/// doubles, index 4 gives DoubleDoors[1]. Template offsets become map positions by adding
	/// room.Start.
	/// </summary>
	private Point GetDoorInRoom(Room room, out bool isDouble) {
		List<Point> singleList = room.Template.Doors;
		List<Point> doubleList = room.Template.DoubleDoors;

		int selected = RandomExt.RandInt(0, singleList.Count + doubleList.Count - 1);
		if (selected < singleList.Count) {
			isDouble = false;
			return singleList[selected] + room.Start;
		}
		else {
			isDouble = true;
			selected -= singleList.Count;
			Debug.Log(room.Template.Name + ", " + singleList.Count + ", " + doubleList.Count);
			return doubleList[selected] + room.Start;
		}
	}

	/// <summary>
	/// Returns false, with a single door position, when the template has no double doors;
	/// ConnectRooms then retries with another room.
	/// </summary>
	private bool GetDoubleDoorInRoom(Room room, out Point doorPos) {
		List<Point> singleList = room.Template.Doors;
		List<Point> doubleList = room.Template.DoubleDoors;
		if (doubleList.Count == 0) {
			doorPos = RandomExt.Choice(singleList) + room.Start;
			return false;
		}

		doorPos = RandomExt.Choice(doubleList) + room.Start;
		return true;
	}

	/// <summary>
	/// Collects cells in the room rectangle, away from the map border, that are clear and have all
	/// four orthogonal neighbours clear, and returns one of them at random.
	/// </summary>
	private Point GetPointInRoom(Room room) {
		List<Point> validPositions = new List<Point>();
		for(int i = room.Start.Y; i < room.Start.Y + room.Size.Y; i++) {
			for(int j = room.Start.X; j < room.Start.X + room.Size.X; j++) {
				Point position = new Point(j, i);
				if (position.Y > 0 && position.Y < Options.Height - 1 && position.X > 0 && position.X < Options.Width - 1) {
					if (CellMap[position.Y][position.X].IsClear() &&
					    CellMap[position.Y-1][position.X].IsClear() && CellMap[position.Y+1][position.X].IsClear() &&
					    CellMap[position.Y][position.X-1].IsClear() && CellMap[position.Y][position.X+1].IsClear()) {
						validPositions.Add(position);
					}
				}
			}
		}

		if (validPositions.Count == 0)
			Debug.LogError("No hay posiciones validas en la habitacion");
		return RandomExt.Choice(validPositions);
	}

	/// <summary>
	/// Only the destination cell sets the cost. An existing corridor costs 0.3, room, entrance and
	/// door cells cost 0.5 and anything else costs 1.5, so tunnels prefer corridors and rooms to
	/// digging. Perimeter walls cost float.MaxValue.
	/// </summary>
	public float TunnelGetTraversalCost(Point from, Point end, object movementDesc) {
		if (from.X < 0 || from.X >= Options.Width || from.Y < 0 || from.Y >= Options.Height ||
		    end.X < 0 || end.X >= Options.Width || end.Y < 0 || end.Y >= Options.Height)
			return float.MaxValue;

		CellType mapPos = CellMap[end.Y][end.X].Get ();
		switch (mapPos) {
		case CellType.Perimeter:
			return float.MaxValue;
		case CellType.Room: case CellType.EntranceMark: case CellType.Door:
			return 0.5f;
		case CellType.Corridor: return 0.3f;
		default: return 1.5f;
		}
	}
	
	/// <summary>
	/// Keeps paths off the outermost ring of cells, requires a tunnelable destination and allows
	/// only horizontal or vertical steps.
	/// </summary>
	public bool TunnelCheckTraversal(Point from, Point end, object movementDesc) {
		if (from.X < 1 || from.X >= Options.Width - 1 || from.Y < 1 || from.Y >= Options.Height - 1 ||
		    end.X < 1 || end.X >= Options.Width - 1 || end.Y < 1 || end.Y >= Options.Height - 1)
			return false;
		
		if (!CellMap [end.Y] [end.X].CanTunnel ())
			return false;
		
		if (from.X != end.X && from.Y != end.Y) {
			// No genera pasillos en diagonal
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Averages the single-cell cost over the destination's 2x2 block: end (5,3) sums the costs of
	/// cells x 10-11, y 6-7 and divides by four.
	/// </summary>
	public float TunnelGetTraversalCostDouble(Point from, Point end, object movementDesc) {
		float fCost = 0f;
		for (int i = end.Y*2; i <= end.Y*2+1; i++) {
			for (int j = end.X*2; j <= end.X*2+1; j++) {
				fCost += TunnelGetTraversalCost(new Point(from.X*2, from.Y*2), new Point(j, i), movementDesc);
			}
		}

		return fCost / 4;
	}
	
	public bool TunnelCheckTraversalDouble(Point from, Point end, object movementDesc) {
		Point origin = new Point(from.X*2, from.Y*2);
		Point target = new Point(end.X*2, end.Y*2);
		
		// Both 2x2 blocks must stay off the outermost ring, so a block's far column is at most
		// Width-2 and its far row at most Height-2. All four target cells must also be tunnelable.
		if (origin.X < 1 || origin.X + 1 >= Options.Width - 1 || origin.Y < 1 || origin.Y + 1 >= Options.Height - 1 ||
			target.X < 1 || target.X + 1 >= Options.Width - 1 || target.Y < 1 || target.Y + 1 >= Options.Height - 1)
			return false;
		
		if (!CellMap [target.Y] [target.X].CanTunnel () || !CellMap [target.Y] [target.X+1].CanTunnel() ||
		    !CellMap [target.Y+1] [target.X].CanTunnel () || !CellMap [target.Y+1] [target.X + 1].CanTunnel())
			return false;
		
		if (from.X != end.X && from.Y != end.Y) {
			// No genera pasillos en diagonal
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Draws six spawn and exit pairs and keeps the one with the longest walkable path. The attempt
	/// fails on any unreachable pair, on fewer than two safe-capable rooms or on a best path under
	/// 60. The winning cell becomes Spawn, its room Safe and its prop marker the Exit.
	/// </summary>
	private bool SetSpawnAndExit(out Point spawnPoint, out Point exitPoint) {
		spawnPoint = new Point();
		exitPoint = new Point();

		List<Tuple<Room,Point,PropMarker>> startCandidates = new List<Tuple<Room,Point,PropMarker>>();
		// The exit needs a 1x1 prop marker; without one the attempt fails.
		if (!PropPositions.Exists(p => p.Width == 1 && p.Height == 1))
			return false;

		for(int k = 0; k < 6; k++) {
			List<Room> candRooms = new List<Room>();
			foreach(Room room in Rooms) {
				if (room.Template.CanBeSafe)
					candRooms.Add(room);
			}
			// The spawn needs a room whose template allows safe zones, and at least two such rooms
			// are required even though each pair uses one.
			if (candRooms.Count < 2)
				return false;

			Room spawnRoom = RandomExt.Choice(candRooms);
			Point posSpawn = GetPointInRoom(spawnRoom);

			PropMarker pm;
			// Retries until it finds a 1x1 prop for the exit.
			do {
				// This loop ends only because the earlier Exists check proved that a 1x1 marker
				// exists; the same marker may be drawn for several pairs.
				pm = RandomExt.Choice(PropPositions);
			} while(pm.Width != 1 || pm.Height != 1);

			startCandidates.Add(new Tuple<Room,Point,PropMarker>(spawnRoom, posSpawn, pm));
		}

		int maxLength = 0;
		Tuple<Room,Point,PropMarker> candTuple = startCandidates[0];
		foreach(Tuple<Room,Point,PropMarker> tuple in startCandidates) {
			int length;
			if (!CheckSolutionPath(tuple.Item2, tuple.Item3.Position, out length)) {
				return false;
			}
			if (length > maxLength) {
				maxLength = length;
				candTuple = tuple;
			}
		}

		// Length counts the two appended endpoints, so a path of 58 returned points scores 60 and
		// is accepted.
		if (maxLength < 60)
			return false;

		Debug.Log("Solution path: " + maxLength);
		CellMap[candTuple.Item2.Y][candTuple.Item2.X].Set(CellType.Spawn);
		candTuple.Item1.Safe = true;
		candTuple.Item3.Type = PropMarker.PropType.Exit;

		spawnPoint = candTuple.Item2;
		exitPoint = candTuple.Item3.Position;

		return true;
	}

	/// <summary>
	/// With a uniform step cost and no diagonals, the path length is the walking distance in cells
	/// plus the two appended endpoints.
	/// </summary>
	private bool CheckSolutionPath(Point start, Point end, out int iLength) {
		iLength = 0;
		Pathfinder pathBuilder = new Pathfinder ();
		Pathfinder.Query query = pathBuilder.AddQuery (start, end, null, 
		                                               SolutionCheckTraversal, 
		                                               SolutionGetTraversalCost,
		                                               null, 0.5f);
		if (pathBuilder.RunAStar(query) && query.IsSuccess ()) {
			query.Path.Add (start);
			query.Path.Add (end);
			iLength = query.Path.Count;
			pathBuilder.FreeQuery (query);
			return true;
		}
		return false;
	}

	private float SolutionGetTraversalCost(Point from, Point end, object movementDesc) {
		if (from.X < 0 || from.X >= Options.Width || from.Y < 0 || from.Y >= Options.Height ||
		    end.X < 0 || end.X >= Options.Width || end.Y < 0 || end.Y >= Options.Height)
			return float.MaxValue;
		
		return 1.0f;
	}

	/// <summary>
	/// Walkability is judged by CanWalk on the cells as carved, before CleanMapCells changes them.
	/// </summary>
	private bool SolutionCheckTraversal(Point from, Point end, object movementDesc) {
		if (from.X <= 0 || from.X >= Options.Width - 1 || from.Y <= 0 || from.Y >= Options.Height - 1 ||
		    end.X <= 0 || end.X >= Options.Width - 1 || end.Y <= 0 || end.Y >= Options.Height - 1)
			return false;
		
		if (!CellMap [end.Y] [end.X].CanWalk ())
			return false;
		
		if (from.X != end.X && from.Y != end.Y) {
			// No genera pasillos en diagonal
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Cambia las posiciones no ocupadas del mapa a habitación o roca.
	/// Marca las posiciones que intervienen en props como ocupadas.
	/// </summary>
	private void CleanMapCells() {
		// A single row-major pass. When a door is tested, its upper and left neighbours have
		// already been converted, while its lower and right ones have not.
		for(int i = 0; i < Options.Height; i++) {
			for(int j = 0; j < Options.Width; j++) {
				CellType cell = CellMap[i][j].Get ();
				switch(cell) {
				// Leftover walls and unused entrance marks become rock.
				case CellType.Perimeter:
				case CellType.EntranceMark:
					CellMap[i][j].Set(CellType.Rock);
					break;
				case CellType.Door:
					// A door stays open only in a straight passage. That means clear above and
					// below with neither side clear, or clear left and right with neither above
					// nor below clear. Any other pattern, or a cell on the map edge, turns it to
					// rock.
					bool clearDoor = true;
					if (i <= 0 || i >= Options.Height - 1 || j <= 0 || j >= Options.Width - 1) {
						clearDoor = false;
					}
					else if (!CellMap[i-1][j].IsClear() || !CellMap[i+1][j].IsClear() || CellMap[i][j-1].IsClear() || CellMap[i][j+1].IsClear()) {
						if (CellMap[i-1][j].IsClear() || CellMap[i+1][j].IsClear() || !CellMap[i][j-1].IsClear() || !CellMap[i][j+1].IsClear())
							clearDoor = false;
					}
					if (clearDoor) {
						CellMap[i][j].Set(CellType.Room);
						// With DoorClutter at 0.6, about six in ten open doors are recorded in
						// DoorPositions.
						if (Random.NextDouble() < Options.DoorClutter) {
							DoorPositions.Add(new Point(j, i));
						}
					}
					else {
						CellMap[i][j].Set(CellType.Rock);
					}
					// Door cells are marked occupied and flagged as doors whether they stay open
					// or become rock.
					CellMap[i][j].Occupied = true;
					CellMap[i][j].IsDoor = true;
					break;
				case CellType.Corridor:
					//Se convierten el pasillo en parte de la habitacion
					CellMap[i][j].Set(CellType.Room);
					// Corridor cells inside a room keep their room link and stay free; corridor
					// cells outside any room are marked occupied.
					CellMap[i][j].Occupied = (CellMap[i][j].Room == null);
					break;
				}
			}
		}
		//Para que el prop pueda crear los obstáculos y no generar otros props por encima y evitar camuflarse:
		foreach(PropMarker prop in PropPositions) {
			// Marker rectangles are in map coordinates, covering Width by Height cells from
			// Position, and the exit marker is included.
			for(int i = 0; i < prop.Height; i++) {
				for(int j = 0; j < prop.Width; j++) {
					CellMap[prop.Position.Y+i][prop.Position.X +j].Occupied = true;
				}
			}
		}
	}

	public class MapOptions {
		public int Width;
		public int Height;
		public int PackedRoomMin;
		public int PackedRoomMax;
		public int SparseRoomMin;
		public int SparseRoomMax;
		public float RoomHugeArea;
		public float RoomMedArea;
		public float PropClutter;
		public float DoorClutter;
		public int EdgeConnectivity;

		public MapOptions(int width, int height) {
			Width = width;
			Height = height;
			PackedRoomMin = 3;
			PackedRoomMax = 8;
			SparseRoomMin = 3;
			SparseRoomMax = 10;
			RoomHugeArea = SparseRoomMin * SparseRoomMin;
			// Integer division: (8*7 + 3*3) / 10 = 65 / 10 = 6, squared to 36. RoomHugeArea is 3*3
			// = 9.
			RoomMedArea = (PackedRoomMax * 7 + PackedRoomMin * 3) / 10;
			RoomMedArea *= RoomMedArea;
			PropClutter = 0.8f;
			DoorClutter = 0.6f;
			EdgeConnectivity = 3;
		}
	}
}


// Plantilla que define la disposición de las celdas de una habitación
public class RoomTemplate {

	// Primer indice por altura, segundo por anchura. Invertido eje Y
	public CellType[][] Layout;
	/// <summary>
	/// Door points are relative to the template. DoubleDoors holds each double door's corner
	/// snapped down to even coordinates.
	/// </summary>
	public List<Point> Doors;
	public List<Point> DoubleDoors;
	// Localización de los props de la habitación en coordenadas relativas
	public List<IntRect> Props;
	// Indica si la habitación puede ser zona segura
	public bool CanBeSafe;
	public string Name;

	public RoomTemplate() {
		Doors = new List<Point>();
		DoubleDoors = new List<Point>();
		Props = new List<IntRect>();
		CanBeSafe = false;
		Name = string.Empty;
	}
}

public class GBRoomGenerators {
	// Almacena las plantillas de habitaciones
	public static RoomTemplate[] roomTemplates;
	
	/// <summary>
	/// Rebuilds the static template table from every Texture2D under Resources/RoomTemplates,
	/// mapping pixel colours to cell types. Any odd-sized texture stops the load with false.
	/// </summary>
	public static bool ReloadRoomTemplates() {
		UnityEngine.Object[] templateObjects = Resources.LoadAll("RoomTemplates", typeof(Texture2D));
		Texture2D[] templates = new Texture2D[templateObjects.Length];
		for(int i = 0; i < templates.Length; i++) {
			templates[i] = templateObjects[i] as Texture2D;
		}

		Debug.Log ("Procesando plantillas");

		// Procesar templates

		Color colorPerimeter = Color.black;
		Color colorRock = Color.gray;
		Color colorRoom = Color.white;
		Color colorDoor = Color.green;
		Color colorEntrance = Color.red;
		roomTemplates = new RoomTemplate[templates.Length];
		for(int t = 0; t < templates.Length; t++) {
			Texture2D texTemp = templates[t];
			if (texTemp.width % 2 != 0 || texTemp.height % 2 != 0) {
				Debug.LogError("Plantilla " + texTemp.name + " tiene un tamaño impar");
				return false;
			}
			
			roomTemplates[t] = new RoomTemplate();
			roomTemplates[t].Name = texTemp.name;
			// A name starting with 's' marks the template as allowed to hold a safe zone.
			if (texTemp.name[0] == 's')
				roomTemplates[t].CanBeSafe = true;
			roomTemplates[t].Layout = new CellType[texTemp.height][];
			for(int i = 0; i < texTemp.height; i++) {
				// Texture rows count from the bottom, so row i reads texture row height-1-i and
				// Layout[0] is the top of the image.
				int texY = texTemp.height - 1 - i;
				roomTemplates[t].Layout[i] = new CellType[texTemp.width];
				for(int j = 0; j < texTemp.width; j++) {
					Color color = texTemp.GetPixel(j, texY);
					if (IsColor(color, colorPerimeter)) {
						roomTemplates[t].Layout[i][j] = CellType.Perimeter;
					}
					else if (IsColor(color, colorRock)) {
						roomTemplates[t].Layout[i][j] = CellType.Rock;
					}
					else if (IsColor(color, colorRoom)) {
						roomTemplates[t].Layout[i][j] = CellType.Room;
					}
					else if (IsColor(color, colorDoor)) {
						// Green pixels are door marks. A pixel just right of or below a recorded
						// double door is its second half and adds nothing. Otherwise the pixel is
						// listed as a single door, and if its right or lower neighbour is also
						// green, a double door is recorded at the even-aligned corner. For
						// example, pixel (4,6) with green (5,6) stores (4,6), and (5,6) is then
						// skipped.
						roomTemplates[t].Layout[i][j] = CellType.EntranceMark;
						Point singlePosR = new Point(j - 1, i);
						Point singlePosU = new Point(j, i - 1);
						//Añadimos únicamente puerta, si no es la parte de abajo/derecha de una doble puerta
						if (!roomTemplates[t].DoubleDoors.Contains(singlePosR) &&
						    !roomTemplates[t].DoubleDoors.Contains(singlePosU)) {
							roomTemplates[t].Doors.Add(new Point(j, i));
							// Por adelantado miramos si existe puerta doble
							if ((j + 1 < texTemp.width && texTemp.GetPixel(j + 1, texY) == colorDoor) ||
							    (i + 1 < texTemp.height && texTemp.GetPixel(j, texY - 1) == colorDoor)) {
								if (j % 2 != 0 && i % 2 != 0) {
									Debug.LogError ("Posicion de puerta doble incorrecta en " + texTemp.name + "(" + j + ", " + i + ")");
								}
								else {
									roomTemplates[t].DoubleDoors.Add(new Point(j - j % 2, i - i % 2));
								}
							}
						}
						
					}
					else {
						// Any other colour is floor carrying a prop mark. A prop is recorded only
						// at a mark's top-left pixel, where the pixels to the left and above
						// differ. Its size is measured by counting matching pixels to the right
						// and then downwards.
						roomTemplates[t].Layout[i][j] = CellType.Room;
						//Mira si la posición de arriba(señal de comienzo de prop) ya se ha contemplado o si esta es la esquina superior derecha de la marca del prop
						Color colorUp = texTemp.GetPixel(j, texTemp.height - 1 - (i - 1));
						//Y mira si la posición de la izquierda(eje del prop) es la misma que esta (Cualquier otra posición sería parte de la misma marca pasando por alto el borde superior derecho que estamos evitando)
						Color colorLeft = texTemp.GetPixel(j - 1, texY);
						if (colorLeft != color && colorUp != color) {
							//Calculamos para el algoritmo offset la anchura y la altura de la marca .
							int width = 0, height = 0;
							Color next;
							do {
								width++;
								next = texTemp.GetPixel(j + width, texY);
							} while (next == color);
							
							do {
								height++;
								next = texTemp.GetPixel(j, texTemp.height - 1 - (i + height));
							} while (next == color);
							
							roomTemplates[t].Props.Add(new IntRect(j, i, width, height));
						}
					}
				}
			}
		}

		return true;
	}

	
	/// <summary>
	/// Picks a random template and stamps it at roomPos. It returns null without touching the map
	/// when the room would leave the map or overlap room, perimeter or blocked cells; rock,
	/// corridor and entrance-mark cells may be overwritten.
	/// </summary>
	public static Room PlaceRoomTemplated(GBGenerator gen, Point roomPos) {
		RoomTemplate template = RandomExt.Choice(roomTemplates);
		
		int roomWidth = template.Layout[0].Length;
		int roomHeight = template.Layout.Length;
		Room newRoom = new Room(roomPos.X, roomPos.Y, roomWidth, roomHeight, template);
		
		IntRect roomRect = new IntRect(roomPos.X, roomPos.Y, roomWidth, roomHeight);
		
		//Check all bounds
		if(roomRect.left < 0 || roomRect.right >= gen.Options.Width || roomRect.top < 0 || roomRect.bottom >= gen.Options.Height) {
			// right and bottom are exclusive ends and must stay below the map size, so a room
			// never covers the last column or row.
			return null;
		}
		
		//Check collisions in all room
		for(int i = roomRect.top; i < roomRect.bottom; i++) {
			for(int j = roomRect.left; j < roomRect.right; j++) {
				CellType coliCell = gen.CellMap[i][j].Get();
				if (coliCell == CellType.Room || coliCell == CellType.Perimeter || coliCell == CellType.Blocked) {
					return null;
				}
			}
		}
		
		for(int i = 0; i < roomHeight; i++) {
			for(int j = 0; j < roomWidth; j++) {
				gen.CellMap[i+roomPos.Y][j+roomPos.X].Set(template.Layout[i][j]);
				// Perimeter cells get no room link, so walls do not belong to the room.
				if (template.Layout[i][j] != CellType.Perimeter) {
					//És parte de este cuarto
					gen.CellMap[i+roomPos.Y][j+roomPos.X].Room = newRoom;
				}
			}
		}
		
		//Gestion de apariciones de props
		foreach(IntRect prop in template.Props) {
			// Each template prop is kept with probability PropClutter, 0.8 by default, and placed
			// at its template offset plus roomPos.
			if (gen.Random.NextDouble() > gen.Options.PropClutter) {
				continue;
			}
			else {
				gen.PropPositions.Add(new PropMarker(new Point(prop.x + roomPos.X, prop.y + roomPos.Y), prop.width, prop.height, PropMarker.PropType.Generic));
			}
		}
		
		return newRoom;
	}

	/// <summary>
	/// Colours match when every channel, alpha included, differs by at most 0.01.
	/// </summary>
	private static bool IsColor(Color color1, Color color2) {
		if (Mathf.Abs(color1.r-color2.r) <= 0.01 &&
		    Mathf.Abs(color1.g-color2.g) <= 0.01 &&  
		    Mathf.Abs(color1.b-color2.b) <= 0.01 &&  
		    Mathf.Abs(color1.a-color2.a) <= 0.01  )
			return true;
		return false;
	}
}
