/*
 * Shows the current profile's available tickets, refreshed every frame, and opens an external page
 * built from the app key and account id.
 */
using UnityEngine;
using Valtelor;

public class TrackTickets : MonoBehaviour {
	public UILabel ticketCount;
	
	string format = "{0}";
	string pm2pFormat = "http://tickets.example/applications/view/{0}?accountId={1}";

	// Update is called once per frame
	void Update () {
		SetTicketCountLabel(MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
	}
	
	private void SetTicketCountLabel(double tickets) {
		if(ticketCount != null) {
			// The cast drops the fraction, so 12.9 tickets show as 12.
			ticketCount.text = string.Format(format, (long)tickets);
		}
	}
	
	public void GoToPayMe2Play() {
		ValtelorIO.OpenURL(string.Format(pm2pFormat, MenuManager.Instance.AppSettings.AppKey, MenuManager.Instance.profiles.currentProfile.accountId));
	}
}
