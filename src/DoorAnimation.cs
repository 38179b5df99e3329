using UnityEngine;

/// <summary>
/// A room door that slides up out of the way once SaveManager opens it. OpenDoor can come from
/// SaveManager.Awake, before this door's Start, so it only sets the target and Update moves it.
/// </summary>
public class DoorAnimation : MonoBehaviour
{
    private float doorTween;
    private float doorTweenTarget;
    private Vector3 closedPosition;

    private void Start()
    {
        closedPosition = transform.localPosition;
    }

    private void Update()
    {
        if (doorTween != doorTweenTarget)
        {
            // 0.5 per second: the door is fully open 2 s after the call.
            doorTween = Mathf.MoveTowards(doorTween, doorTweenTarget, 0.5f * Time.deltaTime);
            transform.localPosition = closedPosition + new Vector3(0f, Mathf.Lerp(0f, 3f, doorTween), 0f);
        }
    }

    /// <summary>
    /// Called again on every door check; a door already opening or open carries on as it is.
    /// </summary>
    public void OpenDoor()
    {
        doorTweenTarget = 1f;
    }
}
