using UnityEngine;
using TMPro;

/// <summary>
/// A menu entry's text: highlighted while the pointer is over it, and acting on a click only while
/// the menu is shown and its own menu screen is the one in view.
/// </summary>
public class MenuButton : MonoBehaviour
{
    public enum ButtonType
    {
        Start,
        Resume,
        Options,
        Exit,
        Reset
    }
    public ButtonType thisButtonType;

    private readonly Color highlightColour = new Color(0.713f, 0.713f, 0.713f);

    private void OnMouseEnter()
    {
        SetTextColour(highlightColour);
    }

    public void OnMouseExit()
    {
        SetTextColour(Color.white);
    }

    private void SetTextColour(Color colour)
    {
        // Alpha is left alone, because Menus fades it.
        TextMeshPro buttonText = GetComponent<TextMeshPro>();
        buttonText.color = new Color(colour.r, colour.g, colour.b, buttonText.color.a);
    }

    private void OnMouseDown()
    {
        Menus menus = GameObject.Find("Game Manager").GetComponent<Menus>();
        if (!menus.menuIsActive || !transform.parent.GetComponent<MenuScreenChangeAnimation>().menuIsShown)
        {
            return;
        }

        if (thisButtonType == ButtonType.Start)
        {
            menus.StartGame();
        }
        if (thisButtonType == ButtonType.Resume)
        {
            menus.ToggleMenuOverlay();
        }
        if (thisButtonType == ButtonType.Options)
        {
            // The way back is Menus' Escape branch.
            GameObject.Find("Menu Parent").GetComponent<MenuScreenChangeAnimation>().HideMenu();
            GameObject.Find("Options Parent").GetComponent<MenuScreenChangeAnimation>().ShowMenu();
            menus.currentMenuState = Menus.MenuState.OptionsMenu;
        }
        if (thisButtonType == ButtonType.Exit)
        {
            menus.StartCoroutine(menus.ExitGame());
        }
        if (thisButtonType == ButtonType.Reset)
        {
            // With the file gone, the reloaded scene's SaveManager starts a new game.
            menus.GetComponent<SaveManager>().DeleteGame();
            menus.StartCoroutine(menus.ResetGame());
        }
    }
}
