/*
 * Adds descriptive text, URLs, icon and logo assets, platforms, categories and billing info to the
 * application summary. The platforms and categories lists have no initializer or getter, so they
 * stay null when absent.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class ApplicationShortResponse : ApplicationMiniResponse {
		public string about;
		public string landingPageUrl;
		public string landingPageFullUrl;
		public string defaultImageFullUrl;
		public string activityDescription;
		public AssetShortResponse appIcon;
		public AssetShortResponse appLogo;
		public List<PlatformResponse> platforms;
		public List<CategoryResponse> categories;
		public int placementCount;
		public BillableEntityShortResponse billable;
		public bool hasAds;
		public bool publicNotifications;
		public string urlScheme;
		public bool global;
	}
}
