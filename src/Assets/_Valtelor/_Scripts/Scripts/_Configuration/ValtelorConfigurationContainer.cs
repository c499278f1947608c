/*
 * Stores configuration options under compound strings made from a key and an index joined by an
 * underscore, along with named groups of string arrays. New options are parsed from raw text by
 * the configuration manager singleton, using the content type it reports for the key. A failed
 * parse is logged and reported by returning false. Reads go through the two-part indexer, a copy
 * of the whole map, or methods that scan stored compound keys by prefix. The small Dictionary
 * subclasses give names to the string-keyed maps.
 */
using System.Collections.Generic;
using System;

public class ValtelorConfigurationContainer
{
    public const string Separator = "_";
    /// <summary>
    /// The key (argument 0) comes first, then the separator (argument 2), then the index (argument
    /// 1), so key "color" with index "dark" becomes "color_dark".
    /// </summary>
    public const string KeyFormatString = "{0}{2}{1}";
    ValtelorGroupTypeDictionary themeGroups = new ValtelorGroupTypeDictionary();
    ValtelorOptionsDictionary themeOptions = new ValtelorOptionsDictionary();

    public ValtelorConfigurationContainer()
    {
        Initialize();
    }

    public ConfigOption this[string key, string index]
    {
        get
        {
            // A missing entry yields the type's default value and a logged warning instead of an
            // exception.
            var output = default(ConfigOption);
            string compoundKey = string.Format(KeyFormatString, key, index, Separator);
            if (themeOptions.ContainsKey(compoundKey))
            {
                output = themeOptions[compoundKey];
            }
            else
            {
                UnityEngine.Debug.LogWarning(string.Format("The key {0} does not have a value for index {1}.", key, index));
            }

            return output;
        }
        // Only subclasses can store a value directly, skipping the parsing that AddOption
        // performs.
        protected set
        {
            var compoundKey = string.Format(KeyFormatString, key, index, Separator);
            themeOptions[compoundKey] = value;
        }
    }

    public void Initialize()
    {

    }

    public static string CreateCompoundKey(string key, string index)
    {
        return string.Format(KeyFormatString, key, index, Separator);
    }

    public ValtelorOptionsDictionary GetCurrentOptions()
    {
        // The caller gets a new dictionary, so adding or removing entries in it leaves this
        // container's map unchanged.
        return new ValtelorOptionsDictionary(themeOptions);
    }

    public List<string> GetKnownKeyIndexValues()
    {
        return new List<string>(themeOptions.Keys);
    }

    public List<string> GetKnownKeyIndexValuesForKey(string key)
    {
        var output = new List<string>();
        var keyIndexValues = GetKnownKeyIndexValues();

        foreach (var keyIndex in keyIndexValues)
        {
            // The separator is part of the prefix, so key "color" does not match "colors_dark". It
            // does still match "color_x_dark", because keys may contain underscores.
            if (keyIndex.StartsWith(key + Separator))
            {
                output.Add(keyIndex);
            }
        }

        return output;
    }

    public List<string> GetKnownIndexValuesForKey(string key)
    {
        var output = new List<string>();
        var keyIndexValues = GetKnownKeyIndexValues();
        string[] separator = new string[1];

        foreach (var keyIndex in keyIndexValues)
        {
            separator[0] = key + Separator;
            if (keyIndex.StartsWith(separator[0]))
            {
                // Splitting "color_dark" on "color_" gives "" and "dark", and the last part is
                // taken. If the index itself contains the prefix again, only the text after its
                // final occurrence is kept.
                var splitComponents = keyIndex.Split(separator, StringSplitOptions.None);
                var componentCount = splitComponents.Length;
                if (componentCount > 1)
                {
                    output.Add(splitComponents[componentCount - 1]);
                }
            }
        }

        return output;
    }

    public string[] GetGroup(string groupName)
    {
        // The result is null when the group is unknown; HasGroup can be checked first.
        var output = default(string[]);
        if (themeGroups.ContainsKey(groupName))
        {
            output = themeGroups[groupName];
        }

        return output;
    }

    public bool AddOption(string key, string index, string content)
    {
        // This lookup sits outside the try block, so anything it throws reaches the caller.
        var configKey = SingletonScript<ValtelorConfigurationManager>.Instance.GetContentTypeForKey(key);
        var compoundKey = string.Format(KeyFormatString, key, index, Separator);

        try
        {
            // An existing entry with the same compound key is replaced.
            themeOptions[compoundKey] = SingletonScript<ValtelorConfigurationManager>.Instance.ParseContent(configKey, content);
        }
        catch (Exception)
        {
            UnityEngine.Debug.LogError(string.Format("The content ({2}) could not be parsed as a {3}. The key-option ({0}:{1}) was not added.", key, index, content, configKey));
            return false;
        }

        return true;
    }

    public bool RemoveOption(string key, string index)
    {
        var compoundKey = string.Format(KeyFormatString, key, index, Separator);
        // Returns false when no option existed for that key and index.
        return themeOptions.Remove(compoundKey);
    }

    public ParsedKeyIndexContents SplitKeyIndexAndGetContents(string keyIndex)
    {
        // The split happens at the last underscore, so "btn_color_dark" gives key "btn_color" and
        // index "dark". Input with no underscore makes LastIndexOf return -1, and Substring then
        // throws.
        var lastIndexOfSeparator = keyIndex.LastIndexOf(Separator);
        var parsedKey = keyIndex.Substring(0, lastIndexOfSeparator);
        var parsedIndex = keyIndex.Substring(lastIndexOfSeparator + 1);

        var parsedContent = this[parsedKey, parsedIndex].ToString();

        return new ParsedKeyIndexContents(parsedKey, parsedIndex, parsedContent);
    }

    public bool HasGroup(string groupName)
    {
        return themeGroups.ContainsKey(groupName);
    }

    public void AddGroup(string groupName, string[] group)
    {
        themeGroups[groupName] = group;
    }
}

/// <summary>
/// Pairs a key with its index and that option's content as text.
/// </summary>
public struct ParsedKeyIndexContents
{
    public string key;
    public IndexValueResponse indexValue;

    public ParsedKeyIndexContents(string Key, string Index, string Contents)
    {
        key = Key;
        indexValue = new IndexValueResponse();
        indexValue.index = Index;
        indexValue.value = Contents;
    }
}

public class ValtelorGroupTypeDictionary : Dictionary<string, string[]>
{
    public ValtelorGroupTypeDictionary()
    {
    }
}

public class ValtelorContentTypeDictionary : Dictionary<string, string>
{
    public ValtelorContentTypeDictionary()
    {
    }
}

public class ValtelorSelectedIndexDictionary : Dictionary<string, string>
{
    public ValtelorSelectedIndexDictionary()
    {

    }
}

public class ValtelorSelectedConfigOptionDictionary : Dictionary<string, ConfigOption>
{
    public ValtelorSelectedConfigOptionDictionary()
    {

    }
}

public class ValtelorParserDictionary : Dictionary<string, ThemeContentParser>
{
    public ValtelorParserDictionary()
    {
    }
}

public class ValtelorOptionsDictionary : Dictionary<string, ConfigOption>
{
    public ValtelorOptionsDictionary()
    {
    }

    /// <summary>
    /// Starts with all entries of the given dictionary.
    /// </summary>
    public ValtelorOptionsDictionary(ValtelorOptionsDictionary copy) : base(copy)
    {
    }

    /// <summary>
    /// Builds the same compound key as the container. Unlike the container's indexer, the base
    /// lookup throws KeyNotFoundException when the entry is missing.
    /// </summary>
    public ConfigOption this[string key, string index]
    {
        get
        {
            var compoundKey = ValtelorConfigurationContainer.CreateCompoundKey(key, index);

            return base[compoundKey];
        }
    }
}
