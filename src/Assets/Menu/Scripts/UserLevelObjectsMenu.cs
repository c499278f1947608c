/*
 * Starts level loading whenever the component is enabled, then disables itself so that each enable
 * triggers one load in editor mode.
 */
using UnityEngine;
using Valtelor;

public class UserLevelObjectsMenu : MonoBehaviour {
	
	void Awake() {
		this.enabled = false;
	}

	// Use this for initialization
	void Start () {
	}
	
	void OnEnable() {
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Created);
		loadUserLevel();
	}

	void loadUserLevel() {
		this.enabled = false;
		MenuManager.Instance["editorMode"] = true;
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.ActiveLevel.LevelName);
	}
}
