/*
 * Draws a mission as a clickable challenge banner with Unity's immediate-mode GUI. The base
 * class's RenderWrapper validates the message, stores the mission in objectToRender, computes the
 * screen rect and then calls Render. Render picks a drawing method by layout. Only the banner
 * layout draws anything; the other layouts draw nothing but still report success.
 */
using UnityEngine;
using UnityEngine.UI;
using Valtelor;
using P31RestKit;

/// <summary>
/// This is a renderer script class that will render our mission object
/// </summary>
public class DoodleMissionRendererScript : BaseRendererScript<MissionWrapper>
{
    #region Unity UI Components
    public GUIStyle missionBorderStyle;
    public GUIStyle missionOwnerPictureStyle;
    public GUIStyle missionOwnerNameStyle;
    public GUIStyle missionChallengeStyle;
    public GUIStyle missionViewButtonStyle;
    #endregion
    public int spacing = 5;

    /// <summary>
    /// A layout value outside the four handled cases returns false, so the caller treats it as not
    /// rendered.
    /// </summary>
    public override bool Render(MissionWrapper objectToRender, AdLayoutType layout, AdServices adService, Rect rect)
    {
        switch (layout)
        {
            case AdLayoutType.click_banner:
                return (RenderChallengeBanner(rect));

            case AdLayoutType.click_full:
                return(RenderChallengeFull());

            case AdLayoutType.click_leaderboard:
                return(RenderChallengeLeaderboard(rect));

            case AdLayoutType.click_skyscraper:
                return(RenderChallengeSkyscraper());

            default:
                return false;
        }
    }

    /// <summary>
    /// Reads the mission from the inherited objectToRender property set by RenderWrapper, not from
    /// Render's argument, so it relies on being reached through RenderWrapper.
    /// </summary>
    private bool RenderChallengeBanner(Rect rect)
    {
        // As we will be doing coordinates only in the layout inside this, do a GUI area
        GUILayout.BeginArea(rect);
    
        // Determine the rect dimensions of the ChallengeView
        float ownerPictureSize = rect.height - spacing * 2;
        float viewWidth = 100f;
        // With a 320x50 banner and spacing 5, the picture is 40 square and the name pane gets 320
        // - (40 + 20 + 100) = 160 pixels.
        float ownerNamePaneWidth = rect.width - (ownerPictureSize + 4 * spacing + viewWidth);
        
        // Get the mission object
        DefaultMission mission = this.objectToRender.Mission;

        // Top Level Horizontal Layout
        GUILayout.BeginHorizontal(GUILayout.Width(rect.width));

        // Get the image to render
        ImageAsset ownerPictureAsset = MenuManager.Instance.caches.GetAsset("ProfileImages", mission.owner.profileImage);
        Texture2D ownerPicture = ownerPictureAsset.GetImage();

        // Owner Image
        GUILayout.Space(spacing);
        GUILayout.BeginVertical(GUILayout.ExpandWidth(false));
        GUILayout.Space(spacing);
        // The picture is sized to the same rect.height - 2 * spacing value as ownerPictureSize,
        // giving a square image.
        GUILayout.Label(ownerPicture, missionOwnerPictureStyle, GUILayout.Height(rect.height - spacing * 2), GUILayout.Width(rect.height - spacing * 2));
        GUILayout.Space(spacing);
        GUILayout.EndVertical();
        GUILayout.Space(spacing);

        // Owner name and challenge text
        GUILayout.BeginVertical(GUILayout.ExpandWidth(false));
        string missionOwnerName = mission.owner.getDisplay();
        GUILayout.FlexibleSpace();
        GUILayout.Label(missionOwnerName, missionOwnerNameStyle, GUILayout.MaxWidth(ownerNamePaneWidth)); // Prints the Owner Display Name
        GUILayout.Label(LocalizationManager.Instance["BeenChallenged"], missionChallengeStyle, GUILayout.MaxWidth(ownerNamePaneWidth)); // Prints the challenge text
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.Space(spacing);

        // View Button
        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
        GUILayout.Label("View", missionViewButtonStyle, GUILayout.Width(viewWidth));
        GUILayout.EndVertical();
        GUILayout.Space(spacing);

        GUILayout.EndHorizontal();

        // The area is closed before GUI.Button because the button takes its own rect in screen
        // coordinates. Each Begin call above must be matched before this point.
        GUILayout.EndArea();

        // Render the button
        if (GUI.Button(rect, string.Empty, missionBorderStyle))
        {
            // The mission id is stored on MenuManager before NavigateTo is called.
            MenuManager.Navigation.ClearBackStack();
            MenuManager.Instance.MissionId = objectToRender.Mission.missionId;
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionPreviewMenu, false , MenuManager.Navigation.MainMenu, MenuManager.Navigation.MissionMenu);

        }

        // Returns true whether or not the banner was clicked.
        return true;
    }

    /// <summary>
    /// Draws nothing and returns true, so this layout counts as rendered. The full and skyscraper
    /// methods below behave the same way.
    /// </summary>
    private bool RenderChallengeLeaderboard(Rect rect)
    {
        return true;
    }

    private bool RenderChallengeFull()
    {
        return true;
    }

    private bool RenderChallengeSkyscraper()
    {
        return true;
    }
}
