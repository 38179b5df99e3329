/*
 * Runs the title and pause menu. Start looks up scene objects, places the player either at the
 * menu view or in play, and picks post-processing settings by quality level. Each frame, Update
 * steps a white fullscreen fader and the menu fade toward their targets, so other methods only set
 * whiteFullScreenFaderTargetAlpha or menuTweenTarget and the animation follows. menuIsActive gates
 * the scrambling logo and cursor relocking, and gameHasStarted gates toggling the overlay with
 * Escape. StartGame, ExitGame and ResetGame fade to white before they move the player, quit or
 * reload scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class Menus : MonoBehaviour
{
    private TextMeshPro encipheredLogo;
    /// <summary>
    /// The first 15 characters are a TextMeshPro monospace tag. UpdateLogo overwrites only indices
    /// 15 to 20, the six letters after it, so the tag stays intact.
    /// </summary>
    private readonly char[] encipheredLogoChars = { '<', 'm', 's', 'p', 'a', 'c', 'e', '=', '1', '7', '.', '3', 'e', 'm', '>', 'D', 'S', 'A', 'V', 'N', 'K' };
    private float charUpdateTimer;
    /// <summary>
    /// Which of the six logo letters is replaced next, from 0 to 5.
    /// </summary>
    private int charIndex;

    /// <summary>
    /// Menu visibility from 0 (hidden) to 1 (shown). FadeMenusAnimation moves it toward
    /// menuTweenTarget, and every menu alpha is derived from it.
    /// </summary>
    private float menuTween;
    private float menuTweenTarget;
    public bool menuIsActive;

    public bool gameHasStarted;
    public enum MenuState
    {
        MainMenu,
        OptionsMenu
    }
    public MenuState currentMenuState;

    public Material whiteBackground;
    public Material whiteFullscreenFader;
    /// <summary>
    /// Update moves this alpha toward the target at fullScreenFaderAnimSpeed per second and copies
    /// it into the material.
    /// </summary>
    private float whiteFullScreenFaderAlpha;
    private float whiteFullScreenFaderTargetAlpha;

    private Material cypherLogo;
    private TextMeshPro resumeText;
    private TextMeshPro savePercentageText;
    private TextMeshPro optionsText;
    private TextMeshPro exitText;

    private PlayerMovement playerMovement;

    public PostProcessingProfile postPro;

    public bool startGameAtMenu;
    private readonly Vector3 mainMenuStartPos = new Vector3(41.76f, -4.39f, -4.99f);
    private readonly Vector3 mainMenuStartRot = new Vector3(-10f, 0f, 0f);
    /// <summary>
    /// These are not readonly because Start overwrites parts of them with the saved position and
    /// rotation once the first tutorial puzzle is complete.
    /// </summary>
    private Vector3 gameBeginStartPos = new Vector3(89.42f, -4.323f, -4.99f);
    private Vector3 gameBeginStartRot = new Vector3(0f, -90f, 0f);
    /// <summary>
    /// Given in alpha units per second. At 0.5 a full fade takes 2 s, and ExitGame and ResetGame
    /// raise it to 1.5, which takes about 0.67 s.
    /// </summary>
    private float fullScreenFaderAnimSpeed = 0.5f;

    private void Start()
    {
        // Every lookup goes by object name, so renaming any of these scene objects breaks Start.
        playerMovement = GameObject.Find("Player").GetComponent<PlayerMovement>();

        cypherLogo = GameObject.Find("Cypher Logo").GetComponent<Renderer>().sharedMaterial;
        encipheredLogo = GameObject.Find("Enciphered Logo").GetComponent<TextMeshPro>();

        resumeText = GameObject.Find("Start/Resume").GetComponent<TextMeshPro>();
        savePercentageText = GameObject.Find("Save Percentage (Start Menu)").GetComponent<TextMeshPro>();
        optionsText = GameObject.Find("Options").GetComponent<TextMeshPro>();
        exitText = GameObject.Find("Exit").GetComponent<TextMeshPro>();

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        // At the menu the screen starts fully white, and Update fades it out over about 2 s by
        // moving the alpha to 0.
        if (startGameAtMenu)
        {
            playerMovement.transform.position = mainMenuStartPos;
            // Pitch goes on the player's first child rather than on the player itself.
            playerMovement.transform.GetChild(0).GetComponent<RectTransform>().localRotation = Quaternion.Euler(mainMenuStartRot);
            InitialiseOn();
            whiteFullScreenFaderAlpha = 1f;
            whiteFullscreenFader.color = new Color(1f, 1f, 1f, whiteFullScreenFaderAlpha);
            whiteFullScreenFaderTargetAlpha = 0f;
        }
        else
        {
            InitialiseOff();
        }

        // A 1 in the first slot means the first tutorial puzzle is done, so play resumes from the
        // saved spot and the button reads RESUME. StartGameSequence does the same relabel and
        // shift for a fresh game, so the shift happens once either way.
        if (GameObject.Find("Game Manager").GetComponent<SaveManager>().tutorialPuzzlesComplete[0] == 1)
        {
            gameBeginStartPos.x = GameObject.Find("Game Manager").GetComponent<SaveManager>().startPositionX;
            gameBeginStartPos.z = GameObject.Find("Game Manager").GetComponent<SaveManager>().startPositionZ;
            gameBeginStartRot.x = GameObject.Find("Game Manager").GetComponent<SaveManager>().startRotationX;
            gameBeginStartRot.y = GameObject.Find("Game Manager").GetComponent<SaveManager>().startRotationY;
            resumeText.text = "RESUME";
            savePercentageText.rectTransform.Translate(new Vector3(0.014f, 0f, 0f));
        }

        // An aspect of 1.6 is a 16:10 screen, and these items are nudged right by fixed amounts
        // for it.
        if (Mathf.Approximately(Camera.main.aspect, 1.6f))
        {
            // Save Screen Offsets
            GameObject.Find("Save Percentage").transform.Translate(new Vector3(0.055f, 0f, 0f));
            GameObject.Find("Save Icon").transform.Translate(new Vector3(0.055f, 0f, 0f));

            // Start Menu Offsets
            savePercentageText.rectTransform.Translate(new Vector3(0.065f, 0f, 0f));
            resumeText.rectTransform.Translate(new Vector3(0.065f, 0f, 0f));
            optionsText.rectTransform.Translate(new Vector3(0.065f, 0f, 0f));
            exitText.rectTransform.Translate(new Vector3(0.065f, 0f, 0f));
        }

        // Level 0 gets motion blur, antialiasing and longer, finer reflection tracing. Level 1
        // turns those off and uses shorter, coarser tracing. Other levels leave the profile
        // unchanged.
        if (QualitySettings.GetQualityLevel() == 0)
        {
            postPro.motionBlur.enabled = true;
            postPro.antialiasing.enabled = true;
            ScreenSpaceReflectionModel.Settings ssrSettings;
            // The settings are read into a local, edited there, and then assigned back as a whole.
            ssrSettings = postPro.screenSpaceReflection.settings;
            ssrSettings.reflection.blendType = ScreenSpaceReflectionModel.SSRReflectionBlendType.PhysicallyBased;
            ssrSettings.reflection.maxDistance = 165;
            ssrSettings.reflection.iterationCount = 250;
            ssrSettings.reflection.stepSize = 3;
            postPro.screenSpaceReflection.settings = ssrSettings;
        }

        if (QualitySettings.GetQualityLevel() == 1)
        {
            postPro.motionBlur.enabled = false;
            postPro.antialiasing.enabled = false;
            ScreenSpaceReflectionModel.Settings ssrSettings;
            ssrSettings = postPro.screenSpaceReflection.settings;
            ssrSettings.reflection.blendType = ScreenSpaceReflectionModel.SSRReflectionBlendType.Additive;
            ssrSettings.reflection.maxDistance = 110;
            ssrSettings.reflection.iterationCount = 160;
            ssrSettings.reflection.stepSize = 4;
            postPro.screenSpaceReflection.settings = ssrSettings;
            Debug.Log("Running in reduced graphics mode.");
        }
    }
    /// <summary>
    /// This runs both when focus is gained and when it is lost, because hasFocus is never checked.
    /// Outside the menu it relocks the cursor.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!menuIsActive)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
    }
    private void Update()
    {
        if (menuIsActive)
        {
            UpdateLogo();
        }
        // The material's alpha is compared with the target exactly. MoveTowards lands exactly on
        // the target, so the updates stop once it is reached.
        if (whiteFullscreenFader.color.a != whiteFullScreenFaderTargetAlpha)
        {
            whiteFullScreenFaderAlpha = Mathf.MoveTowards(whiteFullScreenFaderAlpha, whiteFullScreenFaderTargetAlpha, fullScreenFaderAnimSpeed * Time.deltaTime);
            whiteFullscreenFader.color = new Color(1f, 1f, 1f, whiteFullScreenFaderAlpha);
        }
        FadeMenusAnimation();
        // Escape is ignored while the player's focusLocked is set. From Options it returns to the
        // main menu and saves. Otherwise it opens or closes the overlay, but only after
        // StartGameSequence has set gameHasStarted.
        if (Input.GetKeyDown(KeyCode.Escape) && !playerMovement.focusLocked)
        {
            if (currentMenuState == MenuState.OptionsMenu)
            {
                GameObject.Find("Menu Parent").GetComponent<MenuScreenChangeAnimation>().ShowMenu();
                GameObject.Find("Options Parent").GetComponent<MenuScreenChangeAnimation>().HideMenu();
                currentMenuState = MenuState.MainMenu;
                GameObject.Find("Game Manager").GetComponent<SaveManager>().SaveGame();
            }
            else
            {
                if (gameHasStarted)
                {
                    ToggleMenuOverlay();
                }
            }
        }
    }
    private void FadeMenusAnimation()
    {
        // The early return leaves the materials and depth of field alone once the fade settles,
        // which lets InitialiseOn and InitialiseOff set those values directly.
        if (menuTween == menuTweenTarget)
        {
            return;
        }
        // The step is 0.05 per frame, not per second, so a full fade takes 20 frames and its
        // length in seconds depends on frame rate.
        menuTween = Mathf.MoveTowards(menuTween, menuTweenTarget, 0.05f);
        // Background alpha tops out at 0.55. For example, at menuTween 0.5 it is 0.275.
        whiteBackground.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 0.55f, menuTween));
        cypherLogo.color = new Color(cypherLogo.color.r, cypherLogo.color.g, cypherLogo.color.b, menuTween);
        encipheredLogo.color = new Color(encipheredLogo.color.r, encipheredLogo.color.g, encipheredLogo.color.b, menuTween);
        resumeText.color = new Color(resumeText.color.r, resumeText.color.g, resumeText.color.b, menuTween);
        savePercentageText.color = new Color(savePercentageText.color.r, savePercentageText.color.g, savePercentageText.color.b, menuTween);
        optionsText.color = new Color(optionsText.color.r, optionsText.color.g, optionsText.color.b, menuTween);
        exitText.color = new Color(exitText.color.r, exitText.color.g, exitText.color.b, menuTween);
        DepthOfFieldModel.Settings dofSettings = postPro.depthOfField.settings;
        // Aperture goes from 32 when the menu is hidden to 20 when it is shown.
        dofSettings.aperture = Mathf.Lerp(32, 20, menuTween);
        postPro.depthOfField.settings = dofSettings;
    }
    private void UpdateLogo()
    {
        // Every 0.5 s one letter becomes a random capital: Range(0, 26) gives 0 to 25, and adding
        // 65 yields 'A' to 'Z'. Letters are replaced in order from index 15 to 20, so all six have
        // changed after 3 s.
        charUpdateTimer += Time.deltaTime;
        if (charUpdateTimer >= 0.5f)
        {
            encipheredLogoChars[charIndex + 15] = (char)(Random.Range(0, 26) + 65);
            encipheredLogo.text = new string(encipheredLogoChars);
            charIndex++;
            if (charIndex >= 6)
            {
                charIndex = 0;
            }
            // Subtracting the interval instead of zeroing the timer keeps the overshoot, so the
            // rhythm does not drift.
            charUpdateTimer -= 0.5f;
        }
    }
    /// <summary>
    /// Flips the menu between shown and hidden. Only targets and flags change here, and the fade
    /// itself runs from Update.
    /// </summary>
    public void ToggleMenuOverlay()
    {
        if (menuIsActive)
        {
            menuTweenTarget = 0f;
            menuIsActive = false;
            postPro.depthOfField.enabled = false;
            playerMovement.gameIsPaused = false;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            menuTweenTarget = 1f;
            menuIsActive = true;
            // Clears any hover state left over from the last time the menu was open.
            resumeText.GetComponent<MenuButton>().OnMouseExit();
            optionsText.GetComponent<MenuButton>().OnMouseExit();
            exitText.GetComponent<MenuButton>().OnMouseExit();
            postPro.depthOfField.enabled = true;
            playerMovement.gameIsPaused = true;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
    public void StartGame()
    {
        StartCoroutine(StartGameSequence());
    }
    /// <summary>
    /// Whitens the screen, then, hidden behind the white, closes the menu and moves the player to
    /// the start spot.
    /// </summary>
    private IEnumerator StartGameSequence()
    {
        whiteFullScreenFaderTargetAlpha = 1f;
        // Clearing menuIsActive stops the logo scramble during the fade.
        menuIsActive = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // At 0.5 per second the fader is fully white after 2 s, so the move at 2.5 s cannot be
        // seen.
        yield return new WaitForSeconds(2.5f);
        whiteFullScreenFaderTargetAlpha = 0f;
        // menuIsActive is set true so that the following toggle takes its hide branch: tween
        // target 0, unpause, depth of field off and cursor locked.
        menuIsActive = true;
        ToggleMenuOverlay();
        playerMovement.transform.position = gameBeginStartPos;
        // Yaw goes on the player and pitch on its first child, the same split Start uses for the
        // menu view.
        playerMovement.transform.rotation = Quaternion.Euler(new Vector3(0f, gameBeginStartRot.y, 0f));
        playerMovement.transform.GetChild(0).GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(gameBeginStartRot.x, 0f, 0f));

        if (GameObject.Find("Game Manager").GetComponent<SaveManager>().tutorialPuzzlesComplete[0] == 0)
        {
            resumeText.text = "RESUME";
            savePercentageText.rectTransform.Translate(new Vector3(0.014f, 0f, 0f));
        }

        GameObject.Find("Start/Resume").GetComponent<MenuButton>().thisButtonType = MenuButton.ButtonType.Resume;
        gameHasStarted = true;
    }
    /// <summary>
    /// Snaps the menu to hidden with no fade. menuTween already equals its target, so
    /// FadeMenusAnimation does nothing until a toggle changes the target.
    /// </summary>
    private void InitialiseOff()
    {
        menuTween = 0f;
        menuTweenTarget = 0f;
        menuIsActive = false;
        postPro.depthOfField.enabled = false;
        playerMovement.gameIsPaused = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        whiteBackground.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 0.55f, menuTween));
        cypherLogo.color = new Color(cypherLogo.color.r, cypherLogo.color.g, cypherLogo.color.b, menuTween);
        encipheredLogo.color = new Color(encipheredLogo.color.r, encipheredLogo.color.g, encipheredLogo.color.b, menuTween);
        resumeText.color = new Color(resumeText.color.r, resumeText.color.g, resumeText.color.b, menuTween);
        savePercentageText.color = new Color(savePercentageText.color.r, savePercentageText.color.g, savePercentageText.color.b, menuTween);
        optionsText.color = new Color(optionsText.color.r, optionsText.color.g, optionsText.color.b, menuTween);
        exitText.color = new Color(exitText.color.r, exitText.color.g, exitText.color.b, menuTween);
    }
    /// <summary>
    /// Snaps the menu to shown with no fade, the mirror of InitialiseOff.
    /// </summary>
    private void InitialiseOn()
    {
        menuTween = 1f;
        menuTweenTarget = 1f;
        menuIsActive = true;
        postPro.depthOfField.enabled = true;
        playerMovement.gameIsPaused = true;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        whiteBackground.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 0.55f, menuTween));
        cypherLogo.color = new Color(cypherLogo.color.r, cypherLogo.color.g, cypherLogo.color.b, menuTween);
        encipheredLogo.color = new Color(encipheredLogo.color.r, encipheredLogo.color.g, encipheredLogo.color.b, menuTween);
        resumeText.color = new Color(resumeText.color.r, resumeText.color.g, resumeText.color.b, menuTween);
        savePercentageText.color = new Color(savePercentageText.color.r, savePercentageText.color.g, savePercentageText.color.b, menuTween);
        optionsText.color = new Color(optionsText.color.r, optionsText.color.g, optionsText.color.b, menuTween);
        exitText.color = new Color(exitText.color.r, exitText.color.g, exitText.color.b, menuTween);
    }
    /// <summary>
    /// This is a coroutine, so it only runs when passed to StartCoroutine. At speed 1.5 the fader
    /// is white after about 0.67 s, before the quit at 0.75 s.
    /// </summary>
    public IEnumerator ExitGame()
    {
        fullScreenFaderAnimSpeed = 1.5f;
        whiteFullScreenFaderTargetAlpha = 1f;
        menuIsActive = false;
        GameObject.Find("Audio Manager").GetComponent<AudioManager>().FadeoutMusic();
        yield return new WaitForSeconds(0.75f);
        Application.Quit();
    }
    /// <summary>
    /// Uses the same fast fade and music fadeout as ExitGame, then reloads the scene at build index
    /// 0 after 1.3 s.
    /// </summary>
    public IEnumerator ResetGame()
    {
        fullScreenFaderAnimSpeed = 1.5f;
        whiteFullScreenFaderTargetAlpha = 1f;
        menuIsActive = false;
        GameObject.Find("Audio Manager").GetComponent<AudioManager>().FadeoutMusic();
        yield return new WaitForSeconds(1.3f);
        SceneManager.LoadScene(0);
    }
}
