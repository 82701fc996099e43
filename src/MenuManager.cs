/*
 * A static instance that keeps one menu open at a time: ShowMenu closes the current menu before
 * opening the new one. Start opens the start menu, and Fade sets the fade Animator's flag.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;

    private Menu currentMenu;
    public Menu startMenu;

    public Animator fadeAnimator;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ShowMenu(startMenu);
    }

    public void ShowMenu(Menu menu)
    {
        if(currentMenu != null)
            currentMenu.IsOpen = false;

        currentMenu = menu;

        // Passing null just closes the current menu.
        if (menu != null)
            currentMenu.IsOpen = true;
    }

    public void Fade(bool toDark)
    {
        fadeAnimator.SetBool("Fade", toDark);
    }

    public void MoreGames()
    {
        Application.OpenURL("http://www.priletix.example/moregames");
    }

    public void Twitter()
    {
        Application.OpenURL("https://twitter.com/PrileTix");
    }
}
