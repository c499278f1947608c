using UnityEngine;

namespace Valtelor
{
	/// <summary>Layout of an ad. The names are the level gameDataSuffix strings the server sends (parsed case-insensitive) and the FindAdsRequest suffix.</summary>
	public enum AdLayoutType { click_banner, click_full, click_leaderboard, click_skyscraper, click_video }

	/// <summary>Ad networks; names match the server's global config lists. NOTHING (0) is "not set".</summary>
	public enum AdServices { NOTHING, VALTELOR, ADMOB, CHARTBOOST, INMOBI, IAD, ANY }

	/// <summary>Renderers that draw a service's content.</summary>
	public interface IServiceRenderer
	{
		void Render();
		void Render(Rect rect);
	}
}

/// <summary>Anchor of a rect relative to its screen position.</summary>
public enum ARAlignment { TOP_LEFT, TOP_CENTER, TOP_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

/// <summary>Which side of a rect keeps the 800x480 aspect ratio (NONE: both scale with the screen).</summary>
public enum PreserveAR { NONE, WIDTH, HEIGHT }

// Named by "using" in AdWrapper and ValtelorAdService; the data-model wrappers live in namespace Valtelor itself.
namespace Valtelor.Datamodel
{
}
