/*
 * Saved menu state: a menu identifier plus a string-keyed dictionary of values. The typed getters
 * return a default when the key is missing. Casting getters throw when the stored type differs,
 * while the reference-type getters return null.
 */
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;
using UnityEngine;

public class BackStackObject
{
	public Dictionary<string, object> stateData;
	public MenuIdentifier menuIdentifier { get; private set; }//Holds the menu name and scene name

	/// <summary>
	/// Both parameters null, so the object gets a fresh MenuIdentifier and an empty dictionary.
	/// </summary>
	public BackStackObject() : this(null, null)
	{

	}

	public BackStackObject(MenuIdentifier MenuName) : this(MenuName, null)
	{

	}

	public BackStackObject(MenuIdentifier MenuName, Dictionary<string, object> StateData)
	{
		if(MenuName != null)
		{
			menuIdentifier = MenuName;
		}
		else
		{
			menuIdentifier = new MenuIdentifier();
		}

		if(StateData != null)
		{
			// A shallow copy, so the caller's dictionary can change later without affecting this
			// state, but the stored objects themselves are shared.
			stateData = new Dictionary<string, object>(StateData);
		}
		else
		{
			stateData = new Dictionary<string, object>();
		}
	}

	/// <summary>
	/// The dictionary is copied but menuIdentifier is shared by reference, so setting MenuName or
	/// SceneName on a copy also changes the original. If other.stateData is null, it stays null
	/// here.
	/// </summary>
	public BackStackObject(BackStackObject other)
	{
		if(other.stateData != null)
		{
			this.stateData = new Dictionary<string, object>(other.stateData);
		}

		this.menuIdentifier = other.menuIdentifier;
	}

	public string MenuName
	{
		set
		{
			this.menuIdentifier.menuName = value;
		}

		get
		{
			return this.menuIdentifier.menuName;
		}
	}

	public string SceneName
	{
		set
		{
			this.menuIdentifier.sceneName = value;
		}

		get
		{
			return this.menuIdentifier.sceneName;
		}
	}

	#region Accessors

	public void add(string Key, object Value)
	{
		// Dictionary.Add throws on a duplicate key, so each key can be added only once.
		stateData.Add(Key, Value);
	}

	public T get<T>(string Key)
	{
		T tempObj = default(T);

		if(stateData == null)
		{
			stateData = new Dictionary<string, object>();
		}

		// Returns default(T) for a missing key or a type mismatch. For example, a stored int read
		// with get<float> gives 0f.
		if(stateData.ContainsKey(Key) && stateData[Key] is T)
		{
			tempObj = (T)stateData[Key];
		}

		return tempObj;
	}

	public string getString(string Key)
	{
		object retVal = new object();
		// TryGetValue overwrites retVal, so its initial value is never returned.
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as string;
		}
		else
		{
			return null;
		}
	}

	public int getInt(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			// Unboxing needs exactly an int; a boxed long or float throws InvalidCastException.
			return (int)retVal;
		}
		else
		{
			return 0;
		}
	}

	public float getFloat(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			// A boxed double stored under this key throws here rather than converting.
			return (float)retVal;
		}
		else
		{
			return 0.0f;
		}
	}

	public double getDouble(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			return (double)retVal;
		}
		else
		{
			return 0.0;
		}
	}

	public ProfileResponse getProfileResponse(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as ProfileResponse;
		}
		else
		{
			return null;
		}
	}

	public ProfileInfoResponse getProfileInfo(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as ProfileInfoResponse;
		}
		else
		{
			return null;
		}
	}

	public ProfileInfoData getProfileInfoData(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as ProfileInfoData;
		}
		else
		{
			return null;
		}
	}

	public ConnectionListResponse getConnectionListResponse(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as ConnectionListResponse;
		}
		else
		{
			return null;
		}
	}

	public List<ConnectionResponse> getConnectionList(string Key)
	{
		object retVal = new object();
		// A missing key gives a new empty list, but a value of another type gives null from the
		// as-cast.
		if(stateData.TryGetValue(Key, out retVal))
		{
			return retVal as List<ConnectionResponse>;
		}
		else
		{
			return new List<ConnectionResponse>();
		}
	}

	public Vector2 getVector2(string Key)
	{
		object retVal = new object();
		if(stateData.TryGetValue(Key, out retVal))
		{
			// Missing keys give the zero vector; a non-Vector2 value throws.
			return (Vector2)retVal;
		}
		else
		{
			return new Vector2(0.0f, 0.0f);
		}
	}

    public bool getBool(string Key)
    {
        object retVal = new object();
        if (stateData.TryGetValue(Key, out retVal))
        {
            return (bool)retVal;
        }
        else
        {
            return false;
        }
    }
	#endregion
}
