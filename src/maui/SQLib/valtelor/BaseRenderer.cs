using UnityEngine;

namespace Valtelor
{
	/// <summary>
	/// all renderers need this to interace with the uber script
	/// </summary>
	[System.Serializable]
	public class BaseRenderer
	{
		/// <summary>
		/// the ad layout. not all layouts supported
		/// </summary>
		public AdLayoutType LayoutType { get; set;}
		
		/// <summary>
		/// if the rotation is lock then use this
		/// </summary>
		public Rotation Orientation { get; set;}
		
		/// <summary>
		/// the render function
		/// </summary>
		public virtual void Render(Rect rect)
		{
			
		}

		/// <summary>
		/// popup a web ad with an optional button
		/// </summary>
		/// <param name="instance">Instance.</param>
		/// <param name="email">Email.</param>
		public virtual void DoBarnabyEvent(string instance, string email)
		{
			// a non-empty instance is opened directly in the web menu. Otherwise the user is asked
			// first, and the contact page opens only if they confirm.
			if(!string.IsNullOrEmpty(instance))
			{
				MenuManager.Navigation.ClearBackStack();
				// the redirect is cleared every time so one set by an earlier web view does not
				// apply to this page.
				MenuManager.Instance.WebviewRedirectURL = null;
				MenuManager.Instance.WebMenuUrl = instance;
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.WebMenu);
				return;
			}
			
			// only a confirmed dialog (b true) navigates. Cancelling leaves the current menu as it
			// is.
			DialogManager.Instance.ShowConfirmation(null, LocalizationManager.Instance["Mission.Barnaby.NoInstance"], (bool b) => {
				if(b)
				{
					MenuManager.Navigation.ClearBackStack();
					MenuManager.Instance.WebviewRedirectURL = null;
					MenuManager.Instance.WebMenuUrl = "http://www.vendor.example/contact-us";
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.WebMenu);
				}
			});
		}

	}
}
