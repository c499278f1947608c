using UnityEngine;

/// <summary>Registers the device for Google Cloud Messaging push; the result comes back through
/// GoogleCloudMessagingManager's registration events (NotificationHandler listens).</summary>
public class GCMManager : MonoBehaviour
{
	private static GCMManager instance;
	public string senderId = "";

	public static GCMManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("GCMManager").AddComponent<GCMManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void register()
	{
		GoogleCloudMessaging.register(senderId);
	}
}
