/*
 * Runs the game without a window: the constructor sets the data path and quality, loads scene 0
 * and plays one empty frame, then Run passes each input line to Execute, which turns a command
 * into frames of keys, typed text or mouse motion, or into messages. Every frame goes through
 * Frame, which sets Input and steps the engine by 1/60 s, and does nothing once Engine.quit is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part, which Unity does for the game: loads scene 0 on the stand-in engine and plays
/// frames of 1/60 s from a player's commands, one a line.
/// </summary>
public class Host
{
    private const float frameTime = 1f / 60f;
    private static readonly KeyCode[] noKeys = new KeyCode[0];

    public Host(int qualityLevel, float aspect, string dataPath)
    {
        Application.dataPath = dataPath;
        // Both are set before LoadScene, so scripts that read the data path or quality while the
        // scene loads see these values.
        QualitySettings.SetQualityLevel(qualityLevel);
        Engine.RegisterScene(0, () => Scene0.Build(aspect));
        Engine.LoadScene(0);
        // The first frame runs before the player can act, as in Unity.
        Frame(noKeys);
    }

    /// <summary>Runs commands until the input ends or the game quits.</summary>
    public void Run(TextReader input)
    {
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
        {
            try
            {
                Execute(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only these three are caught: "wait" with no number indexes past words, an
                // unknown key name fails Enum.Parse, and a bad number fails float.Parse; any other
                // exception ends Run.
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    private void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The line after its command word, with inner spaces kept: "click  Menu Parent " gives
        // "Menu Parent".
        string rest = line.TrimStart().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                Frames(Seconds(words[1]), noKeys);
                break;
            case "press":
                Frame(Keys(words[1]));
                break;
            case "hold":
                // "hold W 0.5" holds W for 30 frames; the key comes before the time.
                Frames(Seconds(words[2]), Keys(words[1]));
                break;
            case "type":
                // One frame per character, so "type AB C" plays four frames, the space included.
                foreach (char typed in rest)
                {
                    Frame(noKeys, typed.ToString());
                }
                break;
            case "look":
                Frame(noKeys, "", Number(words[1]), Number(words[2]));
                break;
            case "click":
                GameObject target = GameObject.Find(rest);
                if (target == null)
                {
                    throw new ArgumentException(rest);
                }
                // Enter comes before down, as a pointer arriving and then pressing would, and
                // MenuButton highlights on the first.
                target.SendMessage("OnMouseEnter");
                target.SendMessage("OnMouseDown");
                Frame(noKeys);
                break;
            case "focus":
                Engine.SendMessageToAll("OnApplicationFocus", words[1] == "1");
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    private static void Frames(int count, KeyCode[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            Frame(keys);
        }
    }

    private static void Frame(IEnumerable<KeyCode> keys, string text = "", float mouseX = 0f, float mouseY = 0f)
    {
        // Once the game quits, the remaining frames of a wait or hold run nothing.
        if (Engine.quit)
        {
            return;
        }
        Input.SetFrame(keys, text, mouseX, mouseY);
        Engine.Step(frameTime);
    }

    private static void Show()
    {
        Transform player = GameObject.Find("Player").transform;
        Camera camera = Camera.main;
        // Pitch as signed degrees; adding 0 turns a rounded -0 into 0.
        double pitch = Math.Round(camera.transform.localRotation.eulerAngles.x, 1);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "player {0} yaw {1:F1} pitch {2:F1} fov {3:F1} cursor {4} {5} fader {6:F2}",
            player.position, player.eulerAngles.y, (pitch > 180.0 ? pitch - 360.0 : pitch) + 0.0, camera.fieldOfView,
            Cursor.visible ? "visible" : "hidden", Cursor.lockState,
            GameObject.Find("Game Manager").GetComponent<Menus>().whiteFullscreenFader.color.a));
    }

    /// <summary>
    /// Seconds to whole frames: 0.5 / (1/60) = 30, and 0.01 gives 0.6, which rounds to 1.
    /// </summary>
    private static int Seconds(string text) => (int)Math.Round(Number(text) / frameTime);
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>A KeyCode name, or several joined by +, held together.</summary>
    private static KeyCode[] Keys(string names) => Array.ConvertAll(names.Split('+'), Enum.Parse<KeyCode>);
}
