using UnityEngine;

[RequireComponent (typeof (MessageListener))]
public class InterstitialNotifier : MonoBehaviour {
	
	/// The message listener component
	private MessageListener listener;
	
	// Subscribe to winner dialog messages
	void Start(){
		
		listener = GetComponent<MessageListener>();
		// The dialog opens only if a full-screen ad is available when the winner message arrives;
		// otherwise nothing happens.
		listener.AddMessageAction("Winner Dialog", new ListenerAction(HandleNotification));
		
	}

	/// Shows the interstitial dialog when a full screen ad is available
	private void HandleNotification(MessageParams message){
		if (ValtelorAdManager.Instance.AdsAvailableFor(Valtelor.AdLayoutType.click_full)) {
			DialogManager.Instance.ShowDialog<InterstitialAdDialog>(-1000);
		}
	}
}
