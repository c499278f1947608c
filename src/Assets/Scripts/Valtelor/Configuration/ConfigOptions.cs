/*
 * Turns the raw text of a configuration key into a typed option, and declares the contracts of the
 * objects that load default and brand configuration. Each parser reports the content type it
 * handles and returns the matching ConfigOption subclass, or throws when the text can't be read.
 * Every option keeps the text it came from, so ToString gives back exactly what was parsed.
 * Implicit conversions let callers use an option as a plain value, with a fallback when the option
 * is null. SelectedConfiguration stores the player's chosen index per key in PlayerPrefs as one
 * JSON dictionary, and the two fetch structs carry a loaded texture or clip together with any
 * error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Valtelor.Services.Responses;

#region Options
/// <summary>One parsed configuration value. ToString() gives back the raw content (it is written back to the disc defaults).</summary>
public abstract class ConfigOption
{
	/// <summary>
	/// The text as it arrived, not trimmed. The bool parser, for example, stores " 1" here while
	/// Value is true, so writing it back keeps the spacing.
	/// </summary>
	protected string content;

	public override string ToString()
	{
		return content;
	}
}

public class BoolConfigOption : ConfigOption
{
	public bool Value;
	public BoolConfigOption(string content, bool value) { this.content = content; Value = value; }
	/// <summary>
	/// A null option converts to false instead of throwing, so a missing key reads as off.
	/// </summary>
	public static implicit operator bool(BoolConfigOption option) { return !ReferenceEquals(option, null) && option.Value; }
}

public class LongConfigOption : ConfigOption
{
	public long Value;
	public LongConfigOption(string content, long value) { this.content = content; Value = value; }
	/// <summary>
	/// A null option converts to 0, as the double conversion below also does.
	/// </summary>
	public static implicit operator long(LongConfigOption option) { return ReferenceEquals(option, null) ? 0 : option.Value; }
}

public class DoubleConfigOption : ConfigOption
{
	public double Value;
	public DoubleConfigOption(string content, double value) { this.content = content; Value = value; }
	public static implicit operator double(DoubleConfigOption option) { return ReferenceEquals(option, null) ? 0 : option.Value; }
}

public class StringConfigOption : ConfigOption
{
	public StringConfigOption(string content) { this.content = content; }
	public string Value { get { return content; } }
	/// <summary>
	/// Value and the conversion both return the untrimmed raw text, and a null option gives null.
	/// </summary>
	public static implicit operator string(StringConfigOption option) { return ReferenceEquals(option, null) ? null : option.content; }
}

public class ColorConfigOption : ConfigOption
{
	public Color Value;
	public ColorConfigOption(string content, Color value) { this.content = content; Value = value; }
	/// <summary>
	/// A missing colour falls back to white.
	/// </summary>
	public static implicit operator Color(ColorConfigOption option) { return ReferenceEquals(option, null) ? Color.white : option.Value; }
}

/// <summary>A URL (web, disc or resources://) of an image.</summary>
public class ImageConfigOption : ConfigOption
{
	/// <summary>
	/// Create does no checking of its own; the image parser rejects empty URLs before calling it.
	/// </summary>
	public static ImageConfigOption Create(string url) { ImageConfigOption o = new ImageConfigOption(); o.content = url; return o; }
	public static implicit operator string(ImageConfigOption option) { return ReferenceEquals(option, null) ? null : option.content; }
}

/// <summary>A URL (web, disc or resources://) of a sound.</summary>
public class SoundConfigOption : ConfigOption
{
	public static SoundConfigOption Create(string url) { SoundConfigOption o = new SoundConfigOption(); o.content = url; return o; }
	public static implicit operator string(SoundConfigOption option) { return ReferenceEquals(option, null) ? null : option.content; }
}

/// <summary>A URL of any other file.</summary>
public class FileConfigOption : ConfigOption
{
	public static FileConfigOption Create(string url) { FileConfigOption o = new FileConfigOption(); o.content = url; return o; }
	public static implicit operator string(FileConfigOption option) { return ReferenceEquals(option, null) ? null : option.content; }
}
#endregion

#region Parsers
/// <summary>Turns the content of a key of one content type into a ConfigOption; throws on content it can't read.</summary>
public abstract class ThemeContentParser
{
	/// <summary>
	/// The content-type name this parser handles, such as "long" or "color".
	/// </summary>
	public abstract string ContentType { get; }
	public abstract ConfigOption Parse(string content);
}

public class ThemeLongParser : ThemeContentParser
{
	public override string ContentType { get { return "long"; } }
	/// <summary>
	/// The text is trimmed and parsed with the invariant culture, so the result does not depend on
	/// the device locale. Text that is not a number, or is outside the long range, throws.
	/// </summary>
	public override ConfigOption Parse(string content) { return new LongConfigOption(content, long.Parse(content.Trim(), CultureInfo.InvariantCulture)); }
}

public class ThemeBoolParser : ThemeContentParser
{
	public override string ContentType { get { return "boolean"; } }
	public override ConfigOption Parse(string content)
	{
		string c = content.Trim();
		// "1" and "0" are tried first because bool.Parse accepts only "true" or "false" (in any
		// case). Anything else throws FormatException from bool.Parse.
		if (c == "1") return new BoolConfigOption(content, true);
		if (c == "0") return new BoolConfigOption(content, false);
		return new BoolConfigOption(content, bool.Parse(c));
	}
}

public class ThemeDoubleParser : ThemeContentParser
{
	public override string ContentType { get { return "double"; } }
	/// <summary>
	/// The invariant culture makes '.' the decimal separator on every device, so "0.5" reads as one
	/// half.
	/// </summary>
	public override ConfigOption Parse(string content) { return new DoubleConfigOption(content, double.Parse(content.Trim(), CultureInfo.InvariantCulture)); }
}

public class ThemeStringParser : ThemeContentParser
{
	public override string ContentType { get { return "string"; } }
	/// <summary>
	/// Any text is accepted, including an empty string, so this parser never throws.
	/// </summary>
	public override ConfigOption Parse(string content) { return new StringConfigOption(content); }
}

public class ThemeImageParser : ThemeContentParser
{
	public override string ContentType { get { return "image"; } }
	/// <summary>
	/// Only null or empty text is rejected; the URL's form is not checked. The sound and file
	/// parsers below follow the same rule.
	/// </summary>
	public override ConfigOption Parse(string content) { if (string.IsNullOrEmpty(content)) throw new FormatException("empty image url"); return ImageConfigOption.Create(content); }
}

public class ThemeSoundParser : ThemeContentParser
{
	public override string ContentType { get { return "audio"; } }
	public override ConfigOption Parse(string content) { if (string.IsNullOrEmpty(content)) throw new FormatException("empty audio url"); return SoundConfigOption.Create(content); }
}

public class ThemeFileParser : ThemeContentParser
{
	public override string ContentType { get { return "file"; } }
	public override ConfigOption Parse(string content) { if (string.IsNullOrEmpty(content)) throw new FormatException("empty file url"); return FileConfigOption.Create(content); }
}

/// <summary>"#RRGGBB[AA]" or "r,g,b[,a]" (0-1 floats).</summary>
public class ThemeColorParser : ThemeContentParser
{
	public override string ContentType { get { return "color"; } }
	public override ConfigOption Parse(string content)
	{
		string c = content.Trim();
		// Channels start at 1, so a colour given without alpha stays opaque.
		float[] v = new float[] { 1, 1, 1, 1 };
		if (c.StartsWith("#"))
		{
			c = c.Substring(1);
			if (c.Length != 6 && c.Length != 8) throw new FormatException(content);
			// Each hex pair becomes one channel divided by 255. For example, "#FF8000" gives 1,
			// 128/255 ≈ 0.502 and 0, with alpha left at 1; eight digits set alpha too. Non-hex
			// characters make int.Parse throw.
			for (int i = 0; i < c.Length / 2; i++) v[i] = int.Parse(c.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
		}
		else
		{
			string[] parts = c.Split(',');
			// The comma form needs three or four parts. The values are used as given, without
			// scaling, so "1,0.5,0" becomes (1, 0.5, 0, 1).
			if (parts.Length < 3 || parts.Length > 4) throw new FormatException(content);
			for (int i = 0; i < parts.Length; i++) v[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		}
		// The colour option keeps the untrimmed original text, not the text with the '#' removed.
		return new ColorConfigOption(content, new Color(v[0], v[1], v[2], v[3]));
	}
}
#endregion

#region Processors
/// <summary>Marker of the object that merges all configuration sources (ValtelorConfigurationManager).</summary>
public interface IMasterConfigurationProcessor
{
}

/// <summary>
/// For each defaults source (resources, disc, server) there is one success event and three failure
/// events: failure, invalid and exception. For the server source, "invalid" carries the whole
/// response instead of a message. Writing to disc has only success and exception events.
/// </summary>
public interface IDefaultConfigurationProcessor
{
	event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromResources;
	event Action<string> onDefaultsLoadedFromResourcesFailure;
	event Action<string> onDefaultsLoadedFromResourcesInvalid;
	event Action<Exception> onDefaultsLoadedFromResourcesException;

	event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromDisc;
	event Action<string> onDefaultsLoadedFromDiscFailure;
	event Action<string> onDefaultsLoadedFromDiscInvalid;
	event Action<Exception> onDefaultsLoadedFromDiscException;

	event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromServer;
	event Action<string> onDefaultsLoadedFromServerFailure;
	event Action<ValtelorResponse> onDefaultsLoadedFromServerInvalid;
	event Action<Exception> onDefaultsLoadedFromServerException;

	event Action<IDefaultConfigurationProcessor> onDefaultsWriteSuccess;
	event Action<Exception> onDefaultsWriteException;

	bool IsDefaultOnDisc();
	void LoadDefaultsFromAllSources();
	void LoadDefaultsFromResources();
	void ReadDefaultsFromDisc();
	void GetDefaultsFromServer();
	void WriteDefaultsToDisc();
	ConfigDescriptorResponse ConvertDefaultsToConfigDescriptorResponse(ValtelorConfigurationContainer defaults);
	/// <summary>
	/// The defaults container that the load methods fill and that WriteDefaultsToDisc and the
	/// conversion work from.
	/// </summary>
	ValtelorConfigurationContainer Defaults { get; set; }
}

public interface IBrandConfigurationProcessor
{
	/// <summary>
	/// Brands come only from the server and have the same success, failure, invalid and exception
	/// event pattern as the defaults.
	/// </summary>
	event Action<IBrandConfigurationProcessor> onBrandsLoadedFromServer;
	event Action<string> onBrandsLoadedFromServerFailure;
	event Action<ValtelorResponse> onBrandsLoadedFromServerInvalid;
	event Action<Exception> onBrandsLoadedFromServerException;

	event Action<IBrandConfigurationProcessor> onBrandsWriteSuccess;
	event Action<Exception> onBrandsWriteException;

	void GetBrandsFromServer();
	ConfigDescriptorResponse ConvertBrandsToConfigDescriptorResponse(ValtelorConfigurationContainer brands);
	ValtelorConfigurationContainer Brands { get; set; }
}
#endregion

/// <summary>The player's chosen index per configuration key, kept in PlayerPrefs on every change ("-1" when none is chosen).</summary>
public class SelectedConfiguration
{
	/// <summary>
	/// All selections are stored as a single JSON dictionary under this one PlayerPrefs key.
	/// </summary>
	private const string PrefsKey = "ValtelorSelectedConfiguration";
	private Dictionary<string, string> indices = new Dictionary<string, string>();

	public static SelectedConfiguration Load(List<string> keys)
	{
		SelectedConfiguration selected = new SelectedConfiguration();
		// An empty string means nothing has been saved yet, so deserializing is skipped.
		string saved = PlayerPrefs.GetString(PrefsKey, string.Empty);
		if (!string.IsNullOrEmpty(saved))
		{
			try
			{
				// Saved text that reads as JSON null is replaced with an empty dictionary. On an
				// exception the fresh empty dictionary is kept and only a warning is logged.
				selected.indices = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(saved) ?? new Dictionary<string, string>();
			}
			catch (Exception ex)
			{
				Debug.LogWarning("SelectedConfiguration: saved selection unreadable, starting afresh. " + ex.Message);
			}
		}
		// Each requested key that is not stored gets "-1". Saved keys that are not in the list
		// stay as they are. Load itself writes nothing back to PlayerPrefs.
		foreach (string key in keys)
		{
			if (!selected.indices.ContainsKey(key)) selected.indices[key] = "-1";
		}
		return selected;
	}

	public string GetIndexForKey(string key)
	{
		string index;
		// A null key or an unknown key gives "-1" instead of throwing.
		return (key != null && indices.TryGetValue(key, out index)) ? index : "-1";
	}

	public void SetIndexForKey(string key, string index)
	{
		// A null key throws ArgumentNullException from the dictionary before anything is saved.
		indices[key] = index;
		// Every change rewrites the whole dictionary at once, so the stored selection never lags
		// behind memory.
		Save();
	}

	public void Save()
	{
		PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(indices));
		// PlayerPrefs.Save flushes to storage immediately instead of waiting for the application
		// to quit.
		PlayerPrefs.Save();
	}
}

/// <summary>Result of fetching a configured image.</summary>
public struct TextureFetchResponse
{
	public string Identifier;
	public Texture2D Resource;
	public Exception Exception;

	public bool ResourceIsValid()
	{
		// A result counts as usable only when a texture is present and no exception was recorded.
		return Resource != null && Exception == null;
	}
}

/// <summary>Result of fetching a configured sound.</summary>
public struct AudioFetchResponse
{
	public string Identifier;
	public AudioClip Resource;
	public Exception Exception;

	public bool ResourceIsValid()
	{
		// Same rule for sounds: a clip must be present and no exception recorded.
		return Resource != null && Exception == null;
	}
}

// Named by "using" in TestDefaultConfigurationProcessor and AppDataHelper; nothing is used from them.
namespace Valtelor.Logging
{
}

namespace Valtelor.Services.Responses.Account
{
}
