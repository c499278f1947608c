/*
 * Picks a memory class from device RAM and loads one GUI skin to match it for each of the menu,
 * dialog and game slots, as a singleton that persists across scenes. Awake runs Init before
 * loading because each loader reads memoryClass. Each loader asks skinSettings for a profile,
 * loads the named skin from Resources and falls back to the inspector default.
 */
using UnityEngine;
using System.Diagnostics;


public class SkinManager : MonoBehaviour {
	public const int MEMORY_THRESHOLD_LOW = 128;
	public const int MEMORY_THRESHOLD_MED = 256;
	public const int MEMORY_THRESHOLD_HIGH = 512;

	private static SkinManager instance;
	public static SkinManager Instance {
		get { return instance; }
	}

	/// <summary>
	/// Inspector override in megabytes; any value above zero replaces the real system memory size.
	/// </summary>
	public int simulateMemorySize;
	
	public SkinSettings skinSettings;
	public MemoryClass memoryClass {
		get; set;
	}
	
	public GUISkin MenuSkin {
		get; set;
	}
	
	public GUISkin DialogSkin {
		get; set;
	}
	
	public GUISkin GameSkin {
		get; set;
	}

	public GUISkin defaultMenuSkin;
	public GUISkin defaultDialogSkin;
	public GUISkin defaultGameSkin;

	void Awake() {
		if(instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;

		Init();

		LoadSkinsByMemoryClass();

		DontDestroyOnLoad(this.gameObject);
	}

	void Init() {
		int systemMem = SystemInfo.systemMemorySize;
		if(this.simulateMemorySize > 0) {
			systemMem = this.simulateMemorySize;
		}

		this.memoryClass = MemoryClass.LOW;
		// Example: 128 gives LOW, 200 gives MED and 600 gives HIGH; any value above 256 is HIGH.
		if(systemMem <= MEMORY_THRESHOLD_LOW) {
			this.memoryClass = MemoryClass.LOW;
		} else if(systemMem > MEMORY_THRESHOLD_LOW && systemMem <= MEMORY_THRESHOLD_MED) {
			this.memoryClass = MemoryClass.MED;
		} else {
			this.memoryClass = MemoryClass.HIGH;
		}
	}
	
	void LoadSkinsByMemoryClass() {
		Stopwatch timer = Stopwatch.StartNew();

		LoadMenuSkin();
		LoadDialogSkin();
		LoadGameSkin();

		timer.Stop();

		UnityEngine.Debug.Log(string.Format("Loading skins took {0} seconds", timer.Elapsed.TotalSeconds));
	}

	void LoadMenuSkin() {
		GUISkin skin = null;
		SkinProfile skinProfile = this.skinSettings.GetSkin(SkinOptionType.MENU, this.memoryClass);
		if(skinProfile != null) {
			skin = Resources.Load<GUISkin>(skinProfile.guiSkinResourceName);
		}
		
		if(skin == null) {
			skin = this.defaultMenuSkin;
		}

		// When a loaded skin replaces the default, the default is destroyed and its field set to
		// null; the dialog and game loaders follow the same steps.
		if(skin != this.defaultMenuSkin) {
			Destroy(this.defaultMenuSkin);
			this.defaultMenuSkin = null;
		}

		MenuSkin = skin;
	}

	void LoadDialogSkin() {
		GUISkin skin = null;
		SkinProfile skinProfile = this.skinSettings.GetSkin(SkinOptionType.DIALOG, this.memoryClass);
		if(skinProfile != null) {
			skin = Resources.Load<GUISkin>(skinProfile.guiSkinResourceName);
		}
		
		if(skin == null) {
			skin = this.defaultDialogSkin;
		}

		if(skin != this.defaultDialogSkin) {
			Destroy(this.defaultDialogSkin);
			this.defaultDialogSkin = null;
		}
		
		DialogSkin = skin;
	}

	void LoadGameSkin() {
		GUISkin skin = null;
		SkinProfile skinProfile = this.skinSettings.GetSkin(SkinOptionType.GAME, this.memoryClass);
		if(skinProfile != null) {
			skin = Resources.Load<GUISkin>(skinProfile.guiSkinResourceName);
		}
		
		if(skin == null) {
			skin = this.defaultGameSkin;
		}

		if(skin != this.defaultGameSkin) {
			Destroy(this.defaultGameSkin);
			this.defaultGameSkin = null;
		}
		
		GameSkin = skin;
	}

}
