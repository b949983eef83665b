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

    public static void NewGame(int difficulty = 0)
    {
        Program.Start();
        Random.InitState(1);
        Do("newgame " + difficulty);
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
