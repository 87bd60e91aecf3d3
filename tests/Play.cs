using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's levels with the engine stand-in, as the start does.</summary>
public static class Play
{
    static Play()
    {
        Levels.Register();
    }

    public static void Load(string level, params string[] joysticks)
    {
        Engine.exceptions.Clear();
        Engine.quit = false;
        Input.Set("Fire1", false);
        Input.Set("Inventory", false);
        Input.SetJoystickNames(joysticks);
        Script.Load(level);
    }

    /// <summary>The Dungeon, without its prowlers unless asked for.</summary>
    public static Transform Dungeon(bool prowlers = false)
    {
        Load("Dungeon");
        if (!prowlers)
        {
            foreach (Prowler p in All<Prowler>())
                UnityEngine.Object.Destroy(p.gameObject);
            Script.Frame();
        }
        return GameObject.FindWithTag(Tags.Player).transform;
    }

    public static T[] All<T>()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public static T Tagged<T>(string tag)
    {
        return GameObject.FindWithTag(tag).GetComponentInChildren<T>();
    }

    /// <summary>Plays frames until the condition holds or the time is up.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0f; t < seconds && !condition(); t += Time.deltaTime)
            Script.Frame();
        return condition();
    }

    /// <summary>A script's private field, where the game shows no more than its effects.</summary>
    public static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>A script's private method, called as the game calls it; out values land in args.</summary>
    public static object Call(object target, string name, params object[] args)
    {
        return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
    }

    /// <summary>Sets a private static field: the Permutators that chests and locks share.</summary>
    public static void Static(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    /// <summary>What the game and the stand-in print meanwhile (sounds, animations).</summary>
    public static string Printed(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return text.ToString();
    }

    /// <summary>Steps between two cells over clear cells, four ways; -1 when unreachable.</summary>
    public static int Steps(Map map, Point from, Point to)
    {
        Dictionary<Point, int> steps = new Dictionary<Point, int> { { from, 0 } };
        Queue<Point> open = new Queue<Point>(new[] { from });
        Point[] ways = { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) };
        while (open.Count > 0)
        {
            Point p = open.Dequeue();
            foreach (Point next in ways.Select(w => p + w).Where(n => !steps.ContainsKey(n) && map.At(n).IsClear()))
            {
                steps[next] = steps[p] + 1;
                open.Enqueue(next);
            }
        }
        return steps.ContainsKey(to) ? steps[to] : -1;
    }

    public static void NoErrors()
    {
        Assert.Empty(Engine.exceptions);
    }
}
