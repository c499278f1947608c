/*
 * Defines attribute types that mark properties with field names, binary upload details, defaults,
 * optional or required status, and values to ignore or reject. Each class only stores its
 * constructor arguments, with a few normalizations and argument checks, for other code to read by
 * reflection.
 */
using System;

namespace Valtelor
{
	[AttributeUsage(AttributeTargets.Property)]
	public class Required : Attribute
	{
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class Optional : Attribute
	{
		public readonly object DefaultValue;
		
		public Optional()					
		{
			// A fresh object serves as a marker that equals no other value, so the parameterless
			// form can be told apart from an explicit default of null.
			DefaultValue = new object();
		}
		
		public Optional(object defaultValue)	
		{
			DefaultValue = defaultValue;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class IgnoreOnValues : Attribute
	{
		public readonly object[] IgnoreValues;
		
		public IgnoreOnValues(params object[] _Value)	
		{
			// Passing a lone null makes params hand over a null array; wrapping it gives { null },
			// so null itself becomes a value to ignore.
			if (_Value == null)
				_Value = new object[]{ _Value };
			IgnoreValues = _Value;
		}
	}
	
	// old school
	[AttributeUsage(AttributeTargets.Property)]
	public class DefaultValue : Attribute
	{
		public readonly object Value;
		
		public DefaultValue(object defaultValue)
		{
			Value = defaultValue;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public abstract class FieldValidation : Attribute
	{
		public readonly object[] InvalidValues;
		
		public FieldValidation(params object[] _Values)
		{
			// Same normalization as IgnoreOnValues: a single null argument yields InvalidValues =
			// { null }.
			if (_Values == null)
				_Values = new object[]{ _Values };
			InvalidValues = _Values;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldRequiresValidation : FieldValidation
	{
		public FieldRequiresValidation(params object[] _Values)
			: base(_Values)
		{
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public abstract class DataAttribute : Attribute
	{
		public readonly string FieldName;
		
		public DataAttribute(string fieldName)
		{
			// Empty names are rejected when the attribute is constructed, which happens when the
			// attribute is read, not when the code compiles.
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentException("Cannot be null or empty string", "fieldName");
			
			FieldName = fieldName;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldDataAttribute : DataAttribute
	{
		public FieldDataAttribute(string fieldName)
			: base(fieldName)
		{	
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class BinaryDataAttribute : DataAttribute
	{
		public readonly string FileName;
		public readonly string MIMEType;
		
		public BinaryDataAttribute(string fieldName, string fileName, string mimeType)
			: base(fieldName)
		{
			// The base constructor checks fieldName first, so with several empty arguments the
			// exception names fieldName, then fileName, then mimeType.
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentException("Cannot be null or empty string", "fileName");
			FileName = fileName;
			
			if (string.IsNullOrEmpty(mimeType))
				throw new ArgumentException("Cannot be null or empty string", "mimeType");
			MIMEType = mimeType;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public class RequiresSecondarValidationAttribute : FieldValidation
	{
		public readonly string secondaryProperty;
		public readonly object[] checkValues;
		
		public RequiresSecondarValidationAttribute(string property, object[] propertyInvalidValues, params object[] _CheckValues)
			: base(propertyInvalidValues)
		{
			secondaryProperty = property;
			
			// An empty or missing list of check values is stored as null, so readers only need to
			// test for null.
			if (_CheckValues == null || _CheckValues.Length == 0)
				_CheckValues = null;
			
			checkValues = _CheckValues;
		}
	}
}
