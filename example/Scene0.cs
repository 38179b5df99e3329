/*
 * Builds scene 0 in one pass: the player with its camera and save display, the audio and game
 * managers, eight room doors, six progress texts, the main and options menus, two puzzle consoles
 * and two title animations. Every object comes from Make, which adds the listed components,
 * parents the object and sets its local position; Text, Button, Row and PuzzleConsole are shapes
 * built on Make, and script fields are filled right after each AddComponent. The game's scripts
 * find objects by these names, so a renamed object can go unfound.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Scene 0, built in code on the stand-in engine: every object the game's scripts find by name or
/// take by child index. Art and sounds are blank placeholders: materials without textures and
/// clips without samples.
/// </summary>
public static class Scene0
{
    /// <summary>
    /// The consoles' layer. The player's mask 1 &lt;&lt; 8 = 256 has only this bit set, and
    /// Physics.Raycast tests a box only where its layer's bit is in the mask, so a ray with that
    /// mask passes over every box not on this layer.
    /// </summary>
    private const int highlightLayer = 8;

    public static void Build(float aspect)
    {
        GameObject player = Make("Player", null, Vector3.zero, typeof(Rigidbody));
        PlayerMovement playerMovement = player.AddComponent<PlayerMovement>();
        playerMovement.moveSpeed = 3f;
        playerMovement.mouseSensitivity = 1f;
        playerMovement.mouseHighlightLayer = 1 << highlightLayer;
        // A child of the player, so it moves and turns with it; the MainCamera tag is what
        // Camera.main looks for, and Host's show reads pitch and field of view from it.
        GameObject playerCamera = Make("Player Camera", player.transform, Vector3.zero, typeof(RectTransform), typeof(Camera));
        playerCamera.tag = "MainCamera";
        playerCamera.GetComponent<Camera>().fieldOfView = 65f;
        playerCamera.GetComponent<Camera>().aspect = aspect;
        playerCamera.AddComponent<PostProcessBrightnessControl>().brightnessPostProcessMaterial = Blank("Brightness");
        Make("Text Camera", playerCamera.transform, Vector3.zero, typeof(Camera)).GetComponent<Camera>().fieldOfView = 65f;
        Make("Save Icon", playerCamera.transform, new Vector3(0.3f, -0.2f, 0.5f), typeof(Renderer), typeof(SaveIconAnimation));
        Text("Save Percentage", playerCamera.transform, new Vector3(0.25f, -0.2f, 0.5f));

        GameObject audio = Make("Audio Manager", null, Vector3.zero);
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        // Two sources on one object: AudioManager loops the song on the first and plays one-shot
        // sounds on the second, each with its own volume.
        audioManager.musicSource = audio.AddComponent<AudioSource>();
        audioManager.soundSource = audio.AddComponent<AudioSource>();
        // AudioManager.Start picks songs[saveManager.songIndex], so the saved index must be 0 or 1
        // for these two.
        audioManager.songs = new[] { Clip("Song 1"), Clip("Song 2") };
        audioManager.footStepSound = Clip("Footstep");
        audioManager.consoleOpenSound = Clip("Console Open");
        audioManager.consoleCloseSound = Clip("Console Close");
        audioManager.puzzleCompleteSound = Clip("Puzzle Complete");
        audioManager.wrongGuessSound = Clip("Wrong Guess");

        GameObject gameManager = Make("Game Manager", null, Vector3.zero, typeof(SaveManager));
        Menus menus = gameManager.AddComponent<Menus>();
        menus.whiteBackground = Blank("White Background");
        menus.whiteFullscreenFader = Blank("White Fullscreen Fader");
        menus.postPro = new PostProcessingProfile();
        menus.startGameAtMenu = true;

        string[] doors = { "Tutorial", "Transposition", "Mono", "Challenge", "Poly", "Mechanical", "Digital", "Credits" };
        for (int i = 0; i < doors.Length; i++)
        {
            // Doors are 4 apart along -x from 88: Tutorial at 88, Transposition at 84, Mono at 80,
            // through Credits at 60, all at the consoles' height. DoorAnimation keeps this
            // position as closed and raises the door 3 above it when opened.
            Make(doors[i] + " Room Door", null, new Vector3(88f - 4f * i, -4.323f, -4.99f), typeof(DoorAnimation));
        }
        string[] rooms = { "Steganography", "Transposition", "Monoalphabetic", "Polyalphabetic", "Mechanical", "Digital" };
        for (int i = 0; i < rooms.Length; i++)
        {
            Text("Puzzles Complete - " + rooms[i], null, new Vector3(86f - 4f * i, -3.5f, -5.9f));
        }
        // The tutorial room's back wall, at foot level behind the begin position.
        Make("Tutorial Room Back Wall", null, new Vector3(91f, -5.323f, -4.99f), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(1f, 0.5f, 4f);

        // The main menu, in view from the menu's camera position.
        Make("Cypher Logo", null, new Vector3(41.76f, -3.9f, -3.5f), typeof(Renderer));
        Text("Enciphered Logo", null, new Vector3(41.76f, -4.1f, -3.5f)).text = "<mspace=17.3em>DSAVNK";
        Text("Save Percentage (Start Menu)", null, new Vector3(41.9f, -4.3f, -3.5f));
        // Setting menuIsShown here makes this screen start at full scale with buttons that answer
        // clicks; Options Parent, left unset, starts at scale 0 and ignores clicks until the
        // Options button shows it.
        GameObject menuParent = Make("Menu Parent", null, new Vector3(41.76f, -4.4f, -3.5f), typeof(MenuScreenChangeAnimation));
        menuParent.GetComponent<MenuScreenChangeAnimation>().menuIsShown = true;
        // Rows 0, 1 and 2 sit 0.1 apart downward: START at 0, OPTIONS at -0.1 and EXIT at -0.2.
        Button("Start/Resume", menuParent, 0, MenuButton.ButtonType.Start, "START");
        Button("Options", menuParent, 1, MenuButton.ButtonType.Options, "OPTIONS");
        Button("Exit", menuParent, 2, MenuButton.ButtonType.Exit, "EXIT");
        GameObject optionsParent = Make("Options Parent", null, new Vector3(41.76f, -4.4f, -3.5f), typeof(MenuScreenChangeAnimation));
        Button("Reset", optionsParent, 0, MenuButton.ButtonType.Reset, "RESET");

        // The tutorial console is 0.8 ahead of the begin position; the second is ahead of the
        // saved start position, past the tutorial door.
        PuzzleConsole("Tutorial Console", new Vector3(88.6f, -4.323f, -4.99f), Screen.Room.Tutorial, 1, new[] { "CIPHER" }, "THE ANSWER IS WHAT THIS GAME IS ABOUT");
        // It is 2.2 along -x from the tutorial console at 88.6, so it lies between the Tutorial
        // door at 88 and the Transposition door at 84.
        PuzzleConsole("Steganography Console", new Vector3(86.4f, -4.323f, -4.99f), Screen.Room.Steganography, 1, new[] { "HIDDEN", "CONCEALED" }, "LOOK AT THE FIRST LETTER OF EACH LINE");

        // Each title sits at its room door's x: Mono at 80 like the Mono door, and Mechanical at
        // 68 like the Mechanical door.
        MonoTitleAnimation simpleTitle = Make("Mono Title", null, new Vector3(80f, -3f, -6f), typeof(MonoTitleAnimation)).GetComponent<MonoTitleAnimation>();
        simpleTitle.plaintext = Row("Mono Title Plaintext", simpleTitle.transform);
        simpleTitle.keytext = Row("Mono Title Keytext", simpleTitle.transform);
        simpleTitle.ciphertext = Row("Mono Title Ciphertext", simpleTitle.transform);
        MonoTitleAnimation mechanicalTitle = Make("Mechanical Title", null, new Vector3(68f, -3f, -6f), typeof(MonoTitleAnimation)).GetComponent<MonoTitleAnimation>();
        mechanicalTitle.plaintext = Row("Mechanical Title Plaintext", mechanicalTitle.transform);
        mechanicalTitle.keytext = Row("Mechanical Title Keytext", mechanicalTitle.transform);
        mechanicalTitle.keywordtext = Row("Mechanical Title Keywordtext", mechanicalTitle.transform);
        mechanicalTitle.ciphertext = Row("Mechanical Title Ciphertext", mechanicalTitle.transform);
        mechanicalTitle.scramblerWiresParent = Row("Mechanical Title Scrambler Wires", mechanicalTitle.transform);
        mechanicalTitle.scramblerDisc = Make("Mechanical Title Scrambler Disc", mechanicalTitle.transform, new Vector3(-2.6f, -6.54f, 0f), typeof(Renderer)).transform;
        mechanicalTitle.scramblerTextTexture = Blank("Scrambler Text");

        Make("Random Text", null, Vector3.zero, typeof(RandomText));
        Make("Triptych", null, Vector3.zero, typeof(Triptych)).GetComponent<Triptych>().plaintext = "MEETMEATTHECLOCKTOWERATMIDNIGHT";
    }

    /// <summary>A console with the ten children Screen takes by index, facing +x.</summary>
    private static void PuzzleConsole(string name, Vector3 position, Screen.Room room, int puzzleNumber, string[] passwords, string hint)
    {
        // Layer 8, set below, lets the player's highlight mask hit this box, which is 1 wide, 1
        // tall and 0.1 thick in the console's own space.
        GameObject console = Make(name, null, position, typeof(BoxCollider));
        // Turning -90 about y maps the console's local -z, where the focus point sits 0.45 out and
        // the password box 0.01 out, onto world +x: (0, 0, -1) becomes (1, 0, 0).
        console.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
        console.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
        console.layer = highlightLayer;
        Screen screen = console.AddComponent<Screen>();
        screen.consolePasswords = passwords;
        screen.thisRoom = room;
        screen.puzzleNumber = puzzleNumber;

        // Added in this order, the console's direct children are Logo Pivot, Password Box, Focus
        // Point, Border, Particles, Password Box Left, Password Box Right, Backdrop, Frame and
        // Hint, ten in all; inserting another one under the console shifts every later index.
        Transform logoPivot = Make(name + " Logo Pivot", console.transform, new Vector3(0f, 0.08f, -0.01f)).transform;
        Transform logo = Make(name + " Logo", logoPivot, new Vector3(0f, 0.080918f, 0f), typeof(Renderer)).transform;
        Transform shards = Make(name + " Logo Shards", logo, Vector3.zero, typeof(LogoShatterAnimation)).transform;
        for (int i = 0; i < 4; i++)
        {
            // Shard i sits at x -0.05 for even i and +0.05 for odd i, and at y -0.05 for i below
            // 2. LogoShatterAnimation scales these positions by up to 4, out to ±0.2.
            Make(name + " Logo Shard " + i, shards, new Vector3(i % 2 == 0 ? -0.05f : 0.05f, i < 2 ? -0.05f : 0.05f, 0f), typeof(Renderer)).GetComponent<Renderer>().enabled = false;
        }
        Make(name + " Line", logoPivot, Vector3.zero, typeof(Renderer));
        Transform passwordBox = Make(name + " Password Box", console.transform, new Vector3(0f, -0.353f, -0.01f), typeof(Renderer)).transform;
        passwordBox.GetComponent<Renderer>().enabled = false;
        Text(name + " Text", passwordBox, Vector3.zero);
        Make(name + " Box Fill", passwordBox, Vector3.zero, typeof(Renderer));
        Make(name + " I-Beam", passwordBox, Vector3.zero, typeof(Renderer)).GetComponent<Renderer>().enabled = false;
        // Where the camera glides to when the console opens, looking at its face.
        Make(name + " Focus Point", console.transform, new Vector3(0f, 0f, -0.45f));
        Make(name + " Border", console.transform, Vector3.zero, typeof(Renderer));
        Make(name + " Particles", console.transform, Vector3.zero, typeof(ParticleSystem));
        Make(name + " Password Box Left", console.transform, new Vector3(-0.0946f, -0.353f, -0.01f), typeof(Renderer)).GetComponent<Renderer>().enabled = false;
        Make(name + " Password Box Right", console.transform, new Vector3(0.0946f, -0.353f, -0.01f), typeof(Renderer)).GetComponent<Renderer>().enabled = false;
        Make(name + " Backdrop", console.transform, Vector3.zero, typeof(Renderer));
        Make(name + " Frame", console.transform, Vector3.zero, typeof(Renderer));
        TextMeshPro hintText = Text(name + " Hint", console.transform, new Vector3(0f, 0.6f, 0f));
        hintText.text = hint;
        // The same grey as a highlighted menu button, but with alpha 0, so the hint starts
        // invisible.
        hintText.color = new Color(0.713f, 0.713f, 0.713f, 0f);
    }

    private static void Button(string name, GameObject menu, int row, MenuButton.ButtonType type, string label)
    {
        // Row r sits 0.1 × r below the menu parent's origin.
        TextMeshPro text = Text(name, menu.transform, new Vector3(0f, -0.1f * row, 0f));
        text.text = label;
        text.gameObject.AddComponent<MenuButton>().thisButtonType = type;
    }

    /// <summary>A row of six letters, each a renderer shown only while highlighted.</summary>
    private static Transform Row(string name, Transform parent)
    {
        Transform row = Make(name, parent, Vector3.zero).transform;
        for (int i = 0; i < 6; i++)
        {
            // Letters are 0.24 apart, so the sixth is at x 1.2.
            Make(name + " " + i, row, new Vector3(0.24f * i, 0f, 0f), typeof(Renderer)).GetComponent<Renderer>().enabled = false;
        }
        return row;
    }

    private static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject made = new GameObject(name, components);
        // The parent is set before the local position, so the position is measured from the
        // parent; a null parent leaves the object at the root.
        made.transform.parent = parent;
        made.transform.localPosition = position;
        return made;
    }

    private static TextMeshPro Text(string name, Transform parent, Vector3 position)
    {
        return Make(name, parent, position, typeof(RectTransform), typeof(TextMeshPro)).GetComponent<TextMeshPro>();
    }

    private static Material Blank(string name)
    {
        return new Material { name = name };
    }

    private static AudioClip Clip(string name)
    {
        // Placeholders carry only a name, and the audio code writes clip names, so a sound shows
        // as "sound: Footstep".
        return new AudioClip { name = name };
    }
}
