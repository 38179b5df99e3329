/*
 * Holds the player's puzzle answers and settings in memory, writes them to one binary save file
 * and restores them at startup. Awake either seeds defaults and writes a first save, or loads the
 * existing one. Loading and each completed puzzle both reach CheckForDoorsToOpen. It counts
 * entries above zero across all rooms, updates the completion percentage, opens doors by threshold
 * and, through the count, sets Steam achievements. SaveVariables is the serialized snapshot,
 * copied field by field to and from the matching public fields on SaveManager, so the two field
 * lists must stay in step.
 */
using UnityEngine;
using Steamworks;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using TMPro;

/// <summary>
/// These array lengths only matter for a fresh instance. SaveGame overwrites every array with the
/// manager's, so a written file carries whatever lengths the manager held.
/// </summary>
[Serializable]
public class SaveVariables
{
	public int[] tutorialPuzzlesComplete = new int[1];
	public int[] steganographyPuzzlesComplete = new int[8];
	public int[] transpositionPuzzlesComplete = new int[8];
	public int[] monoalphabeticPuzzlesComplete = new int[4];
	public int[] polyalphabeticPuzzlesComplete = new int[3];
	public int[] mechanicalPuzzlesComplete = new int[3];
	public int[] digitalPuzzlesComplete = new int[5];
	public int[] challengePuzzlesComplete = new int[12];
	
	public float musicVolume;
	public float soundVolume;
	public float brightness;
	public float mouseSensitivity;
	
	public int songIndex;
	
	public float startPositionX;
	public float startPositionZ;
	public float startRotationX;
	public float startRotationY;
}

public class SaveManager : MonoBehaviour
{
	/// <summary>
	/// Used by LoadGame to map type names read from the file to types. Only the full names of
	/// SaveVariables and int[] are accepted, and any other name it is asked about makes
	/// deserialization fail with a SerializationException.
	/// </summary>
	private sealed class SaveFileBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(SaveVariables).FullName) return typeof(SaveVariables);
			if (typeName == typeof(int[]).FullName) return typeof(int[]);
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}
	
	/// <summary>
	/// Every save path below is built from this folder, which Awake sets.
	/// </summary>
	private string savesFolder;
	
	/// <summary>
	/// CheckForDoorsToOpen opens these as the total completed count passes each threshold.
	/// </summary>
	private DoorAnimation tutorialDoor;
	private DoorAnimation transpositionDoor;
	private DoorAnimation monoDoor;
	private DoorAnimation challengeDoor;
	private DoorAnimation polyDoor;
	private DoorAnimation mechanicalDoor;
	private DoorAnimation digitalDoor;
	private DoorAnimation creditsDoor;
	
	/// <summary>
	/// Each entry holds the answer given for one puzzle, and any value above zero counts that
	/// puzzle as complete. The eight arrays add up to 44 entries, the divisor used for the
	/// percentage.
	/// </summary>
	public int[] tutorialPuzzlesComplete = new int[1];
	public int[] steganographyPuzzlesComplete = new int[8];
	public int[] transpositionPuzzlesComplete = new int[8];
	public int[] monoalphabeticPuzzlesComplete = new int[4];
	public int[] polyalphabeticPuzzlesComplete = new int[3];
	public int[] mechanicalPuzzlesComplete = new int[3];
	public int[] digitalPuzzlesComplete = new int[5];
	public int[] challengePuzzlesComplete = new int[12];
	
	public float musicVolume;
	public float soundVolume;
	public float brightness;
	public float mouseSensitivity;
	
	public int songIndex;
	
	/// <summary>
	/// When no save exists, Awake writes defaults into these; otherwise they are only stored and
	/// reloaded.
	/// </summary>
	public float startPositionX;
	public float startPositionZ;
	public float startRotationX;
	public float startRotationY;
	
	private SaveIconAnimation saveIcon;
	
	/// <summary>
	/// Start-menu percentage text; its string is also passed to the save icon when a puzzle has
	/// just been completed.
	/// </summary>
	private TextMeshPro savePercentageMenu;

    /// <summary>
    /// Awake runs before any Start, so references and loaded state are ready before other
    /// components begin. GameObject.Find only returns active objects whose names match exactly.
    /// </summary>
    void Awake()
    {
		tutorialDoor = GameObject.Find("Tutorial Room Door").GetComponent<DoorAnimation>();
		transpositionDoor = GameObject.Find("Transposition Room Door").GetComponent<DoorAnimation>();
		monoDoor = GameObject.Find("Mono Room Door").GetComponent<DoorAnimation>();
		challengeDoor = GameObject.Find("Challenge Room Door").GetComponent<DoorAnimation>();
		polyDoor = GameObject.Find("Poly Room Door").GetComponent<DoorAnimation>();
		mechanicalDoor = GameObject.Find("Mechanical Room Door").GetComponent<DoorAnimation>();
		digitalDoor = GameObject.Find("Digital Room Door").GetComponent<DoorAnimation>();
		creditsDoor = GameObject.Find("Credits Room Door").GetComponent<DoorAnimation>();
		
		saveIcon = GameObject.Find("Save Icon").GetComponent<SaveIconAnimation>();
		
		savePercentageMenu = GameObject.Find("Save Percentage (Start Menu)").GetComponent<TextMeshPro>();
		
		// This is a Saves folder one level above Application.dataPath.
		savesFolder = Application.dataPath + "/../Saves";
		
		if (!Directory.Exists(savesFolder)) 
		{
			Directory.CreateDirectory(savesFolder);
		}
		
		// On a first run, defaults are set and written at once. Only the load branch runs
		// SetupLoadedGameState, so labels and doors are not refreshed on this path.
		if (!File.Exists(savesFolder + "/" + "main.save")) 
		{	
			musicVolume = 1;
			soundVolume = 1;
			brightness = 1;
			mouseSensitivity = 1;
			
			songIndex = 0;
			
			startPositionX = 87.420f;
			startPositionZ = -4.990f;
			startRotationX = 0.000f;
			startRotationY = -90.000f;
			
			SaveGame();
		}
		else
		{
			LoadGame();
		}
    }
	
	/// <summary>
	/// Stores answerGiven at index puzzleNumber of the room's array and refreshes that room's count
	/// label. It then reruns the door check with the save icon flash and writes the save. An index
	/// outside the array throws IndexOutOfRangeException before anything is saved. Tutorial and
	/// Challenge have no count label here.
	/// </summary>
	public void CompletedPuzzle(Screen.Room room, int puzzleNumber, int answerGiven)
	{
		if (room == Screen.Room.Tutorial)
		{
			tutorialPuzzlesComplete[puzzleNumber] = answerGiven;
		}
		
		if (room == Screen.Room.Steganography)
		{
			steganographyPuzzlesComplete[puzzleNumber] = answerGiven;
			
			// The label shows the count, then the room size; three complete gives "3 8".
			GameObject.Find("Puzzles Complete - Steganography").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Steganography) + " 8";
		}
		
		if (room == Screen.Room.Transposition)
		{
			transpositionPuzzlesComplete[puzzleNumber] = answerGiven;
			
			GameObject.Find("Puzzles Complete - Transposition").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Transposition) + " 8";
		}
		
		if (room == Screen.Room.Monoalphabetic)
		{
			monoalphabeticPuzzlesComplete[puzzleNumber] = answerGiven;
			
			GameObject.Find("Puzzles Complete - Monoalphabetic").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Monoalphabetic) + " 4";
		}
		
		if (room == Screen.Room.Polyalphabetic)
		{
			polyalphabeticPuzzlesComplete[puzzleNumber] = answerGiven;
			
			GameObject.Find("Puzzles Complete - Polyalphabetic").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Polyalphabetic) + " 3";
		}
		
		if (room == Screen.Room.Mechanical)
		{
			mechanicalPuzzlesComplete[puzzleNumber] = answerGiven;
			
			GameObject.Find("Puzzles Complete - Mechanical").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Mechanical) + " 3";
		}
		
		if (room == Screen.Room.Digital)
		{
			digitalPuzzlesComplete[puzzleNumber] = answerGiven;
			
			GameObject.Find("Puzzles Complete - Digital").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Digital) + " 5";
		}
		
		if (room == Screen.Room.Challenge)
		{
			challengePuzzlesComplete[puzzleNumber] = answerGiven;
		}
		
		CheckForDoorsToOpen(true);
		
		SaveGame();
	}
	
	private void CheckForDoorsToOpen(bool puzzleJustCompleted)
	{
		int totalPuzzles = GetTotalNumberOfPuzzlesCompleted();
		
		// 44 is the combined length of the eight arrays. For example, 11 complete gives 25, shown
		// as "025%", and 5 complete gives 11.36, which the "000" format rounds to "011%".
		float percentage = ((float) totalPuzzles / 44f) * 100f;

		savePercentageMenu.text = percentage.ToString("000") + "%";
		
		if (puzzleJustCompleted)
		{
			saveIcon.FlashSaveIcon(savePercentageMenu.text);
		}
		
		// Thresholds are cumulative, so each call invokes OpenDoor again for every door whose
		// threshold is met. 32 equals the combined length of every array except the challenge one.
		if (totalPuzzles >= 1)
		{
			tutorialDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 5)
		{
			transpositionDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 10)
		{
			monoDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 11)
		{
			challengeDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 13)
		{
			polyDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 17)
		{
			mechanicalDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 19)
		{
			digitalDoor.OpenDoor();
		}
		
		if (totalPuzzles >= 32)
		{
			creditsDoor.OpenDoor();
		}
	}
	
	/// <summary>
	/// Picks the room's array and counts entries above zero. The loop follows the array's actual
	/// length, which after LoadGame is whatever the file held.
	/// </summary>
	private int GetNumberOfPuzzlesCompleted(Screen.Room room)
	{
		int puzzlesCompleted = 0;
		
		int[] puzzlesArray = null;

		if (room == Screen.Room.Tutorial)
		{
			puzzlesArray = tutorialPuzzlesComplete;
		}
		
		if (room == Screen.Room.Steganography)
		{
			puzzlesArray = steganographyPuzzlesComplete;
		}
		
		if (room == Screen.Room.Transposition)
		{
			puzzlesArray = transpositionPuzzlesComplete;
		}
		
		if (room == Screen.Room.Monoalphabetic)
		{
			puzzlesArray = monoalphabeticPuzzlesComplete;
		}
		
		if (room == Screen.Room.Polyalphabetic)
		{
			puzzlesArray = polyalphabeticPuzzlesComplete;
		}
		
		if (room == Screen.Room.Mechanical)
		{
			puzzlesArray = mechanicalPuzzlesComplete;
		}
		
		if (room == Screen.Room.Digital)
		{
			puzzlesArray = digitalPuzzlesComplete;
		}
		
		if (room == Screen.Room.Challenge)
		{
			puzzlesArray = challengePuzzlesComplete;
		}
		
		for (int i = 0; i < puzzlesArray.Length; i++)
		{
			if (puzzlesArray[i] > 0)
			{
				puzzlesCompleted += 1;
			}
		}
		
		return puzzlesCompleted;
	}
	
	/// <summary>
	/// Sums the eight per-room counts. It also runs CheckAchievements, so every door check reports
	/// achievements as a side effect.
	/// </summary>
	private int GetTotalNumberOfPuzzlesCompleted()
	{
		int totalPuzzlesCompleted = 0;
		
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Tutorial);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Steganography);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Transposition);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Monoalphabetic);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Polyalphabetic);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Mechanical);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Digital);
		totalPuzzlesCompleted += GetNumberOfPuzzlesCompleted(Screen.Room.Challenge);
		
		CheckAchievements();
		
		return totalPuzzlesCompleted;
	}
	
	/// <summary>
	/// Acts only when Steam is initialized. Each achievement is set when a room's count equals that
	/// room's size, and StoreStats then sends the current state. The tutorial room has no
	/// achievement.
	/// </summary>
	private void CheckAchievements()
	{
		if (SteamManager.Initialized)
		{
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Steganography) == 8) {SteamUserStats.SetAchievement("ACH_STEGANOGRAPHY_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Transposition) == 8) {SteamUserStats.SetAchievement("ACH_TRANSPOSITION_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Monoalphabetic) == 4) {SteamUserStats.SetAchievement("ACH_MONOALPHABETIC_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Polyalphabetic) == 3) {SteamUserStats.SetAchievement("ACH_POLYALPHABETIC_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Mechanical) == 3) {SteamUserStats.SetAchievement("ACH_MECHNISED_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Digital) == 5) {SteamUserStats.SetAchievement("ACH_DIGITAL_COMPLETE");}
			if (GetNumberOfPuzzlesCompleted(Screen.Room.Challenge) == 12) {SteamUserStats.SetAchievement("ACH_CHALLENGE_COMPLETE");}
			
			SteamUserStats.StoreStats();
		}
	}
	
	/// <summary>
	/// Copies every field into a new SaveVariables and serializes it with BinaryFormatter. The
	/// arrays are handed over by reference rather than copied, which is enough because they are
	/// written out right away.
	/// </summary>
	public void SaveGame()
	{
		// The save is written beside the previous one and replaces it whole only once written.
		using FileStream stream = new FileStream(savesFolder + "/" + "main.save.tmp", FileMode.Create);
		// Awake must have set savesFolder first, since the stream path above depends on it.
		BinaryFormatter format = new BinaryFormatter();
		SaveVariables gameState = new SaveVariables();
		
		gameState.tutorialPuzzlesComplete = tutorialPuzzlesComplete;
		gameState.steganographyPuzzlesComplete = steganographyPuzzlesComplete;
		gameState.transpositionPuzzlesComplete = transpositionPuzzlesComplete;
		gameState.monoalphabeticPuzzlesComplete = monoalphabeticPuzzlesComplete;
		gameState.polyalphabeticPuzzlesComplete = polyalphabeticPuzzlesComplete;
		gameState.mechanicalPuzzlesComplete = mechanicalPuzzlesComplete;
		gameState.digitalPuzzlesComplete = digitalPuzzlesComplete;
		gameState.challengePuzzlesComplete = challengePuzzlesComplete;
		
		gameState.musicVolume = musicVolume;
		gameState.soundVolume = soundVolume;
		gameState.brightness = brightness;
		gameState.mouseSensitivity = mouseSensitivity;
		
		gameState.songIndex = songIndex;
		
		gameState.startPositionX = startPositionX;
		gameState.startPositionZ = startPositionZ;
		gameState.startRotationX = startRotationX;
		gameState.startRotationY = startRotationY;
		
		format.Serialize(stream, gameState);
		// The stream is closed before the move so the temporary file is no longer held open. The
		// using declaration alone would close it only when the method returns, after File.Move.
		stream.Close();
		// Passing true overwrites an existing main.save instead of throwing.
		File.Move(savesFolder + "/" + "main.save.tmp", savesFolder + "/" + "main.save", true);
	}
	
	/// <summary>
	/// Reads main.save, copies every field back onto the manager, then refreshes labels and doors.
	/// The manager's arrays are replaced by the ones read from the file, not filled in place.
	/// </summary>
	public void LoadGame()
	{
		SaveVariables savedFile;
		using FileStream stream = new FileStream(savesFolder + "/" + "main.save", FileMode.Open);
		BinaryFormatter format = new BinaryFormatter();
		// The binder must be set before Deserialize so it applies to every type name in the
		// stream.
		format.Binder = new SaveFileBinder();
		
		savedFile = format.Deserialize(stream) as SaveVariables; 
		
		tutorialPuzzlesComplete = savedFile.tutorialPuzzlesComplete;
		steganographyPuzzlesComplete = savedFile.steganographyPuzzlesComplete;
		transpositionPuzzlesComplete = savedFile.transpositionPuzzlesComplete;
		monoalphabeticPuzzlesComplete = savedFile.monoalphabeticPuzzlesComplete;
		polyalphabeticPuzzlesComplete = savedFile.polyalphabeticPuzzlesComplete;
		mechanicalPuzzlesComplete = savedFile.mechanicalPuzzlesComplete;
		digitalPuzzlesComplete = savedFile.digitalPuzzlesComplete;
		challengePuzzlesComplete = savedFile.challengePuzzlesComplete;
		
		musicVolume = savedFile.musicVolume;
		soundVolume = savedFile.soundVolume;
		brightness = savedFile.brightness;
		mouseSensitivity = savedFile.mouseSensitivity;
		
		songIndex = savedFile.songIndex;
		
		startPositionX = savedFile.startPositionX;
		startPositionZ = savedFile.startPositionZ;
		startRotationX = savedFile.startRotationX;
		startRotationY = savedFile.startRotationY;
		
		// Closed here, before SetupLoadedGameState, rather than left open until the method
		// returns.
		stream.Close();
		
		SetupLoadedGameState();
	}
	
	/// <summary>
	/// Removes only main.save on disk. The in-memory fields keep their values until they are loaded
	/// or written again.
	/// </summary>
	public void DeleteGame()
	{
		File.Delete(savesFolder + "/" + "main.save");
	}
	
	/// <summary>
	/// Refreshes the six room count labels from the current arrays and runs the door check with
	/// false, so the save icon does not flash on load.
	/// </summary>
	private void SetupLoadedGameState()
	{
		GameObject.Find("Puzzles Complete - Steganography").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Steganography) + " 8";
		GameObject.Find("Puzzles Complete - Transposition").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Transposition) + " 8";
		GameObject.Find("Puzzles Complete - Monoalphabetic").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Monoalphabetic) + " 4";
		GameObject.Find("Puzzles Complete - Polyalphabetic").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Polyalphabetic) + " 3";
		GameObject.Find("Puzzles Complete - Mechanical").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Mechanical) + " 3";
		GameObject.Find("Puzzles Complete - Digital").GetComponent<TextMeshPro>().text = GetNumberOfPuzzlesCompleted(Screen.Room.Digital) + " 5";
		
		CheckForDoorsToOpen(false);
	}
	
	/// <summary>
	/// Returns the stored answer for a puzzle number counted from 1, so puzzle 1 reads index 0. A
	/// room that matches none of the checks returns 0, the same value as an unanswered puzzle.
	/// </summary>
	public int PuzzleConsoleCheckStartState(Screen.Room room, int puzzleNumber)
	{
		if (room == Screen.Room.Tutorial)
		{
			return tutorialPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Steganography)
		{
			return steganographyPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Transposition)
		{
			return transpositionPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Monoalphabetic)
		{
			return monoalphabeticPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Polyalphabetic)
		{
			return polyalphabeticPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Mechanical)
		{
			return mechanicalPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Digital)
		{
			return digitalPuzzlesComplete[puzzleNumber - 1];
		}
		
		if (room == Screen.Room.Challenge)
		{
			return challengePuzzlesComplete[puzzleNumber - 1];
		}
		
		return 0;
	}
}
