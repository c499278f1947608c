using UnityEngine;

/// <summary>
/// Defines all of the different skins the game can use, keeping the skins defined in one place.
/// </summary>
public class SkinSettings : ScriptableObject
{
    public SkinOption menuSkinOptions;
    public SkinOption dialogSkinOptions;
    public SkinOption gameSkinOptions;

    /// <summary>
    /// Only the option field matching the type is read, so that field must be assigned in the
    /// asset.
    /// </summary>
    public SkinProfile GetSkin(SkinOptionType type, MemoryClass memClass)
    {
        switch (type)
        {
            case SkinOptionType.MENU:
                return menuSkinOptions.GetSkinProfile(memClass);
            case SkinOptionType.DIALOG:
                return dialogSkinOptions.GetSkinProfile(memClass);
            case SkinOptionType.GAME:
                return gameSkinOptions.GetSkinProfile(memClass);
        }
        // Any other SkinOptionType returns null.
        return null;
    }
    
}
