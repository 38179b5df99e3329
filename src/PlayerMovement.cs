/*
 * Moves a first-person player from keyboard input, turns the body with horizontal mouse movement
 * and pitches the camera with vertical mouse movement, zooms with the right button, and notifies
 * any Screen under the view ray. Screens call LockFocusToScreen and UnlockFocusFromScreen to set a
 * camera tween target. Update advances that tween first, then skips all input while focus is
 * locked or the game is paused.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour {
    public float moveSpeed;
    public float mouseSensitivity;
    float sprintModifier;
    public LayerMask mouseHighlightLayer;
    Rigidbody rigidBody;
    Camera playerCam, textCam;
    public bool focusLocked = false;
    public bool gameIsPaused = false;
    float cameraTweenLerpValue = 0f;
    float cameraTweenLerpTarget = 0f;
    Transform cameraPositionTarget = null;
    Vector3 cameraDefaultPosition;
    Quaternion cameraDefaultRotation;
    float currentFOV, targetFOV;
    AudioManager audioManager;

	/// <summary>
	/// Finds the audio manager and both cameras by object name, so objects with those exact names
	/// must exist in the scene.
	/// </summary>
	void Start () {
        rigidBody = GetComponent<Rigidbody>();
        audioManager = GameObject.Find("Audio Manager").GetComponent<AudioManager>();
        playerCam = GameObject.Find("Player Camera").GetComponent<Camera>();
        textCam = GameObject.Find("Text Camera").GetComponent<Camera>();
        currentFOV = playerCam.fieldOfView;
        targetFOV = currentFOV;
	}
	
	void Update () {
        // Handle focus lock overrides
        if (cameraPositionTarget != null) {
            CameraPositionTweenUpdate();
        }
        if (focusLocked || gameIsPaused) {
            return;
        }

        // Screen interact ray
        RaycastHit hit;
        // Only a Screen on the highlight layer within 1.5 units is notified, and it is notified on
        // every frame it stays under the ray.
        if (Physics.Raycast(playerCam.transform.position, playerCam.transform.forward, out hit, 1.5f, mouseHighlightLayer) && 
            hit.transform.GetComponent<Screen>() != null) {
            hit.transform.GetComponent<Screen>().OnRaycastOver();
        }

        // Sprint
        if (Input.GetKey(KeyCode.LeftShift)) {
            sprintModifier = 2.2f;
        } else {
            sprintModifier = 1f;
        }

        Vector3 moveOffset = Vector3.zero;

        // Planar movement
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
            moveOffset += transform.forward;
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
            moveOffset -= transform.forward;
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
            moveOffset += transform.right;
        }
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) ) {
            moveOffset -= transform.right;
        }

        // Process
        Vector3 finalMove = moveOffset.normalized * moveSpeed * sprintModifier * Time.deltaTime;

        // Slow the move down when something is close ahead at foot level
        RaycastHit floorCheckHit;
        if (Physics.Raycast(transform.position - Vector3.up, finalMove, out floorCheckHit, 1.5f)) {
            // Mathf.Lerp clamps its factor to 0..1, so the move is scaled from -0.01 when the hit
            // is 0.5 units or closer up to full speed at 1.5 units; at 1.0 units the factor is 0.5
            // and the move is cut to about 0.495.
            float boostMod = Mathf.Lerp(-0.01f, 1f, floorCheckHit.distance - 0.5f);
            finalMove *= boostMod;
        }


        rigidBody.MovePosition(transform.position + finalMove);

        // Footsteps
        if (moveOffset.magnitude != 0) {
            if (sprintModifier > 1) {
                // Sprinting fills the footstep timer at 1.7 per second instead of 1.1.
                audioManager.AddToFootStepTimer(Time.deltaTime * 1.7f);
            } else {
                audioManager.AddToFootStepTimer(Time.deltaTime * 1.1f);
            }
        }

        // Adjust rotation from mouse input
        Vector3 rotationOffset = rigidBody.rotation.eulerAngles;
        rotationOffset.y += Input.GetAxis("Mouse X") * 0.45f * mouseSensitivity;
        rigidBody.MoveRotation(Quaternion.Euler(rotationOffset));

        Vector3 camRotationOffset = playerCam.transform.eulerAngles;
        camRotationOffset.x -= Input.GetAxis("Mouse Y") * (1080f / 1920f) * 0.45f * mouseSensitivity; // (screen aspect in my case)
        // The following messy thing is to let the rotation go where it wants, but then clamp to straight up or straight down
        if (camRotationOffset.x > 180f) {
            // Euler x arrives in 0..360, so it is mapped to -180..180, clamped to -90..90 by
            // shifting into 0..180, then wrapped back; 350 stays 350, while 100 becomes 190,
            // clamps to 180 and ends at 90.
            camRotationOffset.x -= 360;
        }
        camRotationOffset.x = Mathf.Clamp(camRotationOffset.x + 90, 0, 180);
        camRotationOffset.x -= 90;
        if (camRotationOffset.x < 0) {
            camRotationOffset.x += 360;
        }
        playerCam.transform.rotation = Quaternion.Euler(camRotationOffset);

        // FOV Transition Update
        if (Input.GetMouseButton(1)) { // Right mouse down
            targetFOV = 35f;
        } else {
            targetFOV = 65f;
        }
        if (currentFOV != -targetFOV) {
            // The step is 1.35 degrees per frame and ignores frame time, so a swing between 65 and
            // 35 takes 23 frames.
            currentFOV = Mathf.MoveTowards(currentFOV, targetFOV, 1.35f);
            playerCam.fieldOfView = currentFOV;
            textCam.fieldOfView = currentFOV;
        }

        

    }

    void CameraPositionTweenUpdate() {
        // The value moves 0.05 per frame, so a full tween takes 20 frames; at 1 the camera is held
        // on the screen's transform until unlocked.
        cameraTweenLerpValue = Mathf.MoveTowards(cameraTweenLerpValue, cameraTweenLerpTarget, 0.05f);
        playerCam.transform.position = Vector3.Lerp(cameraDefaultPosition, cameraPositionTarget.position, cameraTweenLerpValue);
        playerCam.transform.rotation = Quaternion.Lerp(cameraDefaultRotation, cameraPositionTarget.rotation, cameraTweenLerpValue);
        if (cameraTweenLerpValue == 0) {
            focusLocked = false;
            cameraPositionTarget = null;
        }
    }

    // Called by screens
    public void LockFocusToScreen(Transform focusPoint) {
        // The camera pose at lock time becomes the tween's start point, which the unlock tween
        // returns to.
        cameraDefaultPosition = playerCam.transform.position;
        cameraDefaultRotation = playerCam.transform.rotation;
        cameraPositionTarget = focusPoint;
        cameraTweenLerpTarget = 1f;
        focusLocked = true;
    }
    public void UnlockFocusFromScreen() {
        // This only reverses the tween; focusLocked stays true until the camera is fully back.
        cameraTweenLerpTarget = 0f;
    }

}
