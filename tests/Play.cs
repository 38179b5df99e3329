using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests play one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started as the README starts it, with a save folder of its own, played from a
/// player's commands; output holds what the start printed, Run returns what the commands did.
/// </summary>
internal sealed class Play
{
    public const string NewGame = "click Start/Resume\nwait 2.6\n";
    public const string OpenTutorialConsole = "press Mouse0\nwait 0.7\n";
    public const string SolveTutorial = OpenTutorialConsole + "type cipher\npress Return\nwait 5\n";
    // From the begin position, 1.8 units on, the steganography console is in reach.
    public const string OpenSecondConsole = "hold W 0.6\npress Mouse0\nwait 0.7\n";

    public readonly string dataPath;
    public readonly string output;
    private Host host;

    public Play(string dataPath = null, int qualityLevel = 0, float aspect = 16f / 9f)
    {
        this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Game_Data");
        output = Capture(() => host = new Host(qualityLevel, aspect, this.dataPath));
    }

    public string SaveFile => Path.Combine(dataPath, "..", "Saves", "main.save");

    public string Run(string commands)
    {
        return Capture(() => host.Run(new StringReader(commands)));
    }

    public static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        Console.SetOut(written);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return written.ToString();
    }
}
