/*
 * Turns a generated grid map into scene objects, then places the player and the prowlers. Awake
 * first builds a 64×64 map with GenerateGB, which also sets levelMap and the minimap texture, and
 * then passes that map to Generate. Generate reads levelMap's size, so GenerateGB must run first.
 * Generate takes one cell size from the floor prefab and walks the grid to lay probes, ghost
 * spawns and walls. It then adds the ceiling, doors, props, fog, a second spawn pass and the
 * player's pose, all under one root. Start later spawns prowlers at the nav graph's spawn
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The MapBuilder is the primary class that turns the abstract data into actual Unity objects
/// It uses the MapGenerator, along with some properties that map to prefabs to generate the unity
/// objects.
/// </summary>
public class MapBuilder : MonoBehaviour
{
    // Always pass around reference to map for the generation process
    public Texture2D levelMap;

    /// <summary>
    /// Wall, floor and ceiling prefabs are read through their ProceduralCube component. The floor's
    /// unscaled X and Z sizes set the cell size that every other placement uses.
    /// </summary>
    public GameObject wallPrefab;
    public GameObject floorPrefab;
    public GameObject ceilingPrefab;
    /// <summary>
    /// Both the probe prefab and the spawn prefab are read back through a VisibilityProbe component
    /// on the instance.
    /// </summary>
    public GameObject visibilityProbePrefab;
    public GameObject ghostSpawnPrefab;

	/// <summary>
	/// These prop pools are indexed by footprint in cells each time Generate runs. The size comes
	/// from PropInfo where a prefab has one, otherwise from its renderer or collider bounds.
	/// </summary>
	public GameObject [] genericProps;
    public GameObject [] lightProps;   // Table lamp, there are different sizes
    public GameObject [] horrorProps;
    /// <summary>
    /// One door prefab is drawn at random for each door. Generate reads its Door component and
    /// configures an Unlockable found in its children.
    /// </summary>
    public GameObject [] doorPrefabs;
    /// <summary>
    /// Used for every Exit-type prop marker, whatever the marker's size.
    /// </summary>
    public GameObject exitPrefab;

    public GameObject fogPrefab;

    /// <summary>
    /// Keyed by (longer side, shorter side) in cells, so a 1×3 prefab and a 3×1 prefab share key
    /// (3,1). Rebuilt on every Generate call.
    /// </summary>
    private Dictionary<Point, List<GameObject>> indexGenericProps;
    private Dictionary<Point, List<GameObject>> indexLightProps;
    private Dictionary<Point, List<GameObject>> indexHorrorProps;
    public GameObject prowlerPrefab;

    // The aggregation point for the map
    private GameObject mapGeometry = null;
    /// <summary>
    /// These roots are created fresh on each Generate call.
    /// </summary>
    private GameObject visibilityProbes = null;
    private GameObject ghostSpawns = null;

    /// <summary>
    /// Becomes true once a safe-room prop draw finds a light prefab in the current Generate call.
    /// While it is false, every safe-room draw uses only light props. The flag is shared by all
    /// rooms, so only that first success is forced.
    /// </summary>
    private bool PlacedLightSafe = false;

    private void Awake()
    {
        GBRoomGenerators.ReloadRoomTemplates();

        // GenerateGB sets levelMap, whose width and height Generate loops over, so this order is
        // required.
        Map map = GenerateGB();
        Generate(map, true);
    }


    // Use this for initialization
    public GameObject Generate(Map map, bool positionPlayer = true)
    {
        // Three new roots are made per call: geometry (also the return value), visibility probes
        // and ghost spawns.
        mapGeometry = new GameObject("MapGeometry");
        visibilityProbes = new GameObject("VisibilityProbes");
        ghostSpawns = new GameObject("GhostSpawns");

        // Build Geometry
        Vector3 vCenterPos = Vector3.zero;
        // The grid size comes from the level texture, so map.CellMap must hold at least height
        // rows of width cells each. CellMap is indexed [row j][column i].
        int width = levelMap.width;
        int height = levelMap.height;

        Vector2 vCellSize;

        // Temporal floor and ceiling until they're generated (just to know the cell size)
        GameObject floorInstance = (GameObject)Instantiate(floorPrefab, Vector3.zero, Quaternion.identity);
        floorInstance.name = "Floor";
        floorInstance.transform.parent = mapGeometry.transform;
        ProceduralCube floorCube = floorInstance.GetComponent<ProceduralCube>();
        // The cell size must be read before the floor is stretched below. For example, a 2×2 floor
        // cube on a 64×64 map becomes 128×128 with its texture tiled 64 times per axis, one tile
        // per cell.
        vCellSize = new Vector2(floorCube.fSizeX, floorCube.fSizeZ);
        floorCube.fSizeX *= width;
        floorCube.fSizeZ *= height;
        floorCube.fTileU *= width;
        floorCube.fTileV *= height;
        floorCube.Rebuild();
        // The floor is lowered by its own thickness and shifted by its full Z length. This is the
        // same −Z offset the walls use, because rows run toward negative Z.
        floorInstance.transform.localPosition = new Vector3(0, -floorCube.fSizeY, -floorCube.fSizeZ);
        map.TileSize = vCellSize;

        // Generate Walls (also, generate Visibility Probes, ghost spawn points and doors
        float wallHeight = 0.0f;
        // One pass over every cell. Clear cells get a probe and possibly a ghost spawn, then skip
        // ahead. Blocked cells become walls only when they border a clear cell.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                Cell cell = map.CellMap[j][i];

                // Generate Visibility Probe
                if (cell.IsClear())
                {
                    // The player start is the spawn cell's corner at height 1.05, not its centre.
                    // With several spawn cells the last one in column-major order wins, and with
                    // none the start stays at the origin.
                    if (cell.Type == CellType.Spawn)
                        vCenterPos = new Vector3(i * vCellSize.x, 1.05f, -j * vCellSize.y);

                    if (!cell.Occupied || cell.IsClear())
                    {
                        GameObject probeGO = (GameObject)Instantiate(visibilityProbePrefab);
                        probeGO.name = "Probe_" + i + "_" + j;
                        probeGO.transform.parent = visibilityProbes.transform;

                        // The cell corner (i·x, 0, −j·y) plus half a cell gives the centre. With
                        // 2×2 cells, cell i=3, j=1 lands at (7, 0, −3).
                        Vector3 vPos = new Vector3(i * vCellSize.x, 0.0f, -j * vCellSize.y);
                        vPos += new Vector3(vCellSize.x / 2.0f, 0.0f, -vCellSize.y / 2.0f);
                        probeGO.transform.localPosition = vPos;

                        // Minimap reads cell.Probe.Discovered through this reference to brighten
                        // discovered areas.
                        cell.Probe = probeGO.GetComponent<VisibilityProbe>();
                    }

                    // Generate ghost spawn points
                    if ((!cell.Occupied && cell.IsClear()) || cell.IsCorridor())
                    {
                        // Cells in a room marked Safe never get spawns, while cells outside any
                        // room (Room null) can.
                        if (cell.Room == null || !cell.Room.Safe)
                        {
                            // About one eligible cell in five gets a spawn in this pass.
                            if (Random.value < 0.2f)
                            {
                                GameObject spawnGO = (GameObject)Instantiate(ghostSpawnPrefab);
                                spawnGO.name = "spawn_" + i + "_" + j;
                                spawnGO.transform.parent = ghostSpawns.transform;

                                Vector3 vPos = new Vector3(i * vCellSize.x, 0.0f, -j * vCellSize.y);
                                vPos += new Vector3(vCellSize.x / 2.0f, 0.0f, -vCellSize.y / 2.0f);
                                spawnGO.transform.localPosition = vPos;

                                cell.Spawn = spawnGO.GetComponent<VisibilityProbe>();
                            }
                        }
                    }


                    continue;
                }

                // If any of the adjacent map cells are clear, place a wall
                bool bNoClearNeighbour = true;

                if (i > 0 && map.CellMap[j][i - 1].IsClear())
                    bNoClearNeighbour = false;

                if (j > 0 && map.CellMap[j - 1][i].IsClear())
                    bNoClearNeighbour = false;

                if (i < width - 1 && map.CellMap[j][i + 1].IsClear())
                    bNoClearNeighbour = false;

                if (j < height - 1 && map.CellMap[j + 1][i].IsClear())
                    bNoClearNeighbour = false;

                if (bNoClearNeighbour)
                    continue;

                GameObject wallInstance = (GameObject)Instantiate(wallPrefab, Vector3.zero, Quaternion.identity);
                wallInstance.name = "WallSection_" + i + "_" + j;
                wallInstance.transform.parent = mapGeometry.transform;
                ProceduralCube wallCube = wallInstance.GetComponent<ProceduralCube>();

                // The wall cube keeps its prefab size and is placed by that size. Walls therefore
                // line up with probes and props only when that size equals the floor's cell size.
                wallCube.Rebuild();
                wallInstance.transform.localPosition = new Vector3(i * wallCube.fSizeX, 0,
                    (-j * wallCube.fSizeZ) - wallCube.fSizeZ);

                // The ceiling height follows the tallest wall. If no wall is placed, it stays 0.
                if (wallCube.fSizeY > wallHeight)
                    wallHeight = wallCube.fSizeY;

            }
        }

        // Top Ceiling
        GameObject ceilingInstance = (GameObject)Instantiate(ceilingPrefab, Vector3.zero, Quaternion.identity);
        ceilingInstance.name = "Ceiling";
        ceilingInstance.transform.parent = mapGeometry.transform;
        ProceduralCube ceilingCube = ceilingInstance.GetComponent<ProceduralCube>();
        ceilingCube.fSizeX *= width;
        ceilingCube.fSizeZ *= height;
        ceilingCube.fTileU *= width;
        ceilingCube.fTileV *= height;
        ceilingCube.Rebuild();
        // Scaled and tiled like the floor, the ceiling's underside sits at the tallest wall's
        // height.
        ceilingInstance.transform.localPosition = new Vector3(0, wallHeight, -ceilingCube.fSizeZ);


        // Generate Doors
        foreach (Point doorPos in map.DoorPositions)
        {
            Vector3 vPos = new Vector3(doorPos.X * vCellSize.x, 0, -doorPos.Y * vCellSize.y);
            vPos += new Vector3(vCellSize.x / 2.0f, 0.0f, -vCellSize.y / 2.0f);

            // Select rotation
            Vector3 vRot;
            // All four neighbours are read without bounds checks, so every door position must lie
            // at least one cell inside the map border.
            bool bWallLeft = !map.CellMap[doorPos.Y][doorPos.X - 1].IsClear();
            bool bWallRight = !map.CellMap[doorPos.Y][doorPos.X + 1].IsClear();
            bool bWallTop = !map.CellMap[doorPos.Y - 1][doorPos.X].IsClear();
            bool bWallBottom = !map.CellMap[doorPos.Y + 1][doorPos.X].IsClear();

            // A door between clear left and right cells faces +X, and one between clear top and
            // bottom cells faces −Z. Any other neighbourhood skips the door and leaves the cell's
            // Door unset.
            if (!bWallLeft && !bWallRight)
                vRot = new Vector3(1, 0, 0);
            else if (!bWallTop && !bWallBottom)
                vRot = new Vector3(0, 0, -1);
            else
                continue;

            GameObject prefab = doorPrefabs[Random.Range(0, doorPrefabs.Length)];
            GameObject propInstance = (GameObject)Instantiate(prefab, Vector3.zero,
                Quaternion.LookRotation(vRot) * Quaternion.AngleAxis(-90, Vector3.up));

            propInstance.transform.parent = mapGeometry.transform;
            propInstance.transform.localPosition = vPos;

            // The second spawn pass checks cell.Door to keep spawns off cells next to doors, so
            // doors must be built before it runs.
            map.CellMap[doorPos.Y][doorPos.X].Door = propInstance.GetComponent<Door>();

            // Add some configuration variation
            Unlockable unlockable = propInstance.GetComponentInChildren<Unlockable>();
            // Overall, 20% of doors are unlocked, 72% are locked at strength 0.5–1.5 and 8% are
            // locked at 3.5–6.5. A fifth of locked doors also get PlaySilence, and unlocked doors
            // keep the prefab's Strength and PlaySilence.
            if (Random.value < 0.8f)
            {
                unlockable.Locked = true;
                if (Random.value < 0.9f)
                    unlockable.Strength = Random.Range(0.5f, 1.5f);
                else
                {
                    // Sometimes, a super-strong door is an interesting circumstance
                    unlockable.Strength = Random.Range(3.5f, 6.5f);
                }

                if (Random.value < 0.2f)
                    unlockable.PlaySilence = true;
            }
            else
                unlockable.Locked = false;

        }

        // Generate Props
        indexGenericProps = ProcessPropPrefabs(genericProps, vCellSize);
        // The indexes are rebuilt and the light flag cleared on every call, so each generated map
        // gets its own first safe-room light.
        indexHorrorProps = ProcessPropPrefabs(horrorProps, vCellSize);
        indexLightProps = ProcessPropPrefabs(lightProps, vCellSize);
        PlacedLightSafe = false;

        foreach (PropMarker prop in map.PropPositions)
        {
            Point position = prop.Position;

            // Room check
            Room room = map.CellMap[position.Y][position.X].Room;

            // Select rotation
            bool bWallLeft = !map.CellMap[position.Y][position.X - 1].IsClear();
            // Prop positions are also read with unchecked neighbours, so they must lie off the
            // border. bHasWall lets SelectPropPrefab reject wall-only props on open floor.
            bool bWallRight = !map.CellMap[position.Y][position.X + 1].IsClear();
            bool bWallTop = !map.CellMap[position.Y - 1][position.X].IsClear();
            bool bWallBottom = !map.CellMap[position.Y + 1][position.X].IsClear();
            bool bHasWall = bWallLeft || bWallRight || bWallTop || bWallBottom;

            bool bRotate = false;
            // A null prefab means six draws found nothing that fits, so this marker gets no prop.
            GameObject prefab = SelectPropPrefab(prop, room, bHasWall, out bRotate);
            if (!prefab)
                continue;

            Vector3 vPos = new Vector3(position.X * vCellSize.x, 0, -position.Y * vCellSize.y);
            vPos += new Vector3(vCellSize.x / 2.0f, 0.0f, -vCellSize.y / 2.0f);

            // The prop faces away from a lone wall: a wall only on the left gives +X, only on the
            // right −X, only on top −Z, only on the bottom +Z. Walls on both sides or on none keep
            // +Z, and left/right win at corners.
            Vector3 vRot = new Vector3(0, 0, 1);
            if (bWallLeft && !bWallRight)
                vRot = new Vector3(1, 0, 0);
            else if (!bWallLeft && bWallRight)
                vRot = new Vector3(-1, 0, 0);
            else if (bWallTop && !bWallBottom)
                vRot = new Vector3(0, 0, -1);
            else if (!bWallTop && bWallBottom)
                vRot = new Vector3(0, 0, 1);

            GameObject propInstance = (GameObject)Instantiate(prefab);

            if (prop.Width == 1 && prop.Height == 1)
            {
                // Single-cell props take the facing chosen above, with the same −90° yaw offset
                // that doors use.
                propInstance.transform.rotation = Quaternion.LookRotation(vRot) * Quaternion.AngleAxis(-90, Vector3.up);
            }
            else
            {
                // Multi-cell props ignore that facing. bRotate, set when the marker is taller than
                // wide, turns the prefab 90° so its long side follows the marker.
                if(bRotate)
                    propInstance.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);

                bool bHorizontalWidth = (prop.Width > prop.Height);

                bool bTurnRight =
                    (bHorizontalWidth && bWallBottom) ||
                    (!bHorizontalWidth && bWallLeft);

                if (bTurnRight)
                {
                    // The prop is turned 180° and moved back by length−1 cells along its new
                    // −right. A 3×1 marker against a bottom wall shifts 2 cells, offsetting the
                    // pivot by the turned footprint.
                    int nTilesToMove = bHorizontalWidth ? prop.Width - 1 : prop.Height - 1;

                    propInstance.transform.rotation = propInstance.transform.rotation *
                        Quaternion.AngleAxis(180, Vector3.up);

                    vPos += -propInstance.transform.right * vCellSize.x * nTilesToMove;
                }
            }

            propInstance.transform.parent = mapGeometry.transform;
            propInstance.transform.localPosition = vPos;
        }

		foreach (Point fogPos in map.FogPositions)
		{
			// Fog positions go through Map.Get().CellToWorld, not through the map argument or the
			// cell-centre arithmetic used above.
			Vector3 vPos = Map.Get().CellToWorld(fogPos); 

            GameObject propInstance = Instantiate(fogPrefab, vPos, Quaternion.identity) as GameObject;

			propInstance.transform.parent = mapGeometry.transform;
		}

        // Ghost Spawn Pass 2
        for (int i = 0; i < width; i++)
        {
            // This second spawn pass runs after doors exist. It uses the same eligibility and 20%
            // chance, but skips cells that have a door among their four neighbours.
            for (int j = 0; j < height; j++)
            {
                Cell cell = map.CellMap[j][i];

                if (cell.IsClear())
                {

                    if ((!cell.Occupied && cell.IsClear()) || cell.IsCorridor())
                    {
                        if (cell.Room == null || !cell.Room.Safe)
                        {

                            if (Random.value < 0.2f)
                            {
                                bool OnDoor = map.CellMap[j][i - 1].Door != null;
                                OnDoor = OnDoor || (map.CellMap[j][i + 1].Door != null);
                                OnDoor = OnDoor || (map.CellMap[j - 1][i].Door != null);
                                OnDoor = OnDoor || (map.CellMap[j + 1][i].Door != null);

                                if (!OnDoor)
                                {
                                    GameObject spawnGO = (GameObject)Instantiate(ghostSpawnPrefab);
                                    spawnGO.name = "spawn_" + i + "_" + j;
                                    spawnGO.transform.parent = ghostSpawns.transform;

                                    Vector3 vPos = new Vector3(i * vCellSize.x, 0.0f, -j * vCellSize.y);
                                    vPos += new Vector3(vCellSize.x / 2.0f, 0.0f, -vCellSize.y / 2.0f);
                                    spawnGO.transform.localPosition = vPos;

                                    cell.Spawn = spawnGO.GetComponent<VisibilityProbe>();
                                }
                            }
                        }
                    }
                }
            }
        }


        // First we need to get the level position because the navigation graph will be built with instant update enabled
        GameObject player = GameObject.FindWithTag(Tags.Player);
        // This is skipped when no Player-tagged object exists or positionPlayer is false.
        if (player && positionPlayer)
        {
            player.transform.position = vCenterPos;

            Point cellPos = Map.Get().WorldToCell(vCenterPos);

            // A direction counts as open only if both of the next two cells are clear. The player
            // looks toward the first open direction in the order −X, +X, +Z, −Z, and keeps its
            // rotation if all four are blocked.
            bool WallLeft = !Map.Get().At(cellPos.X - 1, cellPos.Y).IsClear() || !Map.Get().At(cellPos.X - 2, cellPos.Y).IsClear();
            bool WallRight = !Map.Get().At(cellPos.X + 1, cellPos.Y).IsClear() || !Map.Get().At(cellPos.X + 2, cellPos.Y).IsClear();
            bool WallTop = !Map.Get().At(cellPos.X, cellPos.Y - 1).IsClear() || !Map.Get().At(cellPos.X, cellPos.Y - 2).IsClear();
            bool WallBottom = !Map.Get().At(cellPos.X, cellPos.Y + 1).IsClear() || !Map.Get().At(cellPos.X, cellPos.Y + 2).IsClear();

            // Give good orientation to the player
            if (!WallLeft || !WallRight || !WallTop || !WallBottom)
            {
                Vector3 lookDir = Vector3.right;
                if (!WallLeft)
                    lookDir = new Vector3(-1, 0, 0);
                else if (!WallRight)
                    lookDir = new Vector3(1, 0, 0);
                else if (!WallTop)
                    lookDir = new Vector3(0, 0, 1);
                else if (!WallBottom)
                    lookDir = new Vector3(0, 0, -1);

                player.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
            }
        }

        return mapGeometry;
    }


    GameObject SelectPropPrefab(PropMarker prop, Room room, bool bHasWall, out bool bRotate)
    {
        GameObject prefab = null;
        bRotate = false;

        if (prop.Type == PropMarker.PropType.Exit)
        {
            prefab = exitPrefab;
        }
        else
        {
            // The key is (longer, shorter), like the indexes, so a 1×3 marker looks up (3,1).
            Point scale = new Point(Mathf.Max(prop.Width, prop.Height), Mathf.Min(prop.Width, prop.Height));

            // Select the prefab from the correct dictionary
            const int Attempts = 6;
            // Up to six random draws are made. A draw fails when the chosen pool has no prefab of
            // this footprint, or when a wall-only prefab comes up for a cell with no adjacent
            // wall.
            for (int attempts = 0; attempts < Attempts; attempts++)
            {
                bool IsLightSafe = false;

                Dictionary<Point, List<GameObject>> index;
                float value = Random.value;

                // In a safe room, draws use light props until one has been placed, then 70%
                // generic and 30% light. Elsewhere they use 60% generic, 35% horror and 5% light.
                if (room != null && room.Safe)
                {
                    if (!PlacedLightSafe)
                    {
                        index = indexLightProps;
                        IsLightSafe = true;
                    }
                    else if(value < 0.7f)
                    {
                        index = indexGenericProps;
                    }
                    else
                    {
                        index = indexLightProps;
                    }
                }
                else
                {
                    if(value < 0.6f)
                    {
                        index = indexGenericProps;
                    }
                    else if (value < 0.95f)
                    {
                        index = indexHorrorProps;
                    }
                    else
                    {
                        index = indexLightProps;
                    }
                }

                if(!index.ContainsKey(scale))
                    continue;

                List<GameObject> list = index[scale];

                // We will try until we find a suitable prefab
                prefab = list[Random.Range(0, list.Count)];
                PropInfo info = prefab.GetComponent<PropInfo>();
                if (info)
                {
                    // Wall-only props are rejected away from walls, and a rejected one is not kept.
                    if (info.WallProp && !bHasWall)
                    {
                        prefab = null;
                        continue;
                    }
                }

                // scale.X differs from Width only when the marker is taller than wide. For
                // example, 1×3 gives (3,1), and the caller then turns the prefab 90°.
                if (scale.X != prop.Width)
                    bRotate = true;

                // The flag is set only on a successful light pick, so failed draws leave safe
                // rooms still owed their first light.
                if (IsLightSafe)
                    PlacedLightSafe = true;

                break;

            }


        }

        // Just in case
        if (!prefab)
            Debug.Log("No se pudo encontrar prop adecuado para (" + prop.Width + ", " + prop.Height + ")");

        return prefab;
    }



    public Map GenerateGB()
    {
        // The map is a fixed 64×64. The texture is passed to the generator as its output, and
        // point filtering keeps each cell a sharp pixel when scaled.
        Texture2D tex = new Texture2D(64, 64);
        tex.filterMode = FilterMode.Point;

        GBGenerator gbgen = new GBGenerator();
        Map map = null;
        // Generation is retried until the generator returns a map, with no limit on attempts.
        while (map == null)
            map = gbgen.Generate(64, 64, tex);

        // This is the smart way to do it, having a slot for it in the system, and have the minimap
        // pick it up from a central location, but that's too much true-ing for a 48 hour game
        GameObject minimap = GameObject.Find("Minimap");
        // This needs an object named Minimap with a renderer. Minimap reads _LevelMap from the
        // shared material in its Start, which runs after this Awake.
        minimap.renderer.sharedMaterial.SetTexture("_LevelMap", tex);
        levelMap = tex;

        return map;
    }

    void Start()
    {
        // Random number generation for prowlers
        NavGraph nav_graph = GameObject.FindWithTag(Tags.NavGraph).GetComponent<NavGraph>();

        if (nav_graph && nav_graph.SpawnPositions.Count > 0)
        {
            // One prowler is spawned per 30 spawn positions, with at least one: 95 positions give
            // 3 and 20 give 1.
            int nTotal = Mathf.Max(1, nav_graph.SpawnPositions.Count / 30);
            List<int> aSelectedSpawnPoints = new List<int>();

            for (int i = 0; i < nTotal; i++)
            {
                int iRand;
                do
                {
                    // Indices are redrawn until an unused one comes up. The loop ends because
                    // nTotal never exceeds the number of positions.
                    iRand = Random.Range(0, nav_graph.SpawnPositions.Count);
                } while (aSelectedSpawnPoints.Any(item => item == iRand));

                aSelectedSpawnPoints.Add(iRand);

                Vector3 vPos = nav_graph.SpawnPositions[iRand].position;

                GameObject prowlerInstance = (GameObject)Instantiate(prowlerPrefab, vPos, Quaternion.identity);
                prowlerInstance.name = "Prowler_" + i;
            }
        }
    }

    private Dictionary<Point, List<GameObject>> ProcessPropPrefabs(GameObject[] propPrefabs, Vector2 vTileSize)
    {
        Dictionary<Point, List<GameObject>> indexedProps = new Dictionary<Point, List<GameObject>>();

        foreach (GameObject prefab in propPrefabs)
        {
            // Get the prefab dimensions for cell measurement, so we can store them in the dictionary
            // for easier lookup
            Point scale;

            // A PropInfo size takes precedence. Without one, the footprint is measured from
            // bounds.
            PropInfo info = prefab.GetComponent<PropInfo>();
            if (info == null)
            {
                Bounds bounds;

                // Get dimensions
                if (prefab.renderer)
                {
                    bounds = prefab.renderer.bounds;
                }
                else
                {
                    // Maybe walls don't have a renderer
                    bounds = prefab.collider.bounds;
                }

                float fWidth = bounds.size.x;
                float fHeight = bounds.size.z;
                // Bounds X and Z are truncated to whole cells, then a remainder of at least 30% of
                // a tile adds one cell. With 2-unit tiles, 4.7 gives 2 cells plus 0.7 ≥ 0.6, so 3,
                // while 4.5 stays 2. A side under 30% of a tile counts as 0 cells.
                scale = new Point((int)(fWidth / vTileSize.x), (int)(fHeight / vTileSize.y));

                // If there's a significant extra portion, add one more full tile
                fWidth -= (scale.X * vTileSize.x);
                fHeight -= (scale.Y * vTileSize.y);

                if (fWidth >= (0.3f * vTileSize.x))
                    scale.X++;
                if (fHeight >= (0.3f * vTileSize.y))
                    scale.Y++;
            }
            else
            {
                scale = new Point(info.SizeX, info.SizeY);
            }

            // Recalculate max and min (because may be 1x3 sized, setting max height 1, which could lead 
            // to choosing some prefab which is wider than the actual area)
            Point scaleMaxMin = new Point(Mathf.Max(scale.X, scale.Y), Mathf.Min(scale.X, scale.Y));

            // Add to dictionary
            if (!indexedProps.ContainsKey(scaleMaxMin))
                indexedProps[scaleMaxMin] = new List<GameObject>();

            // Prefabs with the same footprint share one list, and SelectPropPrefab picks from it
            // uniformly.
            indexedProps[scaleMaxMin].Add(prefab);
        }

        return indexedProps;
    }
}
