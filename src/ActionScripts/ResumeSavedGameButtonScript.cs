/// <summary>
/// Enables the button only while a saved game exists; ResumeGame sets human-versus-AI play and
/// navigates to the game.
/// </summary>
public class ResumeSavedGameButtonScript : BaseButtonActionScript {

    public override bool MeetsRestrictions() {
        return BGUtilities.IsGameSaved();
    }

    public void ResumeGame() {
        BGUtilities.ResumingGame();
        SceneLoader.SetGamePlayToHumanVsAI();
        MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game, true);
    }
}
