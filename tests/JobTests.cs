/*
 * Plays scene 0 through a Play session, feeding it scripted lines such as click, press, hold,
 * type, look and wait, and then checks objects looked up by name and the text the run printed.
 * Every test builds its own Play before touching the static helpers. Those helpers run a fresh
 * lookup on each read, so after a scene reload they return the new scene's objects. Many asserts
 * search the printed output for lines like "sound: ..." or "Save Percentage: ...", so they depend
 * on the game logging exactly those strings. Wait lengths are chosen to fall between the moments
 * the asserts need to tell apart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, played through scene 0 as a player plays it.</summary>
public class JobTests
{
    private static Menus Menus => Play.Find<Menus>("Game Manager");
    private static SaveManager SaveManager => Play.Find<SaveManager>("Game Manager");
    private static Transform Player => GameObject.Find("Player").transform;
    /// <summary>
    /// Read on each access, so after a Run it gives the fader's alpha as of the last frame that
    /// ran.
    /// </summary>
    private static float FaderAlpha => Menus.whiteFullscreenFader.color.a;
    // What a console's text shows: its blank and never-typed slots show as nothing.
    private static string Shown(string name) => Play.Find<TextMeshPro>(name).text.TrimEnd(' ', '\0');

    [Fact]
    public void MenuAtStartFadesInFromWhiteWithTheLogoRewritingOneLetterEachHalfSecond()
    {
        Play play = new Play();
        Assert.True(Menus.menuIsActive);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.InRange(FaderAlpha, 0.99f, 1f);
        string output = play.Run("wait 1");
        // Half faded after one second fits a fade lasting about two seconds, and after the further
        // 2.2 s (3.2 s in all) it must be exactly 0.
        Assert.InRange(FaderAlpha, 0.48f, 0.51f);
        output += play.Run("wait 2.2");
        Assert.Equal(0f, FaderAlpha);

        // 17 is the length of the "Enciphered Logo: " prefix, so each entry is just the logged
        // logo string.
        string[] logos = output.Split('\n').Where(l => l.StartsWith("Enciphered Logo: ")).Select(l => l.Substring(17).TrimEnd()).ToArray();
        // Over 3.2 s a rewrite every half second gives six lines (3.2 / 0.5 = 6.4, rounded down).
        Assert.Equal(6, logos.Length);
        string previous = "<mspace=17.3em>DSAVNK";
        for (int i = 0; i < 6; i++)
        {
            Assert.Matches("^<mspace=17.3em>[A-Z]{6}$", logos[i]);
            // The "<mspace=17.3em>" tag is 15 characters long, so letter i sits at index 15 + i.
            // Rewrite i may change only that letter, and everything else must match the previous
            // logo.
            Assert.Equal(previous.Remove(15 + i, 1), logos[i].Remove(15 + i, 1));
            previous = logos[i];
        }
    }

    [Fact]
    public void StartFadesToWhiteThenPlacesThePlayerAtTheBeginPositionAndBecomesResume()
    {
        Play play = new Play();
        string output = play.Run("click Start/Resume\nwait 2.4");
        // At 2.4 s the screen is fully white but the player has not moved yet; the jump to the
        // begin position comes within the next 0.2 s.
        Assert.Equal(41.76f, Player.position.x, 2);
        Assert.Equal(1f, FaderAlpha);
        output += play.Run("wait 0.2");
        Assert.Equal(89.42f, Player.position.x, 2);
        Assert.Equal(-4.99f, Player.position.z, 2);
        Assert.Equal(270f, Player.eulerAngles.y, 1);
        Assert.False(Menus.menuIsActive);
        Assert.True(Menus.gameHasStarted);
        Assert.Contains("Start/Resume: RESUME", output);
        // Beyond its label reading RESUME, the button's own type switches, so later clicks act as
        // Resume.
        Assert.Equal(MenuButton.ButtonType.Resume, Play.Find<MenuButton>("Start/Resume").thisButtonType);
    }

    [Fact]
    public void EscapeOpensTheOverlayAndEscapeOrResumeClosesIt()
    {
        Play play = new Play();
        play.Run(Play.NewGame + "press Escape\nwait 0.5");
        PlayerMovement player = Play.Find<PlayerMovement>("Player");
        Assert.True(Menus.menuIsActive);
        Assert.True(player.gameIsPaused);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // The pause overlay turns on depth of field with aperture 20 and, after 0.5 s, has faded
        // the white background in to alpha 0.55.
        Assert.True(Menus.postPro.depthOfField.enabled);
        Assert.Equal(20f, Menus.postPro.depthOfField.settings.aperture);
        Assert.Equal(0.55f, Menus.whiteBackground.color.a, 3);

        play.Run("press Escape\nwait 0.5");
        Assert.False(Menus.menuIsActive);
        Assert.False(player.gameIsPaused);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(0f, Menus.whiteBackground.color.a);

        // No wait comes after the click, so clicking Resume must close the menu within the same
        // run.
        play.Run("press Escape\nclick Start/Resume");
        Assert.False(Menus.menuIsActive);
        Assert.False(player.gameIsPaused);
    }

    [Fact]
    public void OptionsSwapsTheMenuScreensAndEscapeSwapsBackAndSaves()
    {
        Play play = new Play();
        play.Run("click Options\nwait 0.5");
        Assert.Equal(Menus.MenuState.OptionsMenu, Menus.currentMenuState);
        // The screens are swapped by scaling their parents to 0 and 1 rather than by hiding them.
        Assert.Equal(0f, GameObject.Find("Menu Parent").transform.localScale.x);
        Assert.Equal(1f, GameObject.Find("Options Parent").transform.localScale.x);

        // The save is deleted first, so its existence afterwards proves that leaving Options with
        // Escape wrote it.
        File.Delete(play.SaveFile);
        play.Run("press Escape\nwait 0.5");
        Assert.Equal(Menus.MenuState.MainMenu, Menus.currentMenuState);
        Assert.Equal(1f, GameObject.Find("Menu Parent").transform.localScale.x);
        Assert.Equal(0f, GameObject.Find("Options Parent").transform.localScale.x);
        Assert.True(File.Exists(play.SaveFile));
    }

    [Fact]
    public void ExitFadesToWhiteAndTheMusicOutThenQuits()
    {
        Play play = new Play();
        string output = play.Run("click Exit\nwait 0.7");
        // At 0.7 s the fade and the music fade-out are complete, but the quit has not happened
        // yet.
        Assert.DoesNotContain("quit", output);
        Assert.Equal(1f, FaderAlpha);
        Assert.Equal(0f, Play.Find<AudioManager>("Audio Manager").musicSource.volume);
        output = play.Run("wait 0.1\nshow");
        // Application.Quit logs "quit" and sets Engine.quit, and this run's whole output is that
        // single line.
        Assert.Equal("quit" + Environment.NewLine, output);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ResetDeletesTheSaveAndReloadsSceneZeroAsANewGame()
    {
        Play play = new Play();
        play.Run(Play.NewGame + Play.SolveTutorial);
        Assert.Equal(1, SaveManager.tutorialPuzzlesComplete[0]);

        string output = play.Run("press Escape\nclick Options\nclick Reset\nwait 1.2");
        Assert.False(File.Exists(play.SaveFile));
        // At 1.2 s the save is already gone but no reload has happened; the reload comes within
        // the next 0.2 s.
        Assert.DoesNotContain("load scene", output);
        output = play.Run("wait 0.2");
        Assert.Contains("load scene 0", output);
        Assert.Equal(0, SaveManager.tutorialPuzzlesComplete[0]);
        Assert.Equal("START", Play.Find<TextMeshPro>("Start/Resume").text);
        // The freshly loaded scene writes a new save on its own, just as a first run does.
        Assert.True(File.Exists(play.SaveFile));
    }

    [Fact]
    public void KeysWalkAndSprintWithFootstepsMouseTurnsAndPitchesRightMouseZoomsAndAWallSlows()
    {
        Play play = new Play();
        play.Run(Play.NewGame);
        Camera camera = Camera.main;

        // The tutorial room's back wall is 1.1 behind the begin position, at foot level.
        play.Run("hold S 0.25");
        // At 270 degrees of yaw, forward points along -x, so holding S moves the player toward +x
        // from 89.42.
        Assert.InRange(Player.position.x, 89.5f, 89.9f);
        string output = play.Run("hold UpArrow 1");
        // One second of walking covers about 3 units and plays two footsteps.
        Assert.InRange(Player.position.x, 86.6f, 86.9f);
        Assert.Equal(2, Regex.Matches(output, "sound: Footstep").Count);
        output = play.Run("hold LeftShift+W 1");
        // One second of sprinting covers about 6.6 units, roughly twice the walking distance, and
        // plays four footsteps.
        Assert.InRange(Player.position.x, 80.0f, 80.3f);
        Assert.Equal(4, Regex.Matches(output, "sound: Footstep").Count);

        play.Run("look 100 0");
        // 100 units of mouse X turn the yaw from 270 to 315 degrees.
        Assert.Equal(315f, Player.eulerAngles.y, 1);
        play.Run("look 0 -500");
        Assert.Equal(90f, camera.transform.localRotation.eulerAngles.x, 1);
        play.Run("look 0 1000");
        // Pitch is clamped: -500 stops at 90 (down), and 1000 stops at -90, which eulerAngles
        // reports as 270 because the Wrap step adds 360 to negative angles.
        Assert.Equal(270f, camera.transform.localRotation.eulerAngles.x, 1);

        play.Run("hold Mouse1 0.5");
        Assert.Equal(35f, camera.fieldOfView);
        // Zoom applies to both cameras; half a second after releasing the button the field of view
        // is back at 65.
        Assert.Equal(35f, Play.Find<Camera>("Text Camera").fieldOfView);
        play.Run("wait 0.5");
        Assert.Equal(65f, camera.fieldOfView);
    }

    [Fact]
    public void ClickOpensTheConsoleInReachAndRightClickEscapeOrEmptyEnterCloseIt()
    {
        Play play = new Play();
        play.Run(Play.NewGame);
        Transform camera = Camera.main.transform;
        Vector3 eye = camera.position;
        string output = play.Run(Play.OpenTutorialConsole);
        Assert.Contains("sound: Console Open", output);
        Assert.True(Play.Find<PlayerMovement>("Player").focusLocked);
        // With the console open, the camera moves to the console's focus point.
        Assert.Equal(GameObject.Find("Tutorial Console Focus Point").transform.position.x, camera.position.x, 3);

        foreach (string close in new[] { "Mouse1", "Escape", "Return" })
        {
            // Mouse1 closes the console opened just above; the Escape and Return rounds reopen it
            // first, and Return with nothing typed counts as a close.
            output = play.Run((close == "Mouse1" ? "" : Play.OpenTutorialConsole) + "press " + close + "\nwait 1");
            Assert.Contains("sound: Console Close", output);
            Assert.False(Play.Find<PlayerMovement>("Player").focusLocked);
            Assert.Equal(eye.x, camera.position.x, 3);
            // Escape that closes a console must not also open the pause menu.
            Assert.False(Menus.menuIsActive);
        }
    }

    [Fact]
    public void TypingShowsUpperCaseRefusesSpacesErasesFasterWhenHeldAndBlinksTheCaret()
    {
        Play play = new Play();
        play.Run(Play.NewGame + Play.OpenTutorialConsole);
        play.Run("type a1-b c?xyz");
        // Letters are upper-cased, the space is dropped, and digits and punctuation are kept.
        Assert.Equal("A1-BC?XYZ", Shown("Tutorial Console Text"));
        play.Run("press Delete");
        Assert.Equal("A1-BC?XY", Shown("Tutorial Console Text"));
        play.Run("hold Backspace 0.3");
        // Holding Backspace for 0.3 s erases only one letter, since key repeat has not started
        // yet.
        Assert.Equal("A1-BC?X", Shown("Tutorial Console Text"));
        play.Run("wait 0.1\nhold Backspace 0.6");
        // A 0.6 s hold repeats fast enough to erase at least five of the seven letters left.
        Assert.InRange(Shown("Tutorial Console Text").Length, 0, 2);

        Renderer caret = Play.Find<Renderer>("Tutorial Console I-Beam");
        int blinks = 0;
        for (int frame = 0; frame < 60; frame++)
        {
            bool shown = caret.enabled;
            play.Run("wait 0.0167");
            blinks += shown == caret.enabled ? 0 : 1;
        }
        // About one second of frames (60 × 0.0167) should show three or four caret changes.
        Assert.InRange(blinks, 3, 4);
    }

    [Fact]
    public void HintShowsTheHintTextForSevenSecondsThenFades()
    {
        Play play = new Play();
        play.Run(Play.NewGame + Play.OpenTutorialConsole + "type hint\npress Return\nwait 3");
        TextMeshPro hint = Play.Find<TextMeshPro>("Tutorial Console Hint");
        // Entering "hint" closes the console and shows the hint at full alpha. At 7.5 s the hint
        // is mid-fade, and by 9.5 s it is gone.
        Assert.Equal(1f, hint.color.a, 3);
        Assert.False(Play.Find<PlayerMovement>("Player").focusLocked);
        play.Run("wait 4.5");
        Assert.InRange(hint.color.a, 0.1f, 0.9f);
        play.Run("wait 2");
        Assert.Equal(0f, hint.color.a);
    }

    [Fact]
    public void WrongPasswordShakesTheLogoPlaysTheWrongSoundClearsAndCloses()
    {
        Play play = new Play();
        string output = play.Run(Play.NewGame + Play.OpenTutorialConsole + "type secret\npress Return\nwait 1.35");
        Assert.Contains("sound: Wrong Guess", output);
        // At 1.35 s the logo is still off its rest position because of the shake.
        Assert.NotEqual(0f, GameObject.Find("Tutorial Console Logo").transform.localPosition.x);
        output = play.Run("wait 1.5");
        // By 2.85 s the typed text is cleared and the console has closed without recording the
        // puzzle.
        Assert.Equal("", Play.Find<TextMeshPro>("Tutorial Console Text").text);
        Assert.Contains("sound: Console Close", output);
        Assert.False(Play.Find<PlayerMovement>("Player").focusLocked);
        Assert.Equal(0, SaveManager.tutorialPuzzlesComplete[0]);
    }

    [Fact]
    public void CorrectPasswordRecordsThePuzzleShattersTheLogoAndLocksTheConsole()
    {
        Play play = new Play();
        string output = play.Run(Play.NewGame + Play.OpenTutorialConsole + "type cipher\npress Return\nwait 2.7");
        Assert.Equal(1, SaveManager.tutorialPuzzlesComplete[0]);
        Assert.Contains("sound: Puzzle Complete", output);
        // Solving bursts 150 particles, hides the whole logo and shows shards that move outward
        // (shard 3 toward +x) and fade.
        Assert.Equal(150, Play.Find<ParticleSystem>("Tutorial Console Particles").particleCount);
        Assert.False(Play.Find<Renderer>("Tutorial Console Logo").enabled);
        Renderer shard = Play.Find<Renderer>("Tutorial Console Logo Shard 3");
        Assert.True(shard.enabled);
        Assert.True(shard.transform.localPosition.x > 0.05f);
        Assert.True(shard.material.color.a < 1f);

        output = play.Run("wait 3\npress Mouse0\nwait 1");
        Assert.False(shard.enabled);
        // After the shards are gone, clicking the solved console does not open it again, and its
        // text stays as the answer.
        Assert.DoesNotContain("Console Open", output);
        Assert.Equal("CIPHER", Shown("Tutorial Console Text"));
    }

    [Fact]
    public void SolvedPuzzlesUpdateTheLabelAndPercentageFlashTheSaveIconAndOpenDoors()
    {
        Play play = new Play();
        float doorClosed = GameObject.Find("Tutorial Room Door").transform.position.y;
        string output = play.Run(Play.NewGame + Play.SolveTutorial);
        // Completing one puzzle is logged as 2 percent, both in game and on the start menu.
        Assert.Contains("Save Percentage: 002%", output);
        Assert.Contains("Save Percentage (Start Menu): 002%", output);
        Assert.True(Play.Find<Renderer>("Save Icon").sharedMaterial.GetColor("_Color").a > 0f);
        // The tutorial door rises 3 units while the next room's door stays shut.
        Assert.Equal(doorClosed + 3f, GameObject.Find("Tutorial Room Door").transform.position.y, 3);
        Assert.Equal(doorClosed, GameObject.Find("Transposition Room Door").transform.position.y, 3);

        // A second solve raises the logged percentage to 5.
        output = play.Run(Play.OpenSecondConsole + "type hidden\npress Return\nwait 5");
        Assert.Contains("Puzzles Complete - Steganography: 1 8", output);
        Assert.Contains("Save Percentage: 005%", output);
    }

    [Fact]
    public void SaveIsWrittenOnFirstRunAndALaterStartLoadsIt()
    {
        Play first = new Play();
        Assert.True(File.Exists(first.SaveFile));
        // This test enters "concealed" where another test enters "hidden", and both solve the
        // steganography console.
        first.Run(Play.NewGame + Play.SolveTutorial + Play.OpenSecondConsole + "type concealed\npress Return\nwait 5");

        // A second session on the same data folder loads what the first session saved.
        Play second = new Play(first.dataPath);
        Assert.Contains("Puzzles Complete - Steganography: 1 8", second.output);
        Assert.Contains("Save Percentage (Start Menu): 005%", second.output);
        Assert.Contains("Start/Resume: RESUME", second.output);
        Assert.Equal("CIPHER", Play.Find<TextMeshPro>("Tutorial Console Text").text);
        Assert.Equal("CONCEALED", Play.Find<TextMeshPro>("Steganography Console Text").text);
        Assert.True(Play.Find<Renderer>("Steganography Console Password Box").enabled);
        Assert.False(Play.Find<Renderer>("Steganography Console Logo").enabled);

        second.Run(Play.NewGame);
        // A new game started with a save present begins at x 87.42, 2 units short of a fresh
        // game's 89.42.
        Assert.Equal(87.42f, Player.position.x, 2);
        // The credits door serves as the closed-height reference: the tutorial door stands 3 units
        // above it, so it has opened.
        Assert.Equal(GameObject.Find("Credits Room Door").transform.position.y + 3f, GameObject.Find("Tutorial Room Door").transform.position.y, 3);
    }

    [Fact]
    public void TutorialTitlesHighlightOneColumnAtATimeSimpleOrMechanical()
    {
        Play play = new Play();
        Func<string, bool> shown = name => Play.Find<Renderer>(name).enabled;
        play.Run("wait 1.15");
        // At 1.15 s the mono title highlights column 1 only, and the mechanical title is still
        // idle with its disc at -2.84.
        Assert.True(shown("Mono Title Plaintext 1") && shown("Mono Title Keytext 1") && shown("Mono Title Ciphertext 1"));
        Assert.False(shown("Mono Title Plaintext 0"));
        Assert.Equal(-2.84f, GameObject.Find("Mechanical Title Scrambler Disc").transform.localPosition.x, 3);
        Assert.False(shown("Mechanical Title Plaintext 0"));

        play.Run("wait 0.3");
        Assert.True(shown("Mechanical Title Plaintext 0") && shown("Mechanical Title Keywordtext 0") && shown("Mechanical Title Scrambler Wires 0"));
        // At 1.45 s the mechanical title's column 0 lights up and its scrambler texture has
        // scrolled to about 0.038.
        Assert.InRange(Play.Find<MonoTitleAnimation>("Mechanical Title").scramblerTextTexture.mainTextureOffset.x, 0.038f, 0.039f);
        play.Run("wait 1.7");
        Assert.False(shown("Mechanical Title Plaintext 0") || shown("Mechanical Title Scrambler Wires 0"));
        // At 3.15 s the mechanical column is dark again and the mono title has moved on to column
        // 2.
        Assert.True(shown("Mono Title Plaintext 2"));
    }

    [Fact]
    public void SetBrightnessFeedsTheMaterialTheCameraImageIsBlittedThrough()
    {
        Play play = new Play();
        PostProcessBrightnessControl control = Play.Find<PostProcessBrightnessControl>("Player Camera");
        control.SetBrightness(0.4f);
        play.Run("wait 0.1");
        Assert.Equal(0.4f, control.brightnessPostProcessMaterial.GetFloat("_Brightness"));
        // Engine.Step gives each camera a new activeTexture every frame and passes it to
        // OnRenderImage as the destination, so its blitMaterial shows what the latest frame's blit
        // used.
        Assert.Same(control.brightnessPostProcessMaterial, Camera.main.activeTexture.blitMaterial);
    }

    [Fact]
    public void RandomTextPrintsTenLinesOfEighteenCapitals()
    {
        Play play = new Play();
        // Scene 0's startup output must contain exactly ten lines of 18 capitals.
        Assert.Equal(10, Regex.Matches(play.output, "^[A-Z]{18}$", RegexOptions.Multiline).Count);
    }

    [Fact]
    public void TriptychStripsAddUpToThePlaintextBrokenEverySixteenLetters()
    {
        Play play = new Play();
        // The 18-letter lines from the random text cannot match 1 to 16 capitals, so only the
        // strip lines are collected: three strips, each broken into a 16-letter line and its
        // remainder.
        string[] lines = Regex.Matches(play.output, "^[A-Z]{1,16}$", RegexOptions.Multiline).Select(m => m.Value).ToArray();
        Assert.Equal(6, lines.Length);
        Assert.Equal(16, lines[0].Length);
        string plaintext = Play.Find<Triptych>("Triptych").plaintext;
        for (int i = 0; i < plaintext.Length; i++)
        {
            int sum = 0;
            for (int strip = 0; strip < 3; strip++)
            {
                // Letters count A as 1 through Z as 26 (char minus 64). For example, three strips
                // reading C, A and B sum to 3 + 1 + 2 = 6, which must match F (6). Z gives 26,
                // which is 0 modulo 26.
                sum += (lines[2 * strip] + lines[2 * strip + 1])[i] - 64;
            }
            Assert.Equal((plaintext[i] - 64) % 26, sum % 26);
        }
    }
}
