using UnityEngine;

/// <summary>The store object: holds the InAppPurchaseScript on the same GameObject; kept across scenes.
/// It must wake before the ad services' Start (they subscribe to its purchases).</summary>
public class IAPSingleton : MonoBehaviour
{
    private static IAPSingleton instance;
    public InAppPurchaseScript purchaseScript;

    public static IAPSingleton Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        if (purchaseScript == null)
        {
            purchaseScript = GetComponent<InAppPurchaseScript>();
        }
        if (purchaseScript == null)
        {
            purchaseScript = gameObject.AddComponent<InAppPurchaseScript>();
        }
        DontDestroyOnLoad(gameObject);
    }
}
