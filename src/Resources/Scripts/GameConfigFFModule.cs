using UnityEngine;

// Attributes ------------------------------------------------------------------

/// <summary>Dialog parameter attribute.  All dialog parameters must
/// have this attribute to be placed in the params dictionary for
/// dialog creation.
/// <para>
/// It's called DialogParameter instead of DialogParameterAttribute so it can be referenced as a naked attribute.</para>
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property)]
public class DialogParameterAttribute : System.Attribute
{
	/// <summary>
	/// Key the property's value is stored under in the dialog message.
	/// </summary>
	public readonly string Name;

	public DialogParameterAttribute(string parameterName) {
		Name = parameterName;
	}
}

// Base dialog info ------------------------------------------------------------

/// <summary>Provides base specification for dialog information.  At a
/// minimum, this information contains a dialog prefab.  But it can
/// also contain information such as what popup list to use or the
/// label to display.
/// </summary>
public abstract class BaseDialogInfo
{
	/// <summary>
	/// Key under which the prefab appears in the CreateDialog message.
	/// </summary>
	public const string PREFAB = "Prefab"; // Prefab:GameObject

	[DialogParameter(PREFAB)]
	public GameObject Prefab
	{
		get;
		set;
	}

	protected BaseDialogInfo()
	{
	}

	/// <summary>
	/// Creates a message parameters object with a "CreateDialog"
	/// message and any of our properties that are decorated with the
	/// DialogParameter attribute.
	/// </summary>
	/// <returns>
	/// The message.
	/// </returns>
	public virtual MessageParams CreateMessage()
	{
		MessageParams dialogParams = new MessageParams();
		dialogParams.message = "CreateDialog";

		// get all properties decorated with a DialogParameter attribute
		System.Type type = GetType();
		// GetType gives the runtime type, so subclass properties are included; only public
		// properties are returned. Null values are still copied, and two properties with the same
		// parameter name leave whichever is read last.
		System.Reflection.PropertyInfo[] propInfos = type.GetProperties();
		foreach ( System.Reflection.PropertyInfo propInfo in propInfos )
		{
			if (System.Attribute.IsDefined(propInfo, typeof(DialogParameterAttribute)) )
			{
				DialogParameterAttribute attr = (DialogParameterAttribute)System.Attribute.GetCustomAttribute(propInfo, typeof(DialogParameterAttribute));
				dialogParams[attr.Name] = propInfo.GetValue(this, null);
			}
		}

		return dialogParams;
	}
}
