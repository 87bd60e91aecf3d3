// Plays Unity's part for the game's three levels: each builder makes, in code, the objects that the
// level's scene would hold, with the values its inspector would give them. Art, sound and
// animation are blank placeholders: plain boxes, silent clips with a name and a length, animation
// clips with a name, a length and, for AttackEv, the event that calls DoAttack.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the Intro, Dungeon and Credits names registered below exist. Each builder runs when its
/// level loads and creates every object from scratch. No builder keeps a reference between loads.
/// </summary>
public static class Levels
{
    /// <summary>The mask of the default layer, where walls, doors, props and items lie.</summary>
    public const int DefaultLayer = 1 << 0;

    /// <summary>"Ignore Raycast": visibility probes and nav nodes.</summary>
    public const int IgnoreRaycastLayer = 2;

    public static void Register()
    {
        // Script.Run loads "Intro" by this name when a command arrives before any level is loaded,
        // so the name must match this key exactly.
        Engine.AddLevel("Intro", BuildIntro);
        Engine.AddLevel("Dungeon", BuildDungeon);
        Engine.AddLevel("Credits", BuildCredits);
    }

    /// <summary>
    /// The parent is set before localPosition, so x, y and z are relative to the parent. With no
    /// parent they are world coordinates.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Script.ShowText prints a text mesh only when this material colour has alpha of at least 0.5.
    /// The alpha given here decides whether text is readable at start.
    /// </summary>
    private static Renderer Visual(GameObject go, Color color)
    {
        Renderer r = go.AddComponent<Renderer>();
        r.sharedMaterial.color = color;
        return r;
    }

    /// <summary>
    /// Every solid also gets a white renderer, so callers need not add one. Text, Lock icons and
    /// markers add their own.
    /// </summary>
    private static BoxCollider Solid(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        Visual(go, Color.white);
        return box;
    }

    /// <summary>
    /// The alpha goes to the TextMesh colour and to the renderer's material. With alpha 0 the text
    /// stays unprinted until something raises it. With alpha 1 it prints as soon as its text is not
    /// empty.
    /// </summary>
    private static TextMesh Text(GameObject go, string text, float alpha)
    {
        TextMesh tm = go.AddComponent<TextMesh>();
        tm.text = text;
        tm.color = new Color(1, 1, 1, alpha);
        Visual(go, new Color(1, 1, 1, alpha));
        return tm;
    }

    private static AudioClip Clip(string name, float seconds = 1f)
    {
        // The clip has one channel at 1000 samples per second, so seconds map to samples times
        // 1000. For example, 3f gives 3000 samples and 0.0005f truncates to 0.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    private static AnimationClip Anim(string name, float length, WrapMode mode)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        clip.wrapMode = mode;
        return clip;
    }

    /// <summary>The objects of every level: the game controller and the fader that fades in.</summary>
    private static GameObject BuildCommon()
    {
        // The controller is returned so BuildDungeon can attach CollectableSpawnController to the
        // same object.
        GameObject controller = Make("GameController");
        controller.tag = Tags.GameController;
        controller.AddComponent<GameController>();

        GameObject faderGO = Make("Fader");
        Visual(faderGO, Color.black);
        Fader fader = faderGO.AddComponent<Fader>();
        // The fader starts fully opaque black and goes to clear, so each level opens from black.
        // Its audio is faded too.
        fader.FromOpacity = 1f;
        fader.ToOpacity = 0f;
        fader.FadeAudio = true;
        return controller;
    }

    /// <summary>
    /// Each step sits 0.3 lower than the one before, two units ahead. Four texts give y of 0, -0.3,
    /// -0.6 and -0.9, named set + "Step1" to "Step4". All start at alpha 0.
    /// </summary>
    private static Renderer[] Steps(Transform parent, string set, params string[] texts)
    {
        Renderer[] steps = new Renderer[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            GameObject step = Make(set + "Step" + (i + 1), parent, 0f, -0.3f * i, 2f);
            Text(step, texts[i], 0f);
            steps[i] = step.GetComponent<Renderer>();
        }
        // At least one text is required, since steps[0] is read here. Only the first renderer
        // starts disabled; the rest are enabled but transparent.
        steps[0].enabled = false;
        return steps;
    }

    private static void BuildIntro()
    {
        BuildCommon();
        // The disclaimer is opaque but empty, and ShowText skips empty text. It shows only once
        // something sets its text.
        Text(Make("Disclaimer", null, 0f, 1f, 2f), "", 1f);

        GameObject introGO = Make("Intro");
        Intro intro = introGO.AddComponent<Intro>();
        // Both input sets hang under the same Intro object at the same positions, one set per
        // control scheme.
        intro.IntroGamepad = Steps(introGO.transform, "Gamepad",
            "Look around with the headset", "Hold A on a lock to pick it", "Hold Y to open the inventory", "Press A to start");
        intro.IntroKeyboard = Steps(introGO.transform, "Keyboard",
            "Look around with the headset", "Hold the left mouse button on a lock to pick it", "Hold Tab to open the inventory", "Click to start");
    }

    private static void BuildCredits()
    {
        BuildCommon();
        GameObject outroGO = Make("Outro");
        Outro outro = outroGO.AddComponent<Outro>();
        // The credits labels sit one unit apart vertically and start empty and transparent.
        outro.CreditsLabel1 = Label(Make("CreditsLabel1", outroGO.transform, 0f, 0.5f, 2f));
        outro.CreditsLabel2 = Label(Make("CreditsLabel2", outroGO.transform, 0f, -0.5f, 2f));
    }

    /// <summary>
    /// The text mesh and renderer are added before TextLabel, so both already exist when it is
    /// attached.
    /// </summary>
    private static TextLabel Label(GameObject go)
    {
        Text(go, "", 0f);
        return go.AddComponent<TextLabel>();
    }

    /// <summary>A collectable item; the same objects serve as the inventory's items.</summary>
    private static GameObject Item(string name, Collectable.EItemType type, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        // Items are 0.25-unit solid cubes. Their pickup clip name carries the item name, for
        // example "pickup_Coin".
        GameObject go = Make(name, parent, x, y, z);
        Solid(go, Vector3.zero, new Vector3(0.25f, 0.25f, 0.25f));
        Collectable item = go.AddComponent<Collectable>();
        item.ItemType = type;
        item.PickupSound = Clip("pickup_" + name);
        item.LayerMask = DefaultLayer;
        return go;
    }

    private static Unlockable Lock(GameObject target, Transform parent, float y, bool canToggle)
    {
        GameObject go = Make("Lock", parent, 0f, y, 0f);
        // The lock's own AudioSource carries a 3-second "lockpicking" clip.
        go.AddComponent<AudioSource>().clip = Clip("lockpicking", 3f);
        Unlockable unlockable = go.AddComponent<Unlockable>();
        // Door is the object unlocked, which can differ from the parent that holds the lock.
        // Door() puts the lock on the leaf but targets the door root.
        unlockable.Door = target;
        unlockable.CanToggle = canToggle;
        // The icons are made as separate root objects. Visual is applied to what Engine.Prefab
        // returns, since that object is the one stored on the Unlockable.
        unlockable.LockPrefab = Engine.Prefab(Make("LockIcon"));
        Visual(unlockable.LockPrefab, Color.white);
        unlockable.ProgressPrefab = Engine.Prefab(Make("ProgressIcon"));
        Visual(unlockable.ProgressPrefab, Color.white);
        unlockable.UnlockSound = Clip("unlock");
        return unlockable;
    }

    /// <summary>A prop with its footprint in cells; longer props reach along +X from their anchor cell.</summary>
    private static GameObject Prop(string name, int sizeX, int sizeY, float height, bool wallProp = false)
    {
        GameObject go = Make(name);
        // Taking a cell as two units, as the formula does, the box covers sizeX cells along +X
        // from the anchor with 0.3 spare at each end. For sizeX 2, sizeY 1 and height 0.8, the
        // centre is (1, 0.4, 0) and the size is (3.4, 0.8, 1.4). X spans -0.7 to 2.7.
        Solid(go, new Vector3(sizeX - 1f, height / 2f, sizeY - 1f), new Vector3(2f * sizeX - 0.6f, height, 2f * sizeY - 0.6f));
        PropInfo info = go.AddComponent<PropInfo>();
        info.SizeX = sizeX;
        info.SizeY = sizeY;
        info.WallProp = wallProp;
        return go;
    }

    private static GameObject Chest()
    {
        GameObject go = Prop("Chest", 1, 1, 0.6f);
        Chest chest = go.AddComponent<Chest>();
        // The lid sits at 0.6, the chest prop's height.
        chest.TopCover = Make("Lid", go.transform, 0f, 0.6f, 0f);
        // Chest locks cannot be toggled back, unlike door locks.
        Lock(go, go.transform, 0.4f, false);
        chest.ItemSpawns = new List<GameObject>
        {
            Item("Coin", Collectable.EItemType.Coin, go.transform, -0.3f, 0.75f, 0f),
            Item("Oil", Collectable.EItemType.Oil, go.transform, 0f, 0.75f, 0f),
            Item("Note", Collectable.EItemType.Note, go.transform, 0.3f, 0.75f, 0f),
        };
        // The three items sit 0.3 apart just above the lid. They are inactive, so they stay hidden
        // and untargetable until something activates them.
        foreach (GameObject item in chest.ItemSpawns)
            item.SetActive(false);
        return go;
    }

    private static GameObject Table()
    {
        GameObject go = Prop("Table", 2, 1, 0.8f);
        // The spawn marker sits at 0.9, just above the 0.8 table top, half a unit along the
        // table's two-cell length.
        GameObject marker = Make("ItemSpawn", go.transform, 0.5f, 0.9f, 0f);
        marker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        Visual(marker, Color.white);
        marker.AddComponent<CollectableSpawn>();
        return go;
    }

    private static GameObject Door()
    {
        GameObject go = Make("Door");
        Door door = go.AddComponent<Door>();
        door.OpenSound = Clip("door_open");
        door.CloseSound = Clip("door_close");
        door.BashScream = Clip("bash_scream");
        door.BashDestroy = Clip("bash_destroy");
        door.BashEffect = Engine.Prefab(Make("BashSparks"));
        Animation anim = go.AddComponent<Animation>();
        // Both door clips use WrapMode.Once, so each stops after one second. They are registered
        // under the names "DoorAnimOpen" and "DoorAnimClose".
        anim.AddClip(Anim("open", 1f, WrapMode.Once), "DoorAnimOpen");
        anim.AddClip(Anim("close", 1f, WrapMode.Once), "DoorAnimClose");

        // The leaf spans the passage; the door's local X runs along it.
        GameObject frame = Make("wall_02_c", go.transform);
        GameObject leaf = Make("door_01_c", frame.transform);
        Solid(leaf, new Vector3(0f, 1.25f, 0f), new Vector3(0.2f, 2.5f, 2f));
        // The lock rides on the leaf at 1.1 height but targets the door root. It is toggleable and
        // may be bashed.
        Lock(go, leaf.transform, 1.1f, true).CanBash = true;
        return go;
    }

    private static GameObject Exit()
    {
        GameObject go = Make("Exit");
        Solid(go, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
        go.AddComponent<Exit>();
        // The lock targets the exit itself. Exit.Open, which ends the level as won, is what the
        // picked lock triggers.
        Lock(go, go.transform, 1f, false);
        return go;
    }

    private static GameObject Prowler()
    {
        GameObject go = Make("Prowler");
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.4f;
        // The capsule's centre is one unit up, so a prowler placed at floor level stands on it.
        capsule.center = new Vector3(0f, 1f, 0f);
        Animation anim = go.AddComponent<Animation>();
        anim.AddClip(Anim("prowl", 1.2f, WrapMode.Loop), "ProwlEv");
        anim.AddClip(Anim("idle", 1f, WrapMode.Loop), "Idle_standing");
        anim.AddClip(Anim("gallop", 0.6f, WrapMode.Loop), "gallop");
        AnimationClip attack = Anim("attack", 1.2f, WrapMode.Loop);
        // The attack clip loops every 1.2 seconds. DoAttack fires at 0.6, halfway through each
        // loop.
        attack.AddEvent(new AnimationEvent { functionName = "DoAttack", time = 0.6f });
        anim.AddClip(attack, "AttackEv");

        Prowler prowler = go.AddComponent<Prowler>();
        prowler.AngryRoar = Clip("roar");
        // Breath and growl each get their own child object, so the two RandomSounds components are
        // separate.
        prowler.BreathSounds = Make("Breath", go.transform).AddComponent<RandomSounds>();
        prowler.BreathSounds.Clips = new AudioClip[] { Clip("breath_1"), Clip("breath_2") };
        prowler.AngrySounds = Make("Growl", go.transform).AddComponent<RandomSounds>();
        prowler.AngrySounds.Clips = new AudioClip[] { Clip("growl_1"), Clip("growl_2") };
        return go;
    }

    private static GameObject Cube(string name, float sizeX, float sizeY, float sizeZ)
    {
        GameObject go = Make(name);
        go.AddComponent<MeshFilter>();
        // No size is set on this collider. Only the ProceduralCube sizes are set here.
        go.AddComponent<BoxCollider>();
        Visual(go, Color.white);
        ProceduralCube cube = go.AddComponent<ProceduralCube>();
        cube.fSizeX = sizeX;
        cube.fSizeY = sizeY;
        cube.fSizeZ = sizeZ;
        return Engine.Prefab(go);
    }

    private static GameObject Probe(string name)
    {
        GameObject go = Make(name);
        // This is a layer index, not a mask, while RayMask below takes the DefaultLayer mask.
        go.layer = IgnoreRaycastLayer;
        VisibilityProbe probe = go.AddComponent<VisibilityProbe>();
        probe.RayMask = DefaultLayer;
        // No BoxCollider is added here, so one must already be present once VisibilityProbe is
        // added, or the next line throws. The 2×3×2 box centred 1.5 up matches the wall cube.
        BoxCollider box = go.GetComponent<BoxCollider>();
        box.center = new Vector3(0f, 1.5f, 0f);
        box.size = new Vector3(2f, 3f, 2f);
        return Engine.Prefab(go);
    }

    /// <summary>
    /// The results of Engine.Prefab are discarded, and the same array comes back.
    /// </summary>
    private static GameObject[] Prefabs(params GameObject[] gos)
    {
        foreach (GameObject go in gos)
            Engine.Prefab(go);
        return gos;
    }

    private static void BuildDungeon()
    {
        GameObject controller = BuildCommon();
        GameObject faderWin = Make("FaderWin");
        // The win fader starts white and fully transparent, with Fader's default values.
        Visual(faderWin, new Color(1, 1, 1, 0));
        faderWin.AddComponent<Fader>();

        // Potion is given to the inventory but to no spawn list, so it is never spawned by the
        // controller.
        GameObject coin = Engine.Prefab(Item("Coin", Collectable.EItemType.Coin));
        GameObject oil = Engine.Prefab(Item("Oil", Collectable.EItemType.Oil));
        GameObject potion = Engine.Prefab(Item("Potion", Collectable.EItemType.Potion));
        GameObject note = Engine.Prefab(Item("Note", Collectable.EItemType.Note));
        CollectableSpawnController spawns = controller.AddComponent<CollectableSpawnController>();
        spawns.TreasuryPrefabs = new GameObject[] { coin };
        spawns.OilPrefabs = new GameObject[] { oil };
        spawns.NotesPrefabs = new GameObject[] { note };

        // The order oil, potion, coin, note must match ItemLabels in BuildPlayer. Script.State
        // also reads NumItems[0..3] in this order.
        BuildPlayer(oil, potion, coin, note);

        GameObject navGraph = Make("NavGraph");
        // NavGraph.Start reads the map, so the MapBuilder made below must have built it first, as
        // NavGraph's summary requires.
        navGraph.tag = Tags.NavGraph;
        navGraph.AddComponent<NavGraph>();

        MapBuilder builder = Make("MapBuilder").AddComponent<MapBuilder>();
        // Walls are 2×3×2 and floor and ceiling slabs are 2×0.2×2, matching the two-unit cell used
        // by Prop.
        builder.wallPrefab = Cube("Wall", 2f, 3f, 2f);
        builder.floorPrefab = Cube("Floor", 2f, 0.2f, 2f);
        builder.ceilingPrefab = Cube("Ceiling", 2f, 0.2f, 2f);
        builder.visibilityProbePrefab = Probe("Probe");
        builder.ghostSpawnPrefab = Probe("GhostSpawn");
        GameObject barrel = Prop("Barrel", 1, 1, 1.2f);
        // Only the barrel gets MinimapHider, which relates to the minimap's HiderMask set on
        // DefaultLayer.
        barrel.AddComponent<MinimapHider>();
        // The shelf is the only wall prop. Candles and Coffin are the only two-cell props.
        builder.genericProps = Prefabs(Chest(), Table(), barrel, Prop("Shelf", 1, 1, 2f, true));
        builder.lightProps = Prefabs(Prop("Lamp", 1, 1, 1.5f), Prop("Candles", 2, 1, 1f));
        builder.horrorProps = Prefabs(Prop("Bones", 1, 1, 0.4f), Prop("Coffin", 2, 1, 0.8f));
        builder.doorPrefabs = Prefabs(Door());
        builder.exitPrefab = Engine.Prefab(Exit());
        builder.fogPrefab = Engine.Prefab(Make("Fog"));
        builder.prowlerPrefab = Engine.Prefab(Prowler());
    }

    /// <summary>
    /// The player: body, head with the look direction and two eye cameras, inventory, minimap,
    /// torch and notes.
    /// </summary>
    private static void BuildPlayer(params GameObject[] items)
    {
        GameObject player = Make("Player");
        player.tag = Tags.Player;
        CharacterController body = player.AddComponent<CharacterController>();
        // With radius 0.3 and height 1.8, Script.Goto places the body at y 1.05.
        body.radius = 0.3f;
        body.height = 1.8f;
        SpookSounds spook = player.AddComponent<SpookSounds>();
        spook.Silence = Clip("silence", 4f);
        spook.Scare = Clip("scare");
        spook.StrongScare = Clip("strong_scare");
        spook.Intense = Clip("intense", 5f);
        player.AddComponent<PlayerGameController>();

        GameObject forward = Make("ForwardDirection", player.transform, 0f, 0.6f, 0f);
        forward.tag = Tags.ForwardDirection;
        // ForwardDirection and Head both sit 0.6 above the body. The minimap hangs under
        // ForwardDirection, so it turns with the body, not the head.
        GameObject head = Make("Head", player.transform, 0f, 0.6f, 0f);
        GameObject look = Make("LookDirection", head.transform);
        look.tag = Tags.LookDirection;
        // The eyes are 0.064 apart, split evenly around the head. Only the left eye gets EyeClip,
        // anchored at the head and tested against DefaultLayer.
        GameObject leftEye = Make("LeftEye", head.transform, -0.032f, 0f, 0f);
        leftEye.AddComponent<Camera>().fieldOfView = 90f;
        EyeClip clip = leftEye.AddComponent<EyeClip>();
        clip.originRef = head.transform;
        clip.collisionMask = DefaultLayer;
        Make("RightEye", head.transform, 0.032f, 0f, 0f).AddComponent<Camera>().fieldOfView = 90f;

        Inventory inventory = Make("Inventory", player.transform, 0f, 0.6f, 0f).AddComponent<Inventory>();
        inventory.ItemPrefabs = new List<GameObject>(items);
        // Each label is a format string whose {0} receives a count. The list is indexed like
        // ItemPrefabs.
        inventory.ItemLabels = new List<string> { "Oil x{0}", "Potion x{0}", "Coins: {0}", "Notes x{0}" };
        GameObject label = Engine.Prefab(Make("ItemLabel"));
        // The text and TextLabel are added to the object Engine.Prefab returned, which is the one
        // stored as LabelPrefab.
        Text(label, "", 0f);
        label.AddComponent<TextLabel>();
        inventory.LabelPrefab = label;
        inventory.LayerMask = DefaultLayer;
        inventory.OpenSound = Clip("inventory_open");
        inventory.CloseSound = Clip("inventory_close");
        inventory.HightlightSound = Clip("inventory_highlight");

        // At local (0, 0, 0.5), Script.State's atan2 of -y over z reports 0 degrees down.
        GameObject minimap = Make("Minimap", forward.transform, 0f, 0f, 0.5f);
        minimap.tag = Tags.Minimap;
        // The material gets a 1×1 "_Marker" texture so the property exists.
        Visual(minimap, Color.white).sharedMaterial.SetTexture("_Marker", new Texture2D(1, 1));
        minimap.AddComponent<Minimap>();
        MinimapPosition position = minimap.AddComponent<MinimapPosition>();
        position.LookDirection = look.transform;
        position.HiderMask = DefaultLayer;

        // The torch sits 0.3 right, 0.4 up and 0.3 ahead of the body.
        GameObject torch = Make("Torch", player.transform, 0.3f, 0.4f, 0.3f);
        torch.tag = Tags.PlayerTorch;
        torch.AddComponent<TorchFuel>();

        GameObject notes = Make("Notes", head.transform, 0f, -0.1f, 0.5f);
        notes.tag = Tags.PlayerNotes;
        Text(notes, "", 1f);
        // The notes text is opaque but empty and its renderer is off, so ShowText prints nothing
        // until both change.
        notes.GetComponent<Renderer>().enabled = false;
        notes.AddComponent<TextLabel>();
        notes.AddComponent<PlayerNotes>().Notes = new string[]
        {
            "Day 3. The doors bang at night.",
            "Do not run. They hear you run.",
            "The way out is behind a lock.",
        };
    }
}
