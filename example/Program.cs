using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Starts the game: arguments are the quality level (default 0) and the screen's aspect, as
/// 16:10 or 1.6 (default 16:9); the player's commands come from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int qualityLevel = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
        float aspect = 16f / 9f;
        if (args.Length > 1)
        {
            string[] sides = args[1].Split(':');
            aspect = sides.Length == 2 ? float.Parse(sides[0], CultureInfo.InvariantCulture) / float.Parse(sides[1], CultureInfo.InvariantCulture) : float.Parse(args[1], CultureInfo.InvariantCulture);
        }
        // The saves go to the Saves folder beside the data folder, under the working directory.
        new Host(qualityLevel, aspect, Path.Combine(Environment.CurrentDirectory, "Game_Data")).Run(Console.In);
    }
}
