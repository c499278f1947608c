/*
 * Serializable menu/scene pair; a plain string converts implicitly into one that has only menuName
 * set, with sceneName left null.
 */
using UnityEngine;

[System.Serializable]
public class MenuIdentifier
{
    public string menuName;
    public string sceneName;

    public MenuIdentifier()
    {
    }
    public MenuIdentifier(string menuName)
    {
        this.menuName = menuName;
    }

    public static implicit operator MenuIdentifier(string menu)
    {
        return new MenuIdentifier(menu);
    }
}
