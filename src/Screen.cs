/*
 * Drives one in-world puzzle console. Clicking it locks the player's focus onto it, and typed
 * characters fill a fixed 48-slot buffer that is shown in upper case. Enter then shows a hint,
 * closes the console, or checks the text against the accepted passwords. Every visual change is
 * made by setting a tween target: TweenUpdates eases each value toward its target every frame,
 * while coroutines sequence the targets with timed waits for opening, closing, right answers and
 * wrong answers. A solved console reports to the save manager which password was used, and on
 * later loads that stored progress restores the solved look and locks the console.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Screen : MonoBehaviour {
    public enum Room { Tutorial, Steganography, Transposition, Monoalphabetic, Polyalphabetic, Mechanical, Digital, Challenge }
    /// <summary>
    /// Accepted answers, tried in array order; CheckPassword compares them against upper-cased
    /// input, so only entries without lower-case letters can ever match.
    /// </summary>
    public string[] consolePasswords;
    public Room thisRoom;
    public int puzzleNumber;

    SaveManager saveManager;

    // Tweens
    float iconRotateTween, iconRotateTweenTarget;
    /// <summary>
    /// Each pair is a progress value and its goal; TweenUpdates only touches the linked transform
    /// while the two differ, so a value assigned equal to its target is never applied to anything.
    /// </summary>
    float lineExtendedTween, lineExtendTweenTarget;
    float passwordBoxTween, passwordBoxTweenTarget;
    float textBoxFillTween, textBoxFillTweenTarget;
    float logoScaleTween = 1f, logoScaleTweenTarget = 1f;
    float borderScaleTween, borderScaleTweenTarget;
    float textBoxPositionTween, textBoxPositionTweenTarget;
    float logoShakeTween, logoShakeTweenTarget;

    // Transforms
    Transform logoPivot;
    Transform line;
    Transform passwordBoxParent;
    Transform passwordBoxLeft;
    Transform passwordBoxRight;
    Transform boxFill;
    Transform border;
    Transform logoGraphic;
    TextMeshPro displayText;

    // String manipulation
    char[] currentPassword = new char[48];
    /// <summary>
    /// Count of typed characters and also the slot the next one goes into, from 0 up to 48.
    /// </summary>
    int passwordCharIndex;
    int passwordPlayerUsedToSolve; // For telling the game state how to route the player after puzzle completes
   
    bool screenHasFocus;            // This screen is selected
    bool mouseOverThisFrame;
    bool mouseOverLastFrame;
    bool textInputIsLocked;         // For preventing key input once password is submitted
    bool consoleIsLocked;           // For preventing console being opened repeatedly after puzzle completion
    bool deSelectIsLocked;          // For locking anything else from hapening e.g. during the it's reset coroutine after the player gets the answer wrong.
    Coroutine deSelectCoroutine;    // The close animation, stopped if the console is opened again before it ends

    /// <summary>
    /// Accumulates frame time; each 0.3 s that passes toggles the text cursor once.
    /// </summary>
    float iBeamFlashTimer;
    bool iBeamActive;               // Currently flashing on or off
    Renderer iBeam;
    float backSpaceHeldTimer;       // How long has player held backspace/delete for to move cursor back
    /// <summary>
    /// One material instance shared by both box halves in Start, so animating its texture offset
    /// moves both halves together.
    /// </summary>
    Material passwordBoxHalf;

    PlayerMovement player;
    AudioManager audioManager;
    TextMeshPro hintText;
    /// <summary>
    /// Hint text alpha moves toward this at 0.5 per second, so a full fade in or out takes about
    /// two seconds.
    /// </summary>
    float hintTextTargetAlpha;

    /// <summary>
    /// Children are found by sibling index, so the prefab's child order must stay as it is: 0 logo
    /// pivot, 1 password box, 2 the point handed to the player on focus, 3 border, 4 particles, 5
    /// and 6 box halves, 9 hint text.
    /// </summary>
    void Start() {
        audioManager = GameObject.Find("Audio Manager").GetComponent<AudioManager>();
        saveManager = GameObject.Find("Game Manager").GetComponent<SaveManager>();

        logoPivot = transform.GetChild(0);
        line = transform.GetChild(0).transform.GetChild(1);
        passwordBoxParent = transform.GetChild(1);
        boxFill = transform.GetChild(1).transform.GetChild(1);
        border = transform.GetChild(3);
        logoGraphic = logoPivot.transform.GetChild(0);
        passwordBoxLeft = transform.GetChild(5);
        passwordBoxRight = transform.GetChild(6);
        passwordBoxHalf = passwordBoxLeft.GetComponent<Renderer>().material;
        passwordBoxRight.GetComponent<Renderer>().material = passwordBoxHalf;

        displayText = transform.GetChild(1).transform.GetChild(0).GetComponent<TextMeshPro>();
        hintText = transform.GetChild(9).GetComponent<TextMeshPro>();
        player = GameObject.Find("Player").GetComponent<PlayerMovement>();

        iBeam = transform.GetChild(1).transform.GetChild(2).GetComponent<Renderer>();
        CheckStartState();
    }

    void CheckStartState() {
        // A value of 0 means unsolved; any other value is the 1-based index of the password that
        // solved it, as saved by SubmitCorrectPassword.
        int progress = saveManager.PuzzleConsoleCheckStartState(thisRoom, puzzleNumber);

        if (progress == 0) {
            // do nothing
        } else {
            displayText.text = consolePasswords[progress - 1];
            // Starting just below the target makes TweenUpdates run these tweens once more, which
            // applies their final scale, texture offset and position; setting them straight to 1
            // would leave the transforms untouched.
            passwordBoxTween = 0.99f;
            passwordBoxTweenTarget = 1f;
            passwordBoxParent.GetComponent<Renderer>().enabled = true;
            logoGraphic.GetComponent<Renderer>().enabled = false;
            textBoxPositionTween = 0.99f;
            textBoxPositionTweenTarget = 1f;
            iBeam.enabled = false;
            // Keeps OnRaycastOver from reopening a console that is already solved.
            consoleIsLocked = true;
        }
    }

    void Update() {
        TweenUpdates();
        if (screenHasFocus) {
            TextInputUpdate();
            // Subtracting 0.3 rather than zeroing keeps the leftover time, so the blink rate stays
            // steady when frame lengths vary.
            iBeamFlashTimer += Time.deltaTime;
            if (iBeamFlashTimer > 0.3f) {
                iBeamFlashTimer -= 0.3f;
                ToggleIBeam();
            }
        }
        // Blocked while an open or submit animation runs, so closing cannot start halfway through
        // one.
        if (screenHasFocus && !deSelectIsLocked) {
            if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape)) {
                DeSelect();
            }
        }

        // Hint text
        if (!Mathf.Approximately(hintText.color.a, hintTextTargetAlpha)) {
            hintText.color = new Color(0.713f, 0.713f, 0.713f, Mathf.MoveTowards(hintText.color.a, hintTextTargetAlpha, 0.5f * Time.deltaTime));
        }

        // Resetting 
        mouseOverLastFrame = mouseOverThisFrame;
        mouseOverThisFrame = false;
    }

    void DeSelect() {
        ResetPasswordToEmpty();
        displayText.text = string.Empty; // Bandage for initial console selection where different app is used to select. Hence the displayt text does not have time to clear properly
        // Kept so that a click during the close animation can stop it before the open animation
        // starts.
        deSelectCoroutine = StartCoroutine(DeSelectAnimation());
        screenHasFocus = false;
        player.UnlockFocusFromScreen();
    }

    // Keeping all tweens in here for neatness
    void TweenUpdates() {
        // iconRotateTween
        if (iconRotateTween != iconRotateTweenTarget) {
            // The square root of the squared gap is the distance to the target, and adding 0.015
            // gives a minimum step so the tween actually arrives. Steps are per frame, not per
            // second: going from 0 to 1, the first step is (1 + 0.015) × 0.2 ≈ 0.2, and steps
            // shrink as the value closes in.
            float tweenSpeed = Mathf.Sqrt((iconRotateTweenTarget - iconRotateTween) * (iconRotateTweenTarget - iconRotateTween)) + 0.015f;
            iconRotateTween = Mathf.MoveTowards(iconRotateTween, iconRotateTweenTarget, tweenSpeed * 0.2f);
            logoPivot.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Lerp(0f, 180f, iconRotateTween)));
        }

        // lineExtended
        if (lineExtendedTween != lineExtendTweenTarget) {
            float tweenSpeed = Mathf.Sqrt((lineExtendTweenTarget - lineExtendedTween) * (lineExtendTweenTarget - lineExtendedTween)) + 0.015f;
            lineExtendedTween = Mathf.MoveTowards(lineExtendedTween, lineExtendTweenTarget, tweenSpeed * 0.17f);
            line.localScale = new Vector3(0.09141152f, Mathf.Lerp(0f, 1.474725f, lineExtendedTween), 1f);
        }

        // passwordBox
        if (passwordBoxTween != passwordBoxTweenTarget) {
            float tweenSpeed = Mathf.Sqrt((passwordBoxTweenTarget - passwordBoxTween) * (passwordBoxTweenTarget - passwordBoxTween)) + 0.015f;
            passwordBoxTween = Mathf.MoveTowards(passwordBoxTween, passwordBoxTweenTarget, tweenSpeed * 0.3f);
            passwordBoxParent.localScale = new Vector3(Mathf.Lerp(0f, 0.3832f, passwordBoxTween), 0.1327623f, 1f);
            // Slides the shared half-box texture from offset -1 to 0 as the box opens.
            passwordBoxHalf.mainTextureOffset = new Vector2(Mathf.Lerp(-1f, 0f, passwordBoxTween), 0f);
        }

        // boxFill
        if (textBoxFillTween != textBoxFillTweenTarget) {
            float tweenSpeed = Mathf.Sqrt((textBoxFillTweenTarget - textBoxFillTween) * (textBoxFillTweenTarget - textBoxFillTween)) + 0.025f;
            textBoxFillTween = Mathf.MoveTowards(textBoxFillTween, textBoxFillTweenTarget, tweenSpeed * 0.065f);
            boxFill.localScale = new Vector3(3.447621f, Mathf.Lerp(0f, 9.244118f, textBoxFillTween), 1f);
        }

        // logoScale
        if (logoScaleTween != logoScaleTweenTarget) {
            // No minimum is added here, so each frame's step is only 1% of the remaining gap and
            // the scale eases in more and more slowly.
            float tweenSpeed = Mathf.Sqrt((logoScaleTweenTarget - logoScaleTween) * (logoScaleTweenTarget - logoScaleTween));
            logoScaleTween = Mathf.MoveTowards(logoScaleTween, logoScaleTweenTarget, tweenSpeed * 0.01f);
            logoGraphic.localScale = new Vector3(logoScaleTween, logoScaleTween, 1f);
        }

        // textBoxPosition
        if (textBoxPositionTween != textBoxPositionTweenTarget) {
            float tweenSpeed = Mathf.Sqrt((textBoxPositionTweenTarget - textBoxPositionTween) * (textBoxPositionTweenTarget - textBoxPositionTween));
            textBoxPositionTween = Mathf.MoveTowards(textBoxPositionTween, textBoxPositionTweenTarget, tweenSpeed * 0.035f);
            passwordBoxParent.localPosition = new Vector3(0f, Mathf.Lerp(-0.353f, 0f, textBoxPositionTween), -0.01f);
            passwordBoxLeft.localPosition = new Vector3(-0.0946f, Mathf.Lerp(-0.353f, 0f, textBoxPositionTween), -0.01f);
            passwordBoxRight.localPosition = new Vector3(0.0946f, Mathf.Lerp(-0.353f, 0f, textBoxPositionTween), -0.01f);
        }

        // logo shake
        if (logoShakeTween != logoShakeTweenTarget) {
            float tweenSpeed = Mathf.Sqrt((logoShakeTweenTarget - logoShakeTween) * (logoShakeTweenTarget - logoShakeTween)) + 0.01f;
            logoShakeTween = Mathf.MoveTowards(logoShakeTween, logoShakeTweenTarget, tweenSpeed * 0.04f);
            // Random offsets of up to tween / 2.5 on x and y, so up to 0.4 at a tween of 1; once
            // the tween reaches 0 both ranges are zero and the logo rests at height 0.080918.
            logoGraphic.localPosition = new Vector3(Random.Range(0f, logoShakeTween / 2.5f), 0.080918f + Random.Range(0f, logoShakeTween / 2.5f), 0f);
        }
    }

    /// <summary>
    /// Opens in three staggered steps: the logo turns, then the line extends with the open sound,
    /// then the password box widens. Closing is locked for the whole 0.69 s.
    /// </summary>
    IEnumerator SelectAnimation() {
        deSelectIsLocked = true;
        passwordBoxLeft.GetComponent<Renderer>().enabled = true;
        passwordBoxRight.GetComponent<Renderer>().enabled = true;

        iconRotateTweenTarget = 1f;
        yield return new WaitForSeconds(0.18f);
        audioManager.PlayConsoleOpenSound();
        lineExtendTweenTarget = 1f;
        yield return new WaitForSeconds(0.31f);
        passwordBoxTweenTarget = 1f;
        yield return new WaitForSeconds(0.2f);
        deSelectIsLocked = false;
    }

    /// <summary>
    /// Reverses the opening order: the box closes, then the line retracts, then the logo turns
    /// back, and the box halves are hidden only at the end.
    /// </summary>
    IEnumerator DeSelectAnimation() {
        audioManager.PlayConsoleCloseSound();
        passwordBoxTweenTarget = 0f;
        yield return new WaitForSeconds(0.26f);
        lineExtendTweenTarget = 0f;
        yield return new WaitForSeconds(0.3f);
        iconRotateTweenTarget = 0f;
        passwordBoxLeft.GetComponent<Renderer>().enabled = false;
        passwordBoxRight.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Success sequence: the box fills, the line retracts, and the logo shrinks and shakes. After
    /// about 2.5 s the save is updated and the logo is replaced by particles and the shatter
    /// animation. Finally the text box slides to its solved position before focus is released.
    /// </summary>
    IEnumerator SubmitCorrectPassword() {
        textBoxFillTweenTarget = 1f;
        yield return new WaitForSeconds(0.95f);
        lineExtendTweenTarget = 0f;
        yield return new WaitForSeconds(0.32f);
        logoScaleTweenTarget = 0.75f;
        logoShakeTweenTarget = 0.25f;
        yield return new WaitForSeconds(1.2f);
        // Jumping the shake to 0.15 while its target drops to 0 gives a short jolt that then
        // decays.
        logoShakeTween = 0.15f;
        logoShakeTweenTarget = 0f;
        logoScaleTweenTarget = 1f;
        // Stores the 1-based index of the matching password, which CheckStartState reads back as
        // consolePasswords[progress - 1].
        saveManager.CompletedPuzzle(thisRoom, puzzleNumber - 1, passwordPlayerUsedToSolve + 1);
        logoGraphic.GetComponent<Renderer>().enabled = false;
        transform.GetChild(4).GetComponent<ParticleSystem>().Emit(150);
        logoGraphic.GetChild(0).GetComponent<LogoShatterAnimation>().PlayShatterAnimation();
        audioManager.PlayPuzzleCompleteSound();
        // The minimum fill step (0.025 × 0.065 ≈ 0.0016) exceeds 0.001, so the next frame carries
        // the fill straight to 0 and applies an empty box.
        textBoxFillTween = 0.001f;
        textBoxFillTweenTarget = 0f;
        yield return new WaitForSeconds(1.4f);
        textBoxPositionTweenTarget = 1f;
        yield return new WaitForSeconds(0.3f);
        // From here on OnRaycastOver never reopens this console.
        consoleIsLocked = true;
        screenHasFocus = false;
        player.UnlockFocusFromScreen();
    }

    /// <summary>
    /// Failure sequence: the same fill and line retraction as success, then the wrong-guess sound
    /// and a strong shake decaying from 1. After that the input is cleared, the close animation
    /// plays, and focus returns to the player 0.4 s later.
    /// </summary>
    IEnumerator SubmitWrongPassword() {
        textBoxFillTweenTarget = 1f;
        yield return new WaitForSeconds(0.95f);
        lineExtendTweenTarget = 0f;
        yield return new WaitForSeconds(0.34f);
        audioManager.WrongGuessSound();
        logoShakeTween = 1f;
        logoShakeTweenTarget = 0f;
        yield return new WaitForSeconds(0.3f);
        textBoxFillTween = 0.001f;
        textBoxFillTweenTarget = 0f;
        ResetPasswordToEmpty();
        displayText.text = string.Empty;
        StartCoroutine(DeSelectAnimation());
        yield return new WaitForSeconds(0.4f);
        screenHasFocus = false;
        player.UnlockFocusFromScreen();
    }

    /// <summary>
    /// Called for each frame the player's view ray is on this screen. A left click opens the
    /// console only if it is neither solved nor already open, and any running close animation is
    /// stopped first so it cannot override the open targets.
    /// </summary>
    public void OnRaycastOver() {
        mouseOverThisFrame = true;
        if (Input.GetMouseButtonDown(0) && !consoleIsLocked && !screenHasFocus) {
            if (deSelectCoroutine != null) StopCoroutine(deSelectCoroutine);
            StartCoroutine(SelectAnimation());
            // Shows the buffer as it stands, which after DeSelect or a wrong answer is all spaces.
            displayText.text = new string(currentPassword);
            textInputIsLocked = false;
            screenHasFocus = true;
            player.LockFocusToScreen(transform.GetChild(2));
        }
    }

    /// <summary>
    /// Handles at most one action per frame, in priority order: deleting, then Enter, then a typed
    /// character.
    /// </summary>
    void TextInputUpdate() {
        if (textInputIsLocked) {
            return;
        }

        // Backspace key acceleration
        if (Input.GetKey(KeyCode.Backspace) || Input.GetKey(KeyCode.Delete)) {
            backSpaceHeldTimer += Time.deltaTime;
        } else {
            backSpaceHeldTimer = 0.0f;
        }

        // Holding delete for over 0.35 s starts auto-repeat. Each deletion takes 0.04 s off the
        // timer, so after the first delay one character goes for roughly every 0.04 s of holding.
        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Delete) || backSpaceHeldTimer > 0.35f) {
            if (passwordCharIndex > 0) {
                passwordCharIndex--;
                currentPassword[passwordCharIndex] = ' ';
            }
            backSpaceHeldTimer -= 0.04f;
            displayText.text = new string(currentPassword).ToUpperInvariant();
        }

        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
            if (passwordCharIndex == 0) { // pressing enter while nothing is entered deselects text box
                DeSelect();
            } else {
                // Special case hint
                if (currentPassword[0] == 'h' || currentPassword[0] == 'H') {
                    if (currentPassword[1] == 'i' || currentPassword[1] == 'I') {
                        if (currentPassword[2] == 'n' || currentPassword[2] == 'N') {
                            if (currentPassword[3] == 't' || currentPassword[3] == 'T') {
                                if (!char.IsLetterOrDigit(currentPassword[4])) {
                                    hintTextTargetAlpha = 1f;
                                    StartCoroutine(HideHintAfterXSeconds(7f));
                                    DeSelect();
                                    return;
                                }
                            }
                        }
                    }
                }

                // Locking both typing and closing lets the result animation run to its end, and
                // each result coroutine then releases focus itself.
                textInputIsLocked = true;
                deSelectIsLocked = true;
                if (CheckPassword()) {
                    StartCoroutine(SubmitCorrectPassword());
                } else {
                    StartCoroutine(SubmitWrongPassword());
                }
            }
        }

        // Regular keyboard input
        else if (Input.inputString.Length > 0 && passwordCharIndex < currentPassword.Length) {
            if (char.IsLetterOrDigit(Input.inputString[0]) || char.IsPunctuation(Input.inputString[0])) {
                // Stored in the case it was typed and shown upper-cased; CheckPassword upper-cases
                // it again before comparing.
                currentPassword[passwordCharIndex] = Input.inputString[0];
                passwordCharIndex++;
                displayText.text = new string(currentPassword).ToUpperInvariant();
            }
        }
    }

    IEnumerator HideHintAfterXSeconds(float time) {
        yield return new WaitForSeconds(time);
        hintTextTargetAlpha = 0;
    }

    /// <summary>
    /// Filling with spaces keeps every unused slot a non-letter, which the hint check at index 4
    /// relies on.
    /// </summary>
    void ResetPasswordToEmpty() {
        for (int i = 0; i < currentPassword.Length; i++) {
            currentPassword[i] = ' ';
        }
        passwordCharIndex = 0;
        displayText.text = new string(currentPassword).ToUpperInvariant();
    }

    void ToggleIBeam() {
        iBeamActive = !iBeamActive;
        // While a submission is animating, the cursor is forced off instead of blinking.
        if (textInputIsLocked) {
            iBeam.enabled = false;
        } else {
            iBeam.enabled = !iBeam.enabled;
        }
    }

    /// <summary>
    /// Only passwords whose length equals the typed count are compared, character by character,
    /// with the upper-cased buffer; the first full match in array order wins and its index is kept.
    /// Example: typing key gives KEY, which matches a stored KEY but never a stored key.
    /// </summary>
    bool CheckPassword() {
        for (int p = 0; p < consolePasswords.Length; p++) {
            // Skip passwords whose length doesn't match the input
            if (passwordCharIndex != consolePasswords[p].Length) {
                continue;
            }
            bool hasAllLettersCorrect = true;

            string test = new string(currentPassword).ToUpperInvariant();

            for (int i = 0; i < consolePasswords[p].Length; i++) {
                if (test[i] != consolePasswords[p][i]) {
                    hasAllLettersCorrect = false;
                }
            }
            if (hasAllLettersCorrect) {
                passwordPlayerUsedToSolve = p;
                return true;
            }
        }
        return false;
    }
}
