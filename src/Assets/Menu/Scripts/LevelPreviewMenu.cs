using UnityEngine;
using Valtelor;

// The preview of a level opened from a link (EtceteraContainer.loadLevel sets MenuManager.levelToPreview):
// its name, play, share to the Facebook wall, back.
public class LevelPreviewMenu : MonoBehaviour, IMenuVisibilty {

	public UILabel title;

	/// <summary>
	/// levelToPreview must be set before this menu is shown, or this line throws.
	/// </summary>
	public void OnShow() {
		title.text = MenuManager.Instance.levelToPreview.LevelName;
	}

	public void OnHide() {
	}

	public void OnClickPlay() {
		// The mode is set to human vs AI before the load dialog starts the level.
		SceneLoader.SetGamePlayToHumanVsAI();
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.levelToPreview.LevelName);
	}

	public void OnClickShare() {
		DefaultGameLevel level = MenuManager.Instance.levelToPreview;
		FacebookContainer.Instance.performShareLevelToWall(level.GameLevelId, string.Empty, level.LevelName, level.Author, level.LevelDescription);
	}

	public void OnClickBack() {
		MenuManager.Navigation.NavigateBack();
	}
}
