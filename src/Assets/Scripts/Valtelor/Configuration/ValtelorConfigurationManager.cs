/*
 * Keeps one configuration built from up to four sources: bundled resources, a disc copy, the
 * default server and the brand server. Init registers a container for each source and sets a
 * preference order. Lookups walk that order and take the first container that answers.
 * UpdateMaster asks the registered processors to load. Their events store each result and set the
 * container's doneLoading and loadFailed flags, and Update polls those flags every frame, firing
 * onMasterConfigurationLoaded once every source has finished. Selected indexes per key are kept in
 * SelectedConfiguration. Image and audio options are loaded from Resources or through a disc/web
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Valtelor;
using Valtelor.Services.Responses;

public class ValtelorConfigurationManager : SingletonScript<ValtelorConfigurationManager>, IMasterConfigurationProcessor {

	#region Private Classes
	/// <summary>
	/// Maps each source name (a SourceLocations value as a string) to its container. Every query
	/// walks PreferenceOrder rather than the dictionary itself, so the order set by Init decides
	/// which source wins. Each name in PreferenceOrder must also be a dictionary key, or the
	/// indexer throws KeyNotFoundException.
	/// </summary>
	private class SourcedValtelorConfigurationContainerList : Dictionary<string , SourcedValtelorConfigurationContainer>
	{
		/// <summary>
		/// Starts empty, so before SetPreferenceOrder runs every query finds nothing: HasGroup is
		/// false, key lists are null and option lookups are null.
		/// </summary>
		private List<string> PreferenceOrder = new List<string>();

		public void SetPreferenceOrder(List<string> preferenceOrder)
		{
			// Stores the caller's list itself, not a copy; the first entry has the highest
			// priority.
			PreferenceOrder = preferenceOrder;
		}

		/// <summary>
		/// True as soon as any container in preference order knows the group; containers whose
		/// source has not loaded yet (container still null) are skipped.
		/// </summary>
		internal bool HasGroup(string groupName)
		{
			bool hasGroup = false;
			
			foreach(string key in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[key];
				
				if(container.container != null && container.container.HasGroup(groupName))
				{
					hasGroup = true;
					break;
				}
			}
			
			return hasGroup;
		}
		
		/// <summary>
		/// Returns the key list of the highest-priority container that has the group. Lists from
		/// lower-priority containers are not merged in. Returns null when no loaded container has
		/// the group, and callers check for that null.
		/// </summary>
		internal string[] GetKeyListForGroup(string groupName)
		{
			string[] keyList = null;
			
			foreach(string key in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[key];
				
				if(container.container != null && container.container.HasGroup(groupName))
				{
					keyList = container.container.GetGroup(groupName);
					break;
				}
			}
			
			return keyList;
		}

		/// <summary>
		/// Only enabled containers are touched, so disabled ones keep doneLoading = true from their
		/// constructor and go on counting as loaded. Update calls this with false after firing the
		/// loaded event, which clears both flags so the event does not fire again on the next
		/// frame.
		/// </summary>
		internal void setLoadedForAll(bool loaded)
		{
			foreach(string key in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[key];

				if(container.enabled)
				{
					container.doneLoading = loaded;
					container.loadFailed = loaded;
				}
			}
		}

		/// <summary>
		/// Searches by the composed "key_index" string, not the bare key. The first container in
		/// preference order whose current options contain it supplies the option, so a brand value
		/// hides the same entry in the defaults. Returns null when no container has it.
		/// </summary>
		internal ConfigOption GetConfigOptionForKeyIndex(string keyIndex)
		{
			ConfigOption configOption = null;

			foreach(string key in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[key];
				
				if(container.container != null)
				{
					ValtelorOptionsDictionary dictionary = container.container.GetCurrentOptions();
					
					if(dictionary.ContainsKey(keyIndex))
					{
						dictionary.TryGetValue(keyIndex, out configOption);
						break;
					}
				}
			}
			
			return configOption;
		}

		/// <summary>
		/// Reads each key's selection through the singleton Instance, because this nested class has
		/// no reference to its outer manager. Keys come from the highest-priority container with
		/// the group; an unknown group gives an empty dictionary.
		/// </summary>
		internal ValtelorSelectedIndexDictionary GetSelectedIndiciesForGroup(string groupName)
		{
			ValtelorSelectedIndexDictionary selectedIndicies = new ValtelorSelectedIndexDictionary();
			string[] keys = GetKeyListForGroup(groupName);
			
			if(keys != null)
			{
				foreach(string key in keys)
				{
					string index = Instance.GetSelectedIndexForKey(key);

					selectedIndicies.Add(key, index);
				}
			}
			
			return selectedIndicies;
		}
		
		/// <summary>
		/// Same pattern as GetSelectedIndiciesForGroup, but it resolves each key to the option at
		/// its selected index. A key whose selected entry is missing from every container is still
		/// added, with a null value.
		/// </summary>
		internal ValtelorSelectedConfigOptionDictionary GetSelectedConfigOptionsForGroup(string groupName)
		{
			ValtelorSelectedConfigOptionDictionary configOptionDictionary = new ValtelorSelectedConfigOptionDictionary();
			string[] keys = GetKeyListForGroup(groupName);
			
			if(keys != null)
			{
				foreach(string key in keys)
				{
					ConfigOption configOption = Instance.GetSelectedConfigOptionForKey(key);
					
					configOptionDictionary.Add(key, configOption);
				}
			}
			
			return configOptionDictionary;
		}

		/// <summary>
		/// Collects the known key-index values for the key from every loaded container. The
		/// Dictionary is used as a set, where only its keys matter, so a value that several sources
		/// report appears once in the result.
		/// </summary>
		internal string[] GetAllKeyIndexValuesForKey(string key)
		{
			Dictionary<string, byte> allValuesUnique = new Dictionary<string, byte>();

			foreach(string containerKey in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[containerKey];
				
				if(container.container != null)
				{
					List<string> values = container.container.GetKnownKeyIndexValuesForKey(key);
					
					foreach(string value in values)
					{
						allValuesUnique[value] = 0;
					}
				}
			}
			
			string[] valueList = new string[allValuesUnique.Keys.Count];
			allValuesUnique.Keys.CopyTo(valueList, 0);
			
			return valueList;
		}

		/// <summary>
		/// Same union as GetAllKeyIndexValuesForKey, but over GetKnownIndexValuesForKey. For
		/// example, if one source reports "0","1" and another "1","2", the result holds "0", "1"
		/// and "2" once each.
		/// </summary>
		internal string[] GetAllIndexValuesForKey(string key)
		{
			Dictionary<string, byte> allValuesUnique = new Dictionary<string, byte>();
			
			foreach(string containerKey in PreferenceOrder)
			{
				SourcedValtelorConfigurationContainer container = this[containerKey];
				
				if(container.container != null)
				{
					List<string> values = container.container.GetKnownIndexValuesForKey(key);
					
					foreach(string value in values)
					{
						allValuesUnique[value] = 0;
					}
				}
			}
			
			string[] valueList = new string[allValuesUnique.Keys.Count];
			allValuesUnique.Keys.CopyTo(valueList, 0);
			
			return valueList;
		}

		/// <summary>
		/// For each key of the group, it builds the "key_index" string and resolves it across all
		/// sources. So for one group, different keys can come from different sources.
		/// </summary>
		internal ValtelorOptionsDictionary GetConfigOptionsForGroupIndex(string groupName, string index)
		{
			ValtelorOptionsDictionary dictionary = new ValtelorOptionsDictionary();
			string[] keys = GetKeyListForGroup(groupName);
			
			if(keys == null)
			{
				return dictionary;
			}
			
			foreach(string key in keys)
			{
				// KeyFormatString places the separator between key and index: key "Logo" with
				// index "2" gives "Logo_2".
				string keyIndex = string.Format(KeyFormatString, key, index, Separator);

				ConfigOption configOption = GetConfigOptionForKeyIndex(keyIndex);
				
				// Keys with no entry at this index are left out, so the dictionary can hold fewer
				// entries than the group has keys.
				if(configOption != null)
				{
					dictionary[key] = configOption;
				}
			}
			
			return dictionary;
		}
	}

	/// <summary>
	/// Load state for one source. internalLoaded() treats it as finished when disabled, loaded or
	/// failed.
	/// </summary>
	private class SourcedValtelorConfigurationContainer
	{
		public string source;
		/// <summary>
		/// No shown code reads or sets this field after construction.
		/// </summary>
		public bool currentlyCopying;
		/// <summary>
		/// Set to !enabled in the constructor, so a disabled source counts as already loaded and
		/// does not hold back Update's completion check.
		/// </summary>
		public bool doneLoading;
		public bool loadFailed;
		public bool enabled;
		/// <summary>
		/// Stays null until the source's success handler stores the processor's result. Every
		/// lookup skips a null container.
		/// </summary>
		public ValtelorConfigurationContainer container;

		public SourcedValtelorConfigurationContainer(string source, bool enabled)
		{
			this.source = source;
			currentlyCopying = false;
			doneLoading = !enabled;
			loadFailed = false;
			container = null;
			this.enabled = enabled;
		}

		internal bool HasGroup(string groupName)
		{
			bool hasGroup = false;

			if(container != null)
			{
				hasGroup = container.HasGroup(groupName);
			}

			return hasGroup;
		}

		/// <summary>
		/// A failed load also counts as finished. Update therefore reports the master configuration
		/// as loaded even when some sources failed, and those failures go out on their own events.
		/// </summary>
		internal bool internalLoaded()
		{
			if(!enabled)
			{
				return true;
			}

			if(doneLoading || loadFailed)
			{
				return true;
			}
			return false;
		}
	}
	#endregion

	#region Private Enums
	/// <summary>
	/// The names, through ToString(), are the dictionary keys for the containers. Renaming a member
	/// changes the key used by Init, Update and every handler in the same way.
	/// </summary>
	private enum SourceLocations
	{
		DEFAULTS_RESOURCES,
		DEFAULTS_DISC,
		DEFAULTS_SERVER,
		BRANDS_SERVER
	}
	#endregion

	#region Delegates
	/// <summary>
	/// Chooses whether a URL is loaded from Resources (true) or fetched from disc or the web
	/// (false).
	/// </summary>
	public delegate bool ResourceFilterDelegate(string url);
	/// <summary>
	/// Turns a URL into the path passed to Resources.Load.
	/// </summary>
	public delegate string ResourceManipulationDelegate(string url);
	#endregion

	#region Public Events
	public event Action<IMasterConfigurationProcessor> onMasterConfigurationLoaded;
	public event Action<string> onMasterConfigurationLoadedFailure;
	public event Action<string> onMasterConfigurationLoadedInvalid;
	public event Action<Exception> onMasterConfigurationLoadedException;
	#endregion

	#region Public Readonly Variables
	/// <summary>
	/// Cache folder passed to ValtelorIO.FetchAsset for sound assets.
	/// </summary>
	public const string CONFIG_AUDIO_LOCATION = "Valtelor/Configuration/Audio";
	/// <summary>
	/// Cache folder passed to the menu cache lookup for image assets.
	/// </summary>
	public const string CONFIG_IMAGE_LOCATION = "Valtelor/Configuration/Images";
	#endregion

	#region Private Readonly Variables
	private const string Separator = "_";
	/// <summary>
	/// Arguments are given as (key, index, Separator), so {2} puts the separator between key and
	/// index, giving "key_index".
	/// </summary>
	private const string KeyFormatString = "{0}{2}{1}";
	/// <summary>
	/// Prefix that DefaultFilter looks for and DefaultManipulation strips off.
	/// </summary>
	private const string ResourcesIdent = "resources://";
	#endregion
	
	#region Public Variables
	/// <summary>
	/// When true, Init starts loading straight away through UpdateMaster.
	/// </summary>
	public bool UpdateOnStartup = true;
	public int UpdateIntervalSeconds = 1200;
	#endregion

	#region Private Variables
	/// <summary>
	/// These four flags are read directly by Init to enable sources. They must be set before Init,
	/// because later changes do not touch containers that already exist.
	/// </summary>
	private bool useDefaultResourcesConfiguration;
	private bool useDefaultDiscConfiguration;
	private bool useDefaultServerConfiguration;
	private bool useBrandServerConfiguration;
	private bool lowerAppVersionBrandSupport;
	private string minAppVersionSupported;
	
	private SourcedValtelorConfigurationContainerList SourcedConfigurationContainers = new SourcedValtelorConfigurationContainerList();
	
	private IDefaultConfigurationProcessor DefaultConfigurationProcessor;
	private IBrandConfigurationProcessor BrandConfigurationProcessor;
	
	private SelectedConfiguration currentSelectedOptions;
	
	private Dictionary<string, string> liveToResourceMapping = new Dictionary<string, string>();
	
	private ValtelorContentTypeDictionary configKeyContentTypes = new ValtelorContentTypeDictionary();
	private ValtelorParserDictionary contentParsers = new ValtelorParserDictionary();
	#endregion

	#region Public Properties
	#region Boolean Properties
	/// <summary>
	/// Reports false while no default processor is registered, whatever the stored flag says.
	/// UpdateMaster reads these properties, so without a registered processor nothing is requested.
	/// </summary>
	public bool UseDefaultResourcesConfiguration
	{
		get
		{
			if(DefaultConfigurationProcessor.IsNull())
			{
				return false;
			}
			else
			{
				return useDefaultResourcesConfiguration;
			}
		}
		
		set
		{
			useDefaultResourcesConfiguration = value;
		}
	}
	
	public bool UseDefaultDiscConfiguration
	{
		get
		{
			if(DefaultConfigurationProcessor.IsNull())
			{
				return false;
			}
			else
			{
				return useDefaultDiscConfiguration;
			}
		}
		
		set
		{
			useDefaultDiscConfiguration = value;
		}
	}
	public bool UseDefaultServerConfiguration
	{
		get
		{
			if(DefaultConfigurationProcessor.IsNull())
			{
				return false;
			}
			else
			{
				return useDefaultServerConfiguration;
			}
		}
		
		set
		{
			useDefaultServerConfiguration = value;
		}
	}

	/// <summary>
	/// Like the default-source properties, this depends on a registered brand processor.
	/// </summary>
	public bool UseBrandServerConfiguration
	{
		get
		{
			if(BrandConfigurationProcessor.IsNull())
			{
				return false;
			}
			else
			{
				return useBrandServerConfiguration;
			}
		}
		
		set
		{
			useBrandServerConfiguration = value;
		}
	}
	#endregion

	public bool LowerAppVersionBrandSupport
	{
		get
		{
			return lowerAppVersionBrandSupport;
		}
		
		set
		{
			lowerAppVersionBrandSupport = value;
		}
	}

	public string MinAppVersionSupported
	{
		get
		{
			return minAppVersionSupported;
		}
		
		set
		{
			minAppVersionSupported = value;
		}
	}

	/// <summary>
	/// Loaded lazily on first access, using the keys registered through SetContentTypeForKey at
	/// that moment. Keys added later are not passed to Load. Assigning a new value saves it at
	/// once.
	/// </summary>
	private SelectedConfiguration CurrentSelectedOptions
	{
		get
		{
			if(currentSelectedOptions == null)
			{
				currentSelectedOptions = SelectedConfiguration.Load(GetKeys());
			}
			return currentSelectedOptions;
		}
		
		set
		{
			currentSelectedOptions = value;
			currentSelectedOptions.Save();
		}
	}

	/// <summary>
	/// Resolves the option at the key's currently selected index, not a fixed index.
	/// </summary>
	public ConfigOption this[string selectedOptionKey]
	{
		get
		{
			return GetSelectedConfigOptionForKey(selectedOptionKey);
		}
	}

	public ResourceFilterDelegate FilterDelegate
	{
		// Write-only from outside. The fetch methods read it and fall back to DefaultFilter when
		// it is null.
		private get;
		set;
	}

	public ResourceManipulationDelegate ManipulationDelegate
	{
		private get;
		set;
	}
	#endregion

	#region Init Methods
	/// <summary>
	/// Registers the built-in parsers so ParseContent works before any source loads.
	/// </summary>
	protected override void InternalInit()
	{
		SetInitialParsers();
	}

	public override void Init()
	{
		base.Init();
		// Clear is needed because AddSource uses Dictionary.Add, which throws on a duplicate key
		// if Init runs more than once.
		SourcedConfigurationContainers.Clear();
		
		// Each source is enabled from its private field, not from the property, so a source can be
		// enabled here even if its processor is not registered. Update then waits for its flags.
		AddSource(SourceLocations.DEFAULTS_RESOURCES.ToString(), useDefaultResourcesConfiguration);
		AddSource(SourceLocations.DEFAULTS_DISC.ToString(), useDefaultDiscConfiguration);
		AddSource(SourceLocations.DEFAULTS_SERVER.ToString(), useDefaultServerConfiguration);
		AddSource(SourceLocations.BRANDS_SERVER.ToString(), useBrandServerConfiguration);
		
		/*	List holds higher order (higher priority) first.
		 * 
		 *  1) BRANDS_SERVER
		 *  2) DEFAULTS_SERVER
		 *  3) DEFAULTS_DISC
		 *  4) DEFAULTS_RESOURCES
		 * 
		 */
		List<string> preferenceOrder = new List<string>();
		preferenceOrder.Add(SourceLocations.BRANDS_SERVER.ToString());
		preferenceOrder.Add(SourceLocations.DEFAULTS_SERVER.ToString());
		preferenceOrder.Add(SourceLocations.DEFAULTS_DISC.ToString());
		preferenceOrder.Add(SourceLocations.DEFAULTS_RESOURCES.ToString());
		SourcedConfigurationContainers.SetPreferenceOrder(preferenceOrder);

		// Loading starts only after the preference order is set, so handlers that fire during
		// UpdateMaster find every container in place.
		if(UpdateOnStartup)
		{			
			UpdateMaster();
		}
	}
	#endregion

	#region Public Configuration Methods
	/// <summary>
	/// Returns an empty string, not null, for a key with no content type.
	/// </summary>
	public string GetContentTypeForKey(string key)
	{
		string contentType = string.Empty;
		if(configKeyContentTypes.ContainsKey(key))
		{
			contentType = configKeyContentTypes[key];
		}
		return contentType;
	}

	public void SetContentTypeForKey(string key, string contentType)
	{
		configKeyContentTypes[key] = contentType;
	}

	/// <summary>
	/// Returns null and logs an error when no parser is registered for the content type. Otherwise
	/// it returns whatever the parser produces.
	/// </summary>
	public ConfigOption ParseContent(string contentType, string content)
	{
		ConfigOption option = null;
		ThemeContentParser parser = GetContentParser(contentType);

		if(parser.IsNull())
		{
			Debug.LogError(string.Format("There is not a parser defined for the content type of {0}", contentType));
		}
		else
		{
			option = parser.Parse(content);
		}

		return option;
	}

	/*
	 The content parsers are looked up by their content type.  If a content type does not have a defined
	 content parser, then NULL will be returned instead of a ThemeContentParser instance.
	 */
	public ThemeContentParser GetContentParser(string contentType)
	{
		ThemeContentParser parser = null;
		
		if(contentParsers.ContainsKey(contentType))
		{
			parser = contentParsers[contentType];
		}
		
		return parser;
	}
	
	/// <summary>
	/// Stores the parser under its own ContentType, replacing any parser already registered for
	/// that type.
	/// </summary>
	public void SetContentParser(ThemeContentParser parser)
	{
		SetContentParser(parser.ContentType, parser);
	}
	
	public void SetContentParser(string contentType, ThemeContentParser parser)
	{
		contentParsers[contentType] = parser;
	}
	#endregion

	#region Valtelor Monobehaviour Methods
	private void Start()
	{
	}

	/// <summary>
	/// Polled every frame. Each source must report finished, and at least one must be enabled,
	/// before the loaded event fires. Before Init the dictionary is empty, so anyEnabled stays
	/// false and nothing fires.
	/// </summary>
	private void Update()
	{
		bool diskDone = false;
		bool resourcesDone = false;
		bool serverDone = false;
		bool brandDone = false;
		
		SourcedValtelorConfigurationContainer container = null;
		
		if(SourcedConfigurationContainers.TryGetValue(SourceLocations.DEFAULTS_DISC.ToString(), out container))
		{
			// A source missing from the dictionary leaves its flag false and blocks the event.
			// Init adds all four, so this only happens before Init.
			diskDone = container.internalLoaded();
		}
		
		if(SourcedConfigurationContainers.TryGetValue(SourceLocations.DEFAULTS_RESOURCES.ToString(), out container))
		{
			resourcesDone = container.internalLoaded();
		}
		
		if(SourcedConfigurationContainers.TryGetValue(SourceLocations.DEFAULTS_SERVER.ToString(), out container))
		{
			serverDone = container.internalLoaded();
		}
		
		if(SourcedConfigurationContainers.TryGetValue(SourceLocations.BRANDS_SERVER.ToString(), out container))
		{
			brandDone = container.internalLoaded();
		}
		
		bool anyEnabled = false;
		foreach(SourcedValtelorConfigurationContainer source in SourcedConfigurationContainers.Values)
		{
			anyEnabled |= source.enabled;
		}
		
		if(anyEnabled && diskDone && resourcesDone && serverDone && brandDone)
		{
			// After firing, the enabled sources' flags are reset so the event fires once per
			// completed round. The next round starts when the handlers set the flags again.
			onMasterConfigurationLoaded.SafeFire(this);
			SourcedConfigurationContainers.setLoadedForAll(false);
		}
	}
	
	/// <summary>
	/// Detaches every handler so the processors' events no longer point at this destroyed object,
	/// then drops both processor references.
	/// </summary>
	private void OnDestroy()
	{
		UnregisterDefaultConfigurationProcessor();
		UnregisterBrandConfigurationProcessor();
	}

	/// <summary>
	/// Registers the eight built-in parsers, keyed by each parser's own ContentType. If two share a
	/// content type, the later one wins.
	/// </summary>
	void SetInitialParsers()
	{
		ThemeContentParser parser = null;
		
		parser = new ThemeLongParser();
		SetContentParser(parser);
		
		parser = new ThemeBoolParser();
		SetContentParser(parser);
		
		parser = new ThemeDoubleParser();
		SetContentParser(parser);
		
		parser = new ThemeStringParser();
		SetContentParser(parser);
		
		parser = new ThemeImageParser();
		SetContentParser(parser);
		
		parser = new ThemeSoundParser();
		SetContentParser(parser);
		
		parser = new ThemeFileParser();
		SetContentParser(parser);
		
		parser = new ThemeColorParser();
		SetContentParser(parser);
	}
	#endregion
	
	#region Code for storing and synching with selected options
	/// <summary>
	/// For every registered key, a selected index of "-1" is replaced by "0", so each key falls
	/// back to its first option. For example, keys A="-1" and B="3" become A="0" and B="3". Save
	/// runs once, and only if something changed.
	/// </summary>
	private void UpdateSelectedConfigurationAvailableKeys(ref ValtelorConfigurationContainer container)
	{
		bool foundKeyWithoutDefaultValue = false;
		
		List<string> keys = GetKeys();
		
		foreach(string key in keys)
		{
			string index = CurrentSelectedOptions.GetIndexForKey(key);
			
			if(index.Equals("-1"))
			{
				CurrentSelectedOptions.SetIndexForKey(key, "0");
				foundKeyWithoutDefaultValue = true;
			}    
		}

		if(foundKeyWithoutDefaultValue)
		{
			CurrentSelectedOptions.Save();
		}
	}
	#endregion
	
	#region Private Code
	/// <summary>
	/// Dictionary.Add throws on a duplicate source name, which is why Init clears the list first.
	/// </summary>
	private void AddSource(string source, bool enabled)
	{
		SourcedConfigurationContainers.Add(source, new SourcedValtelorConfigurationContainer(source, enabled));
	}
	
	/// <summary>
	/// Stores the processor and subscribes all fourteen handlers. Replacing a processor without
	/// calling UnregisterDefaultConfigurationProcessor first leaves the earlier processor's events
	/// subscribed. It should be registered before UpdateMaster runs, since the Use* properties read
	/// false until then.
	/// </summary>
	public void RegisterDefaultConfigurationProcessor(IDefaultConfigurationProcessor defaultConfigurationProcessor)
	{
		DefaultConfigurationProcessor = defaultConfigurationProcessor;
		
		DefaultConfigurationProcessor.onDefaultsLoadedFromDisc += OnDefaultsLoadedFromDisc;
		DefaultConfigurationProcessor.onDefaultsLoadedFromDiscException += OnDefaultsLoadedFromDiscException;
		DefaultConfigurationProcessor.onDefaultsLoadedFromDiscFailure += OnDefaultsLoadedFromDiscFailure;
		DefaultConfigurationProcessor.onDefaultsLoadedFromDiscInvalid += OnDefaultsLoadedFromDiscInvalid;
		
		DefaultConfigurationProcessor.onDefaultsLoadedFromResources += OnDefaultsLoadedFromResources;
		DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesException += OnDefaultsLoadedFromResourcesException;
		DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesFailure += OnDefaultsLoadedFromResourcesFailure;
		DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesInvalid += OnDefaultsLoadedFromResourcesInvalid;
		
		DefaultConfigurationProcessor.onDefaultsLoadedFromServer += OnDefaultsLoadedFromServer;
		DefaultConfigurationProcessor.onDefaultsLoadedFromServerException += OnDefaultsLoadedFromServerException;
		DefaultConfigurationProcessor.onDefaultsLoadedFromServerFailure += OnDefaultsLoadedFromServerFailure;
		DefaultConfigurationProcessor.onDefaultsLoadedFromServerInvalid += OnDefaultsLoadedFromServerInvalid;
		
		DefaultConfigurationProcessor.onDefaultsWriteException += OnDefaultsWriteException;
		DefaultConfigurationProcessor.onDefaultsWriteSuccess += OnDefaultsWriteSuccess;
	}
	
	/// <summary>
	/// Stores the brand processor and subscribes its six handlers. Registration should happen
	/// before UpdateMaster, since UseBrandServerConfiguration reads false until then.
	/// </summary>
	public void RegisterBrandConfigurationProcessor(IBrandConfigurationProcessor brandConfigurationProcessor)
	{
		BrandConfigurationProcessor = brandConfigurationProcessor;
		
		BrandConfigurationProcessor.onBrandsLoadedFromServer += OnBrandsLoadedFromServer;
		BrandConfigurationProcessor.onBrandsLoadedFromServerException += OnBrandsLoadedFromServerException;
		BrandConfigurationProcessor.onBrandsLoadedFromServerFailure += OnBrandsLoadedFromServerFailure;
		BrandConfigurationProcessor.onBrandsLoadedFromServerInvalid += OnBrandsLoadedFromServerInvalid;
		
		BrandConfigurationProcessor.onBrandsWriteException += OnBrandsWriteException;
		BrandConfigurationProcessor.onBrandsWriteSuccess += OnBrandsWriteSuccess;
	}
	
	/// <summary>
	/// Safe to call when nothing is registered: the null check skips the unsubscribes, and the
	/// reference is cleared either way. Afterwards the Use* default properties read false.
	/// </summary>
	public void UnregisterDefaultConfigurationProcessor()
	{
		if(DefaultConfigurationProcessor.IsNotNull())
		{
			DefaultConfigurationProcessor.onDefaultsLoadedFromDisc -= OnDefaultsLoadedFromDisc;
			DefaultConfigurationProcessor.onDefaultsLoadedFromDiscException -= OnDefaultsLoadedFromDiscException;
			DefaultConfigurationProcessor.onDefaultsLoadedFromDiscFailure -= OnDefaultsLoadedFromDiscFailure;
			DefaultConfigurationProcessor.onDefaultsLoadedFromDiscInvalid -= OnDefaultsLoadedFromDiscInvalid;
			
			DefaultConfigurationProcessor.onDefaultsLoadedFromResources -= OnDefaultsLoadedFromResources;
			DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesException -= OnDefaultsLoadedFromResourcesException;
			DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesFailure -= OnDefaultsLoadedFromResourcesFailure;
			DefaultConfigurationProcessor.onDefaultsLoadedFromResourcesInvalid -= OnDefaultsLoadedFromResourcesInvalid;
			
			DefaultConfigurationProcessor.onDefaultsLoadedFromServer -= OnDefaultsLoadedFromServer;
			DefaultConfigurationProcessor.onDefaultsLoadedFromServerException -= OnDefaultsLoadedFromServerException;
			DefaultConfigurationProcessor.onDefaultsLoadedFromServerFailure -= OnDefaultsLoadedFromServerFailure;
			DefaultConfigurationProcessor.onDefaultsLoadedFromServerInvalid -= OnDefaultsLoadedFromServerInvalid;
			
			DefaultConfigurationProcessor.onDefaultsWriteException -= OnDefaultsWriteException;
			DefaultConfigurationProcessor.onDefaultsWriteSuccess -= OnDefaultsWriteSuccess;
		}
		
		DefaultConfigurationProcessor = null;
	}
	
	public void UnregisterBrandConfigurationProcessor()
	{
		if(BrandConfigurationProcessor.IsNotNull())
		{
			BrandConfigurationProcessor.onBrandsLoadedFromServer -= OnBrandsLoadedFromServer;
			BrandConfigurationProcessor.onBrandsLoadedFromServerException -= OnBrandsLoadedFromServerException;
			BrandConfigurationProcessor.onBrandsLoadedFromServerFailure -= OnBrandsLoadedFromServerFailure;
			BrandConfigurationProcessor.onBrandsLoadedFromServerInvalid -= OnBrandsLoadedFromServerInvalid;
			
			BrandConfigurationProcessor.onBrandsWriteException -= OnBrandsWriteException;
			BrandConfigurationProcessor.onBrandsWriteSuccess -= OnBrandsWriteSuccess;
		}
		
		BrandConfigurationProcessor = null;
	}

	/// <summary>
	/// Picks processor calls for the enabled default sources. All three together go through
	/// LoadDefaultsFromAllSources. Otherwise resources load alone. Disc plus server reads, fetches
	/// and writes once. Disc alone and server alone each read or fetch and then write. The brand
	/// server is requested separately. Results come back through the handlers, which set the
	/// container flags Update polls.
	/// </summary>
	public void UpdateMaster()
	{
		bool defaultFromResources = UseDefaultResourcesConfiguration;
		bool defaultFromDisc = UseDefaultDiscConfiguration;
		bool defaultFromServer = UseDefaultServerConfiguration;

		if(defaultFromResources && defaultFromDisc && defaultFromServer)
		{
			DefaultConfigurationProcessor.LoadDefaultsFromAllSources();
		}
		else
		{
			if(defaultFromResources)
			{
				DefaultConfigurationProcessor.LoadDefaultsFromResources();
			}

			if(defaultFromDisc && defaultFromServer)
			{
				DefaultConfigurationProcessor.ReadDefaultsFromDisc();
				DefaultConfigurationProcessor.GetDefaultsFromServer();
				DefaultConfigurationProcessor.WriteDefaultsToDisc();
			}
			else
			{
				if(defaultFromDisc)
				{
					DefaultConfigurationProcessor.ReadDefaultsFromDisc();
					DefaultConfigurationProcessor.WriteDefaultsToDisc();
				}
				
				if(defaultFromServer)
				{
					DefaultConfigurationProcessor.GetDefaultsFromServer();
					DefaultConfigurationProcessor.WriteDefaultsToDisc();
				}
			}
		}

		if(UseBrandServerConfiguration)
		{
			BrandConfigurationProcessor.GetBrandsFromServer();
		}
	}
	#endregion
	
	#region Public Methods
	#region Getters
	/// <summary>
	/// Returns a new list, so callers can change it without affecting the registered content types.
	/// </summary>
	public List<string> GetKeys()
	{
		return new List<string>(configKeyContentTypes.Keys);
	}

	/// <summary>
	/// Returns null when no loaded source has the group.
	/// </summary>
	public string[] GetKeysForGroup(string groupName)
	{
		return SourcedConfigurationContainers.GetKeyListForGroup(groupName);
	}
	
	public string[] GetIndexValuesForKey(string key)
	{
		return SourcedConfigurationContainers.GetAllIndexValuesForKey(key);
	}
	
	public string[] GetKeyIndexValuesForKey(string key)
	{
		return SourcedConfigurationContainers.GetAllKeyIndexValuesForKey(key);
	}
	
	/// <summary>
	/// Builds "key_index" from the given index instead of the selected one, then searches all
	/// sources in preference order.
	/// </summary>
	public ConfigOption GetConfigOptionForKeyIndex(string key, string index)
	{
		ConfigOption option = null;
		
		if(CurrentSelectedOptions != null)
		{
			string actualKey = string.Format(KeyFormatString, key, index, Separator);
			
			option = SourcedConfigurationContainers.GetConfigOptionForKeyIndex(actualKey);
		}
		
		return option;
	}
	
	public ValtelorOptionsDictionary GetConfigOptionsForGroupIndex(string groupName, string index)
	{
		return SourcedConfigurationContainers.GetConfigOptionsForGroupIndex(groupName, index);
	}
	
	/// <summary>
	/// Starts from "0" and uses the stored selection when one is available.
	/// </summary>
	public string GetSelectedIndexForKey(string key)
	{     
		string index = "0";
		
		if(CurrentSelectedOptions != null)
		{
			index = CurrentSelectedOptions.GetIndexForKey(key);
		}
		
		return index;
	}
	
	/// <summary>
	/// Two steps: get the selected index, then look up "key_index" across the sources in preference
	/// order.
	/// </summary>
	public ConfigOption GetSelectedConfigOptionForKey(string key)
	{
		ConfigOption option = null;
		
		if(CurrentSelectedOptions != null)
		{
			string index = CurrentSelectedOptions.GetIndexForKey(key);
			string actualKey = string.Format(KeyFormatString, key, index, Separator);
			
			option = SourcedConfigurationContainers.GetConfigOptionForKeyIndex(actualKey);
		}
		
		return option;
	}
	
	public ValtelorSelectedIndexDictionary GetSelectedIndiciesForGroup(string groupName)
	{
		return SourcedConfigurationContainers.GetSelectedIndiciesForGroup(groupName);
	}
	
	public ValtelorSelectedConfigOptionDictionary GetSelectedConfigOptionsForGroup(string groupName)
	{
		return SourcedConfigurationContainers.GetSelectedConfigOptionsForGroup(groupName);
	}
	#endregion
	
	#region Setters
	/// <summary>
	/// No Save is called here, unlike in UpdateSelectedConfigurationAvailableKeys.
	/// </summary>
	public void SetSelectedIndexForKey(string key, string index)
	{
		CurrentSelectedOptions.SetIndexForKey(key, index);
	}
	
	/// <summary>
	/// Gives every key of the group the same index. An unknown group is a no-op.
	/// </summary>
	public void SetSelectedIndexForGroup(string groupName, string index)
	{
		string[] keys = GetKeysForGroup(groupName);
		
		if(keys == null)
		{
			return;
		}
		
		foreach(string key in keys)
		{
			SetSelectedIndexForKey(key, index);
		}
	}
	#endregion
	#endregion
	
	#region Event Handlers
	#region Default Configuration Handlers
	#region Disc
	/// <summary>
	/// On success the container is stored first, so the default-index fill and later lookups can
	/// use it. The flags are then set to finished and not failed.
	/// </summary>
	private void OnDefaultsLoadedFromDisc(IDefaultConfigurationProcessor defaultConfigurationProcessor)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].container = defaultConfigurationProcessor.Defaults;
		UpdateSelectedConfigurationAvailableKeys(ref SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].container);
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].loadFailed = false;
	}
	
	/// <summary>
	/// Failure paths mark the source finished and failed, so Update can still complete, and forward
	/// the exception.
	/// </summary>
	private void OnDefaultsLoadedFromDiscException(Exception ex)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].loadFailed = true;
		onMasterConfigurationLoadedException.SafeFire(ex);
	}
	
	/// <summary>
	/// Same flag handling as the exception path; the message goes to
	/// onMasterConfigurationLoadedFailure.
	/// </summary>
	private void OnDefaultsLoadedFromDiscFailure(string message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].loadFailed = true;
		onMasterConfigurationLoadedFailure.SafeFire(message);
	}
	
	/// <summary>
	/// Same flag handling; the message goes to onMasterConfigurationLoadedInvalid.
	/// </summary>
	private void OnDefaultsLoadedFromDiscInvalid(string message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_DISC.ToString()].loadFailed = true;
		onMasterConfigurationLoadedInvalid.SafeFire(message);
	}
	#endregion
	
	#region Resources
	/// <summary>
	/// Same sequence as the disc handler, applied to the bundled-resources container.
	/// </summary>
	private void OnDefaultsLoadedFromResources(IDefaultConfigurationProcessor defaultConfigurationProcessor)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].container = defaultConfigurationProcessor.Defaults;
		UpdateSelectedConfigurationAvailableKeys(ref SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].container);
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].loadFailed = false;
	}
	
	private void OnDefaultsLoadedFromResourcesException(Exception ex)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].loadFailed = true;
		onMasterConfigurationLoadedException.SafeFire(ex);
	}
	
	private void OnDefaultsLoadedFromResourcesFailure(string message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].loadFailed = true;
		onMasterConfigurationLoadedFailure.SafeFire(message);
	}
	
	private void OnDefaultsLoadedFromResourcesInvalid(string message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_RESOURCES.ToString()].loadFailed = true;
		onMasterConfigurationLoadedInvalid.SafeFire(message);
	}
	#endregion
	
	#region Server
	/// <summary>
	/// Same sequence as the disc handler, applied to the default-server container.
	/// </summary>
	private void OnDefaultsLoadedFromServer(IDefaultConfigurationProcessor defaultConfigurationProcessor)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].container = defaultConfigurationProcessor.Defaults;
		UpdateSelectedConfigurationAvailableKeys(ref SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].container);
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].loadFailed = false;
	}
	
	private void OnDefaultsLoadedFromServerException(Exception ex)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedException.SafeFire(ex);
	}
	
	private void OnDefaultsLoadedFromServerFailure(string message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedFailure.SafeFire(message);
	}
	
	/// <summary>
	/// The server reports an invalid result as a response object, and only its message text is
	/// forwarded.
	/// </summary>
	private void OnDefaultsLoadedFromServerInvalid(ValtelorResponse message)
	{
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.DEFAULTS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedInvalid.SafeFire(message.message);
	}
	#endregion
	
	#region Write
	/// <summary>
	/// Write results do not change any load flag or fire any manager event.
	/// </summary>
	private void OnDefaultsWriteException(Exception ex)
	{
	}
	
	private void OnDefaultsWriteSuccess(IDefaultConfigurationProcessor defaultConfigurationProcessor)
	{
	}
	#endregion
	#endregion
	
	#region Brand Configuration Handlers
	#region Server
	/// <summary>
	/// Same sequence as the default handlers, but it stores brandConfigurationProcessor.Brands.
	/// This container is first in the preference order, so its values override the defaults.
	/// </summary>
	private void OnBrandsLoadedFromServer(IBrandConfigurationProcessor brandConfigurationProcessor)
	{
		Debug.Log("Setting the 'BRANDS_SERVER' container");
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].container = brandConfigurationProcessor.Brands;
		
		Debug.Log("Updating Selected Configuration Available Keys with information from the 'BRANDS_SERVER' container");
		UpdateSelectedConfigurationAvailableKeys(ref SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].container);
		
		Debug.Log("Setting the 'doneLoading' flag to (true) for the 'BRANDS_SERVER' container");
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].doneLoading = true;
		
		Debug.Log("Setting the 'loadFailed' flag to (false) for the 'BRANDS_SERVER' container");
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].loadFailed = false;
	}
	
	private void OnBrandsLoadedFromServerException(Exception ex)
	{
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedException.SafeFire(ex);
	}
	
	private void OnBrandsLoadedFromServerFailure(string message)
	{
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedFailure.SafeFire(message);
	}
	
	/// <summary>
	/// As with the default server, only the response's message text is forwarded.
	/// </summary>
	private void OnBrandsLoadedFromServerInvalid(ValtelorResponse message)
	{
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].doneLoading = true;
		SourcedConfigurationContainers[SourceLocations.BRANDS_SERVER.ToString()].loadFailed = true;
		onMasterConfigurationLoadedInvalid.SafeFire(message.message);
	}
	#endregion
	
	#region Write
	private void OnBrandsWriteException(Exception ex)
	{
	}
	
	private void OnBrandsWriteSuccess(IBrandConfigurationProcessor brandConfigurationProcessor)
	{
	}
	#endregion
	#endregion
	#endregion

	#region Image Loading Methods
	private bool DefaultFilter(string url)
	{
		return (url.StartsWith(ResourcesIdent));
	}

	private string DefaultManipulation(string url)
	{
		if(DefaultFilter(url))
		{
			string[] ids = url.Split(new string[]{ResourcesIdent}, StringSplitOptions.None);

			if(ids.IsNotNull() && ids.Length > 0)
			{
				return ids[ids.Length -1];
			}

			return null;
		}

		return url;
	}

	/// <summary>
	/// The option itself also serves as the response identifier, through its string conversion.
	/// </summary>
	private void FetchImageFromResources(ImageConfigOption location, Action<TextureFetchResponse> callback)
	{
		FetchImageFromResources(location, location, callback);
	}

	private void FetchImageFromResources(ImageConfigOption location, string identifier, Action<TextureFetchResponse> callback)
	{
		FetchImageFromResources(location.ToString(), identifier, callback);
	}

	/// <summary>
	/// The callback runs once, synchronously, in every case. A null location gives
	/// ArgumentNullException. A throw while resolving or loading is wrapped. A load that finishes
	/// without a texture, since Resources.Load returns null for a missing asset, also gets an
	/// exception.
	/// </summary>
	private void FetchImageFromResources(string location, string identifier, Action<TextureFetchResponse> callback)
	{
		TextureFetchResponse response = new TextureFetchResponse();
		response.Identifier = identifier;

		if(location.IsNotNull())
		{
			try
			{
				// A caller-supplied ManipulationDelegate replaces the default prefix stripping.
				ResourceManipulationDelegate manip = DefaultManipulation;

				if(ManipulationDelegate.IsNotNull())
				{
					manip = ManipulationDelegate;
				}

				string resourceLocation = manip(location);
				response.Resource = Resources.Load<Texture2D>(resourceLocation);
			}
			catch(Exception ex)
			{
				response.Exception = new ArgumentException(string.Format("The resource requested could not be loaded from Resources at ({0}) as a Texture2D", location), "location", ex);
			}

			if(response.Exception.IsNull() && response.Resource.IsNull())
			{
				response.Exception = new ArgumentException(string.Format("The resource requested could not be loaded from Resources at ({0}) as a Texture2D", location), "location");
			}
		}
		else
		{
			response.Exception = new ArgumentNullException(string.Format("The resource requested could not be loaded from Resources because the location was  null"), "location");
		}
		
		callback.SafeFire(response);
	}

	/// <summary>
	/// Runs as a coroutine. It asks the menu cache for the image and checks once per frame, at end
	/// of frame, while the asset is IN_PROGRESS. It then turns the final status into either a
	/// texture or an exception. Unlike the Resources path, it skips the callback when the callback
	/// is null.
	/// </summary>
	private IEnumerator FetchImageFromDiscOrWeb(string location, string identifer, Action<TextureFetchResponse> callback)
	{
		ImageAsset asset = MenuManager.Instance.caches.GetAsset(CONFIG_IMAGE_LOCATION, location, true);		
		
		while(asset.assetStatus == AssetStatus.IN_PROGRESS) 
		{
			yield return new WaitForEndOfFrame();
		}
		
		Texture2D responseTexture = null;
		Exception exception = null;
		
		switch(asset.assetStatus)
		{
		case AssetStatus.COMPLETE:				
			responseTexture = asset.actualImage as Texture2D;			
			break;			
		case AssetStatus.BAD_FORMAT:				
			exception = new BadImageFormatException(string.Format("The url ({0}) does not point to a texture/image.", asset.imageURL));				
			break;			
		case AssetStatus.ERROR:
			exception = new ArgumentException(string.Format("An error occurred when calling the url ({0})", asset.imageURL), "location");				
			break;				
		case AssetStatus.FAILED:
			exception = new Exception(string.Format("Not connected to the internet. Could not access the url ({0}).", asset.imageURL));				
			break;				
		case AssetStatus.INVALID:
			exception = new Exception(string.Format("Something about our internal method has failed when calling the url ({0})", asset.imageURL));
			break;
		default:				
			exception = new Exception(string.Format("The resource at ({0}) resolved in a bad state. Asset Status: {1}", asset.imageURL, asset.assetStatus));				
			break;
		}

		if(callback.IsNotNull())
		{
			TextureFetchResponse response = default(TextureFetchResponse);
			response.Exception = exception;
			response.Identifier = identifer;
			response.Resource = responseTexture;
			
			callback(response);
		}
	}
	#endregion

	#region Public Image Methods
	public void FetchImageForKey(string configOptionsKey, string identifier, Action<TextureFetchResponse> callback)
	{
		// Goes through the indexer, so the key's selected option is used. An option of another
		// type becomes null through the "as" cast.
		ImageConfigOption option = SingletonScript<ValtelorConfigurationManager>.Instance[configOptionsKey] as ImageConfigOption;
		FetchImageForOption(option, identifier, callback);
	}

	public void FetchImageForKey(string configOptionsKey, Action<TextureFetchResponse> callback)
	{
		FetchImageForKey(configOptionsKey, configOptionsKey, callback);
	}
	
	public void FetchImageForOption(ImageConfigOption option, string identifier, Action<TextureFetchResponse> callback)
	{
		ImageConfigOption transformedOption = ImageConfigOption.Create(GetMappedURL(option));
		ResourceFilterDelegate filter = DefaultFilter;

		if(FilterDelegate.IsNotNull())
		{
			filter = FilterDelegate;
		}

		if(filter(transformedOption))
		{
			FetchImageFromResources(transformedOption, identifier, callback);
		}
		else
		{
			StartCoroutine(FetchImageFromDiscOrWeb(transformedOption, identifier, callback));    
		}
	}
	#endregion

	#region Audio Loading Methods
	/// <summary>
	/// Mirrors the image overload: the option doubles as its own identifier.
	/// </summary>
	private void FetchAudioFromResources(SoundConfigOption location, Action<AudioFetchResponse> callback)
	{
		FetchAudioFromResources(location, location, callback);
	}
	
	private void FetchAudioFromResources(SoundConfigOption location, string identifier, Action<AudioFetchResponse> callback)
	{
		FetchAudioFromResources(location.ToString(), identifier, callback);
	}
	
	/// <summary>
	/// Same flow as the image version but loads an AudioClip. The callback fires once,
	/// synchronously, carrying either the clip or an exception.
	/// </summary>
	private void FetchAudioFromResources(string location, string identifier, Action<AudioFetchResponse> callback)
	{
		AudioFetchResponse response = new AudioFetchResponse();
		response.Identifier = identifier;

		if(location.IsNotNull())
		{
			try
			{
				ResourceManipulationDelegate manip = DefaultManipulation;

				if(ManipulationDelegate.IsNotNull())
				{
					manip = ManipulationDelegate;
				}

				string resourceLocation = manip(location);
				response.Resource = Resources.Load<AudioClip>(resourceLocation);
			}
			catch(Exception ex)
			{
				response.Exception = new ArgumentException(string.Format("The resource requested could not be loaded from Resources at ({0}) as a Texture2D", location), "location", ex);
			}

			if(response.Exception.IsNull() && response.Resource.IsNull())
			{
				response.Exception = new ArgumentException(string.Format("The resource requested could not be loaded from Resources at ({0}) as a Texture2D", location), "location");
			}
		}
		else
		{
			response.Exception = new ArgumentNullException(string.Format("The resource requested could not be loaded from Resources because the location was  null"), "location");
		}

		callback.SafeFire(response);
	}
	
	/// <summary>
	/// Creates a SoundAsset and starts ValtelorIO.FetchAsset with the audio cache folder and the
	/// asset's file extension. It then checks at end of each frame until the status leaves
	/// IN_PROGRESS and maps that status to a clip or an exception.
	/// </summary>
	private IEnumerator FetchAudioFromDiscOrWeb(string location, string identifer, Action<AudioFetchResponse> callback)
	{
		SoundAsset asset = new SoundAsset(location);
		ValtelorIO.FetchAsset(asset, true, CONFIG_AUDIO_LOCATION, asset.fileExtension);

		while(asset.assetStatus == AssetStatus.IN_PROGRESS) 
		{
			yield return new WaitForEndOfFrame();
		}
		
		AudioClip responseAudio = null;
		Exception exception = null;
		
		switch(asset.assetStatus)
		{
		case AssetStatus.COMPLETE:				
			responseAudio = asset.actualSound;			
			break;			
		case AssetStatus.BAD_FORMAT:				
			exception = new BadImageFormatException(string.Format("The url ({0}) does not point to a texture/image.", location));				
			break;			
		case AssetStatus.ERROR:
			exception = new ArgumentException(string.Format("An error occurred when calling the url ({0})", location), "location");				
			break;				
		case AssetStatus.FAILED:
			exception = new Exception("Not connected to the internet.");				
			break;				
		case AssetStatus.INVALID:
			exception = new Exception(string.Format("Something about our internal method has failed when calling the url ({0})", location));
			break;
		default:				
			exception = new Exception(string.Format("The resource at ({0}) resolved in a bad state. Asset Status: {1}", location, asset.assetStatus));				
			break;
		}
		
		if(callback.IsNotNull())
		{
			AudioFetchResponse response = default(AudioFetchResponse);
			response.Exception = exception;
			response.Identifier = identifer;
			response.Resource = responseAudio;
			
			callback(response);
		}
	}
	#endregion

	#region Public Audio Methods
	/// <summary>
	/// Uses the selected option for the key. A non-sound option becomes null through the "as" cast.
	/// </summary>
	public void FetchAudioForKey(string configOptionsKey, string identifier, Action<AudioFetchResponse> callback)
	{
		SoundConfigOption option = SingletonScript<ValtelorConfigurationManager>.Instance[configOptionsKey] as SoundConfigOption;
		FetchAudioForOption(option, identifier, callback);
	}
	
	public void FetchAudioForKey(string configOptionsKey, Action<AudioFetchResponse> callback)
	{
		FetchAudioForKey(configOptionsKey, configOptionsKey, callback);
	}
	
	/// <summary>
	/// Same routing as FetchImageForOption: remap the URL, apply the filter, then load from
	/// Resources right away or start the disc/web coroutine.
	/// </summary>
	public void FetchAudioForOption(SoundConfigOption option, string identifier, Action<AudioFetchResponse> callback)
	{
		SoundConfigOption transformedOption = SoundConfigOption.Create(GetMappedURL(option));
		ResourceFilterDelegate filter = DefaultFilter;

		if(FilterDelegate.IsNotNull())
		{
			filter = FilterDelegate;
		}

		if(filter(transformedOption))
		{
			FetchAudioFromResources(transformedOption, identifier, callback);
		}
		else
		{
			StartCoroutine(FetchAudioFromDiscOrWeb(transformedOption, identifier, callback));    
		}
	}
	#endregion

	#region MappedURL Methods
	/// <summary>
	/// A later mapping for the same live URL replaces the earlier one.
	/// </summary>
	public void MapLiveURLToResourceURL(string liveURL, string resourceURL)
	{
		liveToResourceMapping[liveURL] = resourceURL;
	}
	
	/// <summary>
	/// Returns the input unchanged when no mapping exists, so unmapped URLs pass through to the
	/// filter as they are.
	/// </summary>
	private string GetMappedURL(string liveURL)
	{
		string returnValue = liveURL;
		
		if(liveToResourceMapping.ContainsKey(liveURL))
		{
			returnValue = liveToResourceMapping[liveURL];
		}
		
		return returnValue;
	}
	#endregion
}
