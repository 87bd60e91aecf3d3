// The start: registers the levels with the engine stand-in, loads Intro (or the level that the
// script's `load` names) and plays a script of input, one command a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- FILE");
            return 2;
        }
        Levels.Register();
        foreach (string raw in File.ReadAllLines(args[0]))
        {
            string line = raw.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            if (Engine.quit)
                break;
            Console.WriteLine("> " + line);
            Script.Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
        return 0;
    }
}

/// <summary>The script's commands, each as the player or Unity would do it.</summary>
public static class Script
{
    private static string[] shown = new string[0];

    public static void Run(string[] words)
    {
        string command = words[0];
        if (command != "load" && command != "gamepad" && Application.loadedLevelName == "")
            Load("Intro");
        switch (command)
        {
            case "load": Load(words[1]); break;
            case "wait": Wait(Number(words[1])); break;
            case "press": Hold(words[1], 0f); break;
            case "hold": Hold(words[1], Number(words[2])); break;
            case "goto": Goto(words[1]); break;
            case "look": Look(Number(words[1]), words.Length > 2 ? Number(words[2]) : 0f); break;
            case "gamepad": Input.SetJoystickNames(words[1]); break;
            case "map": Console.Write(MapText()); break;
            case "state": Console.WriteLine(State()); break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>Loads the level and plays its first frame.</summary>
    public static void Load(string level)
    {
        Engine.LoadLevel(level);
        Frame();
    }

    /// <summary>One frame, then what text the screen shows anew.</summary>
    public static void Frame()
    {
        Engine.Frame();
        ShowText();
    }

    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !Engine.quit; i--)
            Frame();
    }

    /// <summary>Down for a frame and the given time, then up.</summary>
    public static void Hold(string name, float seconds)
    {
        Input.Set(name, true);
        Frame();
        Wait(seconds);
        Input.Set(name, false);
        Frame();
    }

    /// <summary>
    /// Stands in for the headset's text display: a text mesh whose renderer is on and opaque
    /// enough to read is printed when it appears or its text changes.
    /// </summary>
    private static void ShowText()
    {
        string[] now = UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>()
            .Where(tm => tm.text != "" && tm.renderer && tm.renderer.enabled && tm.renderer.sharedMaterial.color.a >= 0.5f)
            .Select(tm => tm.name + ": " + tm.text.Replace("\n", " / ")).ToArray();
        foreach (string text in now.Except(shown))
            Console.WriteLine("shows " + text);
        shown = now;
    }

    private static Transform Player()
    {
        return GameObject.FindWithTag(Tags.Player).transform;
    }

    private static Transform Head()
    {
        return GameObject.FindWithTag(Tags.LookDirection).transform.parent;
    }

    /// <summary>Pitch down and yaw right in degrees, the head against the body.</summary>
    public static void Look(float pitch, float yaw)
    {
        Head().localRotation = Quaternion.Euler(pitch, yaw, 0f);
        Frame();
    }

    /// <summary>
    /// Stands the player beside the nearest door, chest, item, exit or prowler, on a clear cell
    /// within reach, and turns the body and head to it: it stands in for walking there.
    /// </summary>
    public static Component Goto(string what)
    {
        Transform player = Player();
        Component target = Targets(what)
            .OrderBy(c => (c.transform.position - player.position).sqrMagnitude).FirstOrDefault();
        if (target == null)
        {
            Console.WriteLine("goto: no " + what + " here");
            return null;
        }
        float reach = what == "prowler" ? 2.5f : what == "item" ? 1f : 1.2f;
        Vector3 center = target.transform.position;
        Vector3[] sides = { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };
        Vector3 stand = sides.Select(d => center + d * reach)
            .Where(p => Map.Get().At(p).IsClear())
            .OrderBy(p => (p - player.position).sqrMagnitude).FirstOrDefault();
        player.position = new Vector3(stand.x, 1.05f, stand.z);

        Vector3 aim = target.GetComponentInChildren<Collider>().bounds.center;
        Vector3 eye = Head().position;
        Vector3 flat = new Vector3(aim.x - eye.x, 0f, aim.z - eye.z);
        player.rotation = Quaternion.LookRotation(flat, Vector3.up);
        Head().localRotation = Quaternion.Euler(Mathf.Rad2Deg * (float)Math.Atan2(eye.y - aim.y, flat.magnitude), 0f, 0f);
        Console.WriteLine("goto " + what + " " + target.name);
        Frame();
        return target;
    }

    private static Component[] Targets(string what)
    {
        switch (what)
        {
            case "door": return UnityEngine.Object.FindObjectsOfType(typeof(Door)).Cast<Component>().ToArray();
            case "chest": return UnityEngine.Object.FindObjectsOfType(typeof(Chest)).Cast<Chest>().Where(c => !c.IsOpen).ToArray();
            case "item": return UnityEngine.Object.FindObjectsOfType(typeof(Collectable)).Cast<Collectable>().Where(c => c.enabled && c.collider.enabled).ToArray();
            case "exit": return UnityEngine.Object.FindObjectsOfType(typeof(Exit)).Cast<Component>().ToArray();
            case "prowler": return UnityEngine.Object.FindObjectsOfType(typeof(Prowler)).Cast<Component>().ToArray();
            default: return new Component[0];
        }
    }

    /// <summary>
    /// The level, 64 characters a row: # solid, . room, , corridor, D door, S spawn, X exit,
    /// @ player.
    /// </summary>
    public static string MapText()
    {
        Map map = Map.Get();
        Point player = map.WorldToCell(Player().position);
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        for (int y = 0; y < map.Height; y++)
        {
            for (int x = 0; x < map.Width; x++)
            {
                Cell cell = map.At(x, y);
                Point p = new Point(x, y);
                text.Append(p == player ? '@' : p == map.ExitPosition ? 'X' : cell.Type == CellType.Spawn ? 'S'
                    : cell.Door != null ? 'D' : cell.IsCorridor() ? ',' : cell.IsClear() ? '.' : '#');
            }
            text.Append('\n');
        }
        return text.ToString();
    }

    public static string State()
    {
        string state = string.Format(CultureInfo.InvariantCulture, "state: level {0}, full screen {1}, recentres {2}, volume {3:F2}",
            Application.loadedLevelName, Screen.fullScreen, OVRManager.display.recenterCount, AudioListener.volume);
        GameObject player = GameObject.FindWithTag(Tags.Player);
        if (player == null)
            return state;
        int[] items = player.GetComponentInChildren<Inventory>().NumItems;
        Vector3 minimap = GameObject.FindWithTag(Tags.Minimap).transform.localPosition;
        return state + string.Format(CultureInfo.InvariantCulture, ", inventory oil {0} potion {1} coin {2} note {3}, torch fuel {4:F2}, health {5:F2}, minimap {6:F0} degrees down",
            items[0], items[1], items[2], items[3], GameObject.FindWithTag(Tags.PlayerTorch).GetComponent<TorchFuel>().Fuel,
            player.GetComponent<PlayerGameController>().Health, Mathf.Rad2Deg * Math.Atan2(-minimap.y, minimap.z));
    }
}
