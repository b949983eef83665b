/*
 * Drives the game from text: Main builds the scene through Start, then passes each line of
 * standard input to Command until input ends. Command splits a line into words and hands them to
 * Run, which either sets Input fields and advances Host by FrameLength, or calls the Menu found in
 * the scene. The screen command prints the listing from Screen, with Point giving positions
 * relative to the camera. Run and Screen look up objects that Scene.Build creates, so Start runs
 * first.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs one frame so that everything starts, then takes the player's
/// commands from standard input, one a line, each running at least one frame.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds passed to each Host.Frame call.
    /// </summary>
    public const float FrameLength = 0.05f;

    public static void Main()
    {
        Start();
        string line;
        // ReadLine returns null at the end of input, which ends the loop.
        while ((line = System.Console.ReadLine()) != null)
            Command(line, System.Console.Out);
    }

    public static void Start()
    {
        Host.Clear();
        Scene.Build();
        Host.Frame(FrameLength);
    }

    /// <summary>
    /// Runs one command; an exception is printed, as Unity logs it, and the game goes on.
    /// </summary>
    public static void Command(string line, TextWriter output)
    {
        // RemoveEmptyEntries drops the empty words left by repeated spaces, so a blank or
        // all-space line gives no words and is skipped.
        string[] words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            // A missing argument throws IndexOutOfRangeException and a bad number throws
            // FormatException; both are printed here.
            Run(words, output);
        }
        catch (System.Exception e)
        {
            output.WriteLine(e);
        }
    }

    static void Run(string[] words, TextWriter output)
    {
        // Looked up again for each command; if no Menu exists this is null, and newgame, save or
        // load then throw, which Command prints.
        Menu menu = Object.FindObjectOfType<Menu>();
        switch (words[0])
        {
            case "click":
            case "rightclick":
            case "move":
                // Screen coordinates, x then y, with z left at 0.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                // The second argument is 0 for click, 1 for rightclick and -1 for move.
                Host.Frame(FrameLength, words[0] == "click" ? 0 : words[0] == "rightclick" ? 1 : -1);
                break;
            case "scroll":
                Input.mouseScrollDelta = new Vector2(0, float.Parse(words[1]));
                Host.Frame(FrameLength);
                break;
            case "key":
                // The key name is matched case-insensitively, so "escape" gives KeyCode.Escape; an
                // unknown name throws ArgumentException.
                Host.Frame(FrameLength, -1, System.Enum.Parse<KeyCode>(words[1], true));
                break;
            case "wait":
                // The bound is parsed again on every pass; for example, wait 0.12 runs frames at t
                // = 0, 0.05 and 0.1, which is three frames.
                for (float t = 0; t < float.Parse(words[1]); t += FrameLength)
                    Host.Frame(FrameLength);
                break;
            case "newgame":
                // The difficulty defaults to 0 when omitted; Statistics treats 3 as the realistic
                // costs.
                menu.NewGame(words.Length > 1 ? int.Parse(words[1]) : 0);
                Host.Frame(FrameLength);
                break;
            case "save":
                menu.Save(words[1]);
                Host.Frame(FrameLength);
                break;
            case "load":
                menu.Load(words[1]);
                Host.Frame(FrameLength);
                break;
            case "screen":
                // A frame runs before the listing is printed.
                Host.Frame(FrameLength);
                Screen(output);
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Prints each active TextMesh, SpriteRenderer, UIButton and building.
    /// </summary>
    static void Screen(TextWriter output)
    {
        foreach (TextMesh text in Object.FindObjectsOfType<TextMesh>())
            output.WriteLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " | "));
        foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
            output.WriteLine("sprite " + sprite.gameObject.name + ": " + (sprite.sprite == null ? "none" : sprite.sprite.name));
        foreach (UIButton button in Object.FindObjectsOfType<UIButton>())
            output.WriteLine("button " + button.action + " at " + Point(button.transform.position));
        foreach (Building building in Object.FindObjectsOfType<Building>())
            output.WriteLine("building " + building.gameObject.name + " at " + Point(building.transform.position));
    }

    /// <summary>
    /// Gives the x and z offsets from the camera, rounded, because the camera looks straight down;
    /// for example, world (36, 45, -20) with the camera at (0, 50, 0) prints "36 -20".
    /// </summary>
    static string Point(Vector3 world)
    {
        Vector3 camera = Camera.main.transform.position;
        return Mathf.RoundToInt(world.x - camera.x) + " " + Mathf.RoundToInt(world.z - camera.z);
    }
}
