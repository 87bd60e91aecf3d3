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
        Input.SetJoystickNames(joysticks);
        Script.Load(level);
    }
}
