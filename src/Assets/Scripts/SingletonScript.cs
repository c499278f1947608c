using UnityEngine;

/// <summary>
/// Base of the game's service singletons: Instance finds the one in the scene or makes one
/// (a new GameObject named after the type), keeps it across scene loads and, once, calls InternalInit then the create
/// methods that the scene's factory scripts registered for T (ValtelorManagementFactory). Init is the owner's call
/// (FFMaterialUpdater, SynerexManagerFactoryScript call it; MascotAtlasHelper's InternalInit calls its own).
/// </summary>
public class SingletonScript<T> : MonoBehaviour where T : SingletonScript<T>
{
    private static T instance;
    private bool initialized;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                }
                instance.Initialize();
            }
            return instance;
        }
    }

    public static bool InstanceExists()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
            Initialize();
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    private void Initialize()
    {
        if (initialized)
            return;
        initialized = true;
        DontDestroyOnLoad(gameObject);
        InternalInit();
        ValtelorManagementFactory.RunCreateMethods(typeof(T), gameObject);
    }

    protected virtual void InternalInit()
    {
    }

    public virtual void Init()
    {
    }
}
