using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's strings by key, read once from the text resource "Localization" (a JSON object key → text).
/// A key that is not in the table answers the key itself.
/// </summary>
public class LocalizationManager
{
    public const string ResourcePath = "Localization";

    private static LocalizationManager instance;
    private Dictionary<string, string> table = new Dictionary<string, string>();

    public static LocalizationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
                instance.Load();
            }
            return instance;
        }
    }

    private void Load()
    {
        TextAsset text = Resources.Load(ResourcePath, typeof(TextAsset)) as TextAsset;
        if (text == null || string.IsNullOrEmpty(text.text))
        {
            Debug.LogWarning("LocalizationManager: no string table at Resources/" + ResourcePath);
            return;
        }
        table = JsonConvert.DeserializeObject<Dictionary<string, string>>(text.text) ?? table;
    }

    public string this[string key]
    {
        get
        {
            string value;
            if (key != null && table.TryGetValue(key, out value))
                return value;
            return key;
        }
    }

    public string this[string key, params object[] args]
    {
        get { return string.Format(this[key], args); }
    }
}
