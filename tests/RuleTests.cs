/*
 * Tests the game's rules by starting a fresh game through Play in every test, driving it with
 * commands or direct calls, and checking the console output, the static state and objects found by
 * name. Engine state is static, so each new Play replaces the scene that earlier lookups saw. The
 * Menus and SaveManager helpers therefore always read the latest game. The one test that changes
 * the static Steam flag puts it back in a finally block.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Resolved through GameObject.Find on every access, so after a second Play is built this
    /// returns the newer game's component.
    /// </summary>
    private static Menus Menus => Play.Find<Menus>("Game Manager");
    private static SaveManager SaveManager => Play.Find<SaveManager>("Game Manager");

    [Fact]
    public void QualityLevelSetsTheProfileAndSixteenByTenShiftsTheMenuTexts()
    {
        new Play(null, 0);
        Assert.True(Menus.postPro.motionBlur.enabled && Menus.postPro.antialiasing.enabled);
        ScreenSpaceReflectionModel.ReflectionSettings reflection = Menus.postPro.screenSpaceReflection.settings.reflection;
        Assert.Equal(ScreenSpaceReflectionModel.SSRReflectionBlendType.PhysicallyBased, reflection.blendType);
        // The tuple compares all three reflection settings exactly in one assertion.
        Assert.Equal((165f, 250, 3), (reflection.maxDistance, reflection.iterationCount, reflection.stepSize));
        float exitAtSixteenByNine = GameObject.Find("Exit").transform.position.x;
        float iconAtSixteenByNine = GameObject.Find("Save Icon").transform.position.x;

        // Quality level 1 at 16:10 is checked against the 16:9 positions recorded above, so only
        // the aspect shift is measured.
        Play reduced = new Play(null, 1, 16f / 10f);
        Assert.Contains("Running in reduced graphics mode.", reduced.output);
        Assert.False(Menus.postPro.motionBlur.enabled || Menus.postPro.antialiasing.enabled);
        reflection = Menus.postPro.screenSpaceReflection.settings.reflection;
        Assert.Equal(ScreenSpaceReflectionModel.SSRReflectionBlendType.Additive, reflection.blendType);
        Assert.Equal((110f, 160, 4), (reflection.maxDistance, reflection.iterationCount, reflection.stepSize));
        // Precision 4 compares to four decimal places, so float rounding in the 0.065 shift does
        // not fail the test.
        Assert.Equal(exitAtSixteenByNine + 0.065f, GameObject.Find("Exit").transform.position.x, 4);
        Assert.Equal(iconAtSixteenByNine + 0.055f, GameObject.Find("Save Icon").transform.position.x, 4);

        // For level 2, only the disabled motion blur and the zero reflection distance are checked.
        new Play(null, 2);
        Assert.False(Menus.postPro.motionBlur.enabled);
        Assert.Equal(0f, Menus.postPro.screenSpaceReflection.settings.reflection.maxDistance);
    }

    [Fact]
    public void WithoutStartGameAtMenuTheSceneOpensInPlayWithTheMenuHidden()
    {
        Play play = new Play();
        // Re-registers scene 0 with a builder that clears startGameAtMenu right after building it,
        // then reloads the scene.
        Engine.RegisterScene(0, () =>
        {
            Scene0.Build(16f / 9f);
            GameObject.Find("Game Manager").GetComponent<Menus>().startGameAtMenu = false;
        });
        Engine.LoadScene(0);
        play.Run("wait 0.1");
        Assert.False(Menus.menuIsActive);
        Assert.False(Play.Find<PlayerMovement>("Player").gameIsPaused);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // An alpha of zero means the Exit text is fully transparent.
        Assert.Equal(0f, Play.Find<TextMeshPro>("Exit").color.a);
    }

    [Fact]
    public void MenuButtonsAnswerOnlyOnTheirOwnScreenWhileTheMenuIsShown()
    {
        Play play = new Play();
        // Reset and Escape come before any game is started; afterwards the save exists, the menu
        // is still shown and no game has begun.
        play.Run("click Reset\npress Escape\nwait 1.5");
        Assert.True(File.Exists(play.SaveFile));
        Assert.True(Menus.menuIsActive);
        Assert.False(Menus.gameHasStarted);

        // Once a game has started the menu is hidden, so Exit must not print quit and Options must
        // leave the state at MainMenu.
        string output = play.Run(Play.NewGame + "click Exit\nclick Options\nwait 1");
        Assert.DoesNotContain("quit", output);
        Assert.Equal(Menus.MenuState.MainMenu, Menus.currentMenuState);
    }

    [Fact]
    public void FocusRelocksTheCursorOnlyWhileTheMenuIsHidden()
    {
        Play play = new Play();
        // Before a game starts the menu is shown, so focus leaves the cursor unlocked.
        play.Run("focus 1");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        play.Run(Play.NewGame);
        // The cursor is unlocked by hand so the next focus has to relock it.
        Cursor.lockState = CursorLockMode.None;
        play.Run("focus 1");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void AConsoleOutOfViewOrReachDoesNotOpen()
    {
        Play play = new Play();
        // The first press comes after turning 200 away; the second comes after turning back and
        // walking 0.4 seconds, less than OpenSecondConsole's 0.6.
        string output = play.Run(Play.NewGame + "look 200 0\npress Mouse0\nwait 0.5\nlook -200 0\nhold W 0.4\npress Mouse0\nwait 0.5");
        Assert.DoesNotContain("Console Open", output);
    }

    [Fact]
    public void AWordStartingWithHintAndAPasswordOfAnotherLengthAreWrongGuesses()
    {
        Play play = new Play();
        play.Run(Play.NewGame);
        // "hints" only begins with hint, and "ciphers" is one letter longer than cipher; each must
        // count as a wrong guess and leave the hint hidden.
        foreach (string guess in new[] { "hints", "ciphers" })
        {
            string output = play.Run(Play.OpenTutorialConsole + "type " + guess + "\npress Return\nwait 3");
            Assert.Contains("sound: Wrong Guess", output);
            Assert.Equal(0f, Play.Find<TextMeshPro>("Tutorial Console Hint").color.a);
        }
        Assert.Equal(0, SaveManager.tutorialPuzzlesComplete[0]);
    }

    [Fact]
    public void DoorsOpenAtTheirThresholdsAndThePercentageHasThreeDigits()
    {
        Play play = new Play();
        string[] doors = { "Tutorial", "Transposition", "Mono", "Challenge", "Poly", "Mechanical", "Digital", "Credits" };
        // thresholds[i] is the solved count at which doors[i] opens, paired by index.
        int[] thresholds = { 1, 5, 10, 11, 13, 17, 19, 32 };
        // Every door is compared against the Credits door's starting height, and above it counts
        // as open.
        float closed = GameObject.Find("Credits Room Door").transform.position.y;
        TextMeshPro percentage = Play.Find<TextMeshPro>("Save Percentage (Start Menu)");
        int solved = 0;
        // The counts add up to 44 puzzles: 12+8+8+5+1+4+3+3.
        foreach ((Screen.Room room, int count) in new[] { (Screen.Room.Challenge, 12), (Screen.Room.Steganography, 8), (Screen.Room.Transposition, 8), (Screen.Room.Digital, 5), (Screen.Room.Tutorial, 1), (Screen.Room.Monoalphabetic, 4), (Screen.Room.Polyalphabetic, 3), (Screen.Room.Mechanical, 3) })
        {
            for (int puzzle = 0; puzzle < count; puzzle++)
            {
                SaveManager.CompletedPuzzle(room, puzzle, 1);
                solved++;
                // A short wait lets door movement start before the checks.
                play.Run("wait 0.02");
                for (int door = 0; door < doors.Length; door++)
                {
                    Assert.Equal(solved >= thresholds[door], GameObject.Find(doors[door] + " Room Door").transform.position.y > closed);
                }
                if (solved == 11)
                {
                    // 11 of 44 is 25 percent, padded to three digits as "025%".
                    Assert.Equal("025%", percentage.text);
                }
            }
        }
        Assert.Equal("100%", percentage.text);
    }

    [Fact]
    public void AchievementsAreSetAndStoredWhenARoomIsCompleteOnlyWithSteamInitialised()
    {
        // The achievement lists are static and survive across tests, so they are emptied first.
        SteamUserStats.setAchievements.Clear();
        SteamUserStats.storedAchievements.Clear();
        new Play();
        for (int puzzle = 0; puzzle < 3; puzzle++)
        {
            // With Steam not initialised, finishing all three Mechanical puzzles sets nothing.
            SaveManager.CompletedPuzzle(Screen.Room.Mechanical, puzzle, 1);
        }
        Assert.Empty(SteamUserStats.setAchievements);

        SteamManager.Initialized = true;
        try
        {
            new Play();
            SaveManager.CompletedPuzzle(Screen.Room.Mechanical, 0, 1);
            SaveManager.CompletedPuzzle(Screen.Room.Mechanical, 1, 1);
            // Two of the three puzzles do not complete the room, so nothing is stored yet.
            Assert.Empty(SteamUserStats.storedAchievements);
            SaveManager.CompletedPuzzle(Screen.Room.Mechanical, 2, 1);
            // The third completes the room and stores exactly this one achievement.
            Assert.Equal(new[] { "ACH_MECHNISED_COMPLETE" }, SteamUserStats.storedAchievements);
        }
        finally
        {
            SteamManager.Initialized = false;
        }
    }

    /// <summary>
    /// Carries a field with the save's field name but belongs to a different type.
    /// </summary>
    [Serializable]
    public class ForeignSave
    {
        public int[] tutorialPuzzlesComplete = { 1 };
    }

    [Fact]
    public void ASaveFileNamingAnotherTypeIsRefused()
    {
        // Writes a foreign object into the first game's save file; the second game, started on the
        // same data folder, then loads it.
        Play first = new Play();
        using (FileStream stream = new FileStream(first.SaveFile, FileMode.Create))
        {
            new BinaryFormatter().Serialize(stream, new ForeignSave());
        }
        Play second = new Play(first.dataPath);
        // The nested type name shows with a plus sign, and the start button still reads START.
        Assert.Contains("SerializationException: Unexpected type in save file: RuleTests+ForeignSave", second.output);
        Assert.Equal("START", Play.Find<TextMeshPro>("Start/Resume").text);
    }
}
