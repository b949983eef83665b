using System.IO;
using UnityEngine;
using Xunit;

// The engine's scene is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scene as a player does, through its commands.
/// </summary>
public static class Play
{
    public static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
            Program.Command(command, output);
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    /// <summary>
    /// A new game on the seed-1 village, with no shake left over from an earlier game's refused
    /// click (the shake is static, as in Unity).
    /// </summary>
    public static void NewGame(int difficulty = 0)
    {
        CameraMovement.ShakeScreen(0);
        Program.Start();
        Random.InitState(1);
        Do("newgame " + difficulty);
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
