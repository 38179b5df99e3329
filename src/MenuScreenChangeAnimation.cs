using UnityEngine;

/// <summary>
/// Scales the menu screen under this object into and out of view. menuIsShown is set in the scene
/// on the screen that starts in view; MenuButton answers only while it is set.
/// </summary>
public class MenuScreenChangeAnimation : MonoBehaviour
{
    public bool menuIsShown;
    private float menuScaleTween;

    private void Start()
    {
        menuScaleTween = menuIsShown ? 1f : 0f;
        transform.localScale = new Vector3(menuScaleTween, menuScaleTween, 1f);
    }

    private void Update()
    {
        float menuScaleTweenTarget = menuIsShown ? 1f : 0f;
        if (menuScaleTween != menuScaleTweenTarget)
        {
            // 4 per second, so a screen change takes a quarter of a second.
            menuScaleTween = Mathf.MoveTowards(menuScaleTween, menuScaleTweenTarget, 4f * Time.deltaTime);
            transform.localScale = new Vector3(menuScaleTween, menuScaleTween, 1f);
        }
    }

    public void ShowMenu()
    {
        menuIsShown = true;
    }

    public void HideMenu()
    {
        menuIsShown = false;
    }
}
