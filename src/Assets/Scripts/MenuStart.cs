using UnityEngine;

/// <summary>
/// The program's start: sits beside MenuManager in the menus scene and shows the main menu once the scene is up.
/// (When the menus scene is loaded again, MenuManager keeps the first instance and this object goes with the copy;
/// the menu to show then comes with the "LoadMenuScene" message.)
/// </summary>
public class MenuStart : MonoBehaviour
{
    void Start()
    {
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false);
    }
}
