/*
 * Declares field attributes for the Odin inspector in two families. The EnableToggleAttribute
 * subclasses carry a Passes check that looks up a named instance field on the parent object
 * through reflection and compares its value with the stored arguments. A missing field counts as
 * passing. The Validate attributes hold only parameters (a bound, a size, a member name or ignored
 * enum values) and contain no checking logic of their own.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace OdinExtraAttributes
{
	/// <summary>
	/// Passes when the named field equals any listed value, tested with each listed value's Equals
	/// on the boxed field value. An enum field therefore matches only arguments of the same enum
	/// type, not their integer values. An empty list never passes. DontApplyToListElements keeps
	/// Odin from attaching the attribute to each element of a list field.
	/// </summary>
	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class EnableIfAny : EnableToggleAttribute
	{
		public string FieldName { get; }
		public object[] Values { get; }
		public override bool Disabler => false;

		public EnableIfAny(string fieldName, params object[] values)
		{
			FieldName = fieldName;
			Values = values;
		}

		public override bool Passes(object parent)
		{
			// Private fields declared in base classes are not found by this lookup and so count as
			// missing.
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			// A misspelled or absent field name makes the attribute pass rather than fail.
			if (field == null)
				return true;

			var value = field.GetValue(parent);
			return Values.Any(
				v => v.Equals(value));
		}
	}

	[PublicAPI, AttributeUsage(AttributeTargets.Field)]
	public partial class EnableIfCollectionSizeBiggerThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public int Size { get; }
		public override bool Disabler => false;

		public EnableIfCollectionSizeBiggerThan(string fieldName, int size)
		{
			FieldName = fieldName;
			Size = size;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// Strictly greater: a count of 3 with Size 2 passes, and a count of 2 does not. The
			// field must hold an ICollection such as an array or List, or the cast and Count
			// throw.
			return ((ICollection)field.GetValue(parent)).Count > Size;
		}
	}

	[PublicAPI, AttributeUsage(AttributeTargets.Field)]
	public partial class EnableIfCollectionSizeSmallerThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public int Size { get; }
		public override bool Disabler => false;

		public EnableIfCollectionSizeSmallerThan(string fieldName, int size)
		{
			FieldName = fieldName;
			Size = size;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// Also strict: a count equal to Size fails.
			return ((ICollection)field.GetValue(parent)).Count < Size;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class EnableIfGreaterThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public float Value { get; }
		public override bool Disabler => false;


		public EnableIfGreaterThan(string fieldName, float value)
		{
			FieldName = fieldName;
			Value = value;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// Float fields compare directly. Every other field is unboxed as int and then widened
			// to float, so a double or long field throws InvalidCastException here.
			if (field.FieldType == typeof(float))
				return (float)field.GetValue(parent) > Value;
			return (int)field.GetValue(parent) > Value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class EnableIfLessThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public float Value { get; }
		public override bool Disabler => false;


		public EnableIfLessThan(string fieldName, float value)
		{
			FieldName = fieldName;
			Value = value;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// Unlike EnableIfGreaterThan, only float fields are handled, and the unboxing cast
			// throws for an int field.
			return (float)field.GetValue(parent) < Value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class EnableIfNotGreaterThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public float Value { get; }
		public override bool Disabler => false;


		public EnableIfNotGreaterThan(string fieldName, float value)
		{
			FieldName = fieldName;
			Value = value;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// A field exactly equal to Value passes; float fields only.
			return (float)field.GetValue(parent) <= Value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class EnableIfNotLessThan : EnableToggleAttribute
	{
		public string FieldName { get; }
		public float Value { get; }
		public override bool Disabler => false;


		public EnableIfNotLessThan(string fieldName, float value)
		{
			FieldName = fieldName;
			Value = value;
		}

		public override bool Passes(object parent)
		{
			var field = parent.GetType()
				.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field == null)
				return true;
			// A field exactly equal to Value passes; float fields only.
			return (float)field.GetValue(parent) >= Value;
		}
	}

	/// <summary>
	/// Base for the conditional-enable attributes: Passes receives the object that declares the
	/// annotated field, and every subclass here sets Disabler to false.
	/// </summary>
	[PublicAPI]
	public abstract class EnableToggleAttribute : Attribute
	{
		public abstract bool Disabler { get; }
		public abstract bool Passes(object parent);
	}

	/// <summary>
	/// Passes 0 as the single ignored value, boxed as an int rather than as a member of the enum.
	/// </summary>
	[PublicAPI] public class ValidateAllEnumValuesExceptDefaultUsed : ValidateAllEnumValuesUsed
	{
		public ValidateAllEnumValuesExceptDefaultUsed(string fieldName) :
			base(fieldName, 0) { }
	}

	/// <summary>
	/// AllowMultiple lets one field carry several instances. ignoredValues is the params array and
	/// is empty when no values are given.
	/// </summary>
	[PublicAPI][AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	[DontApplyToListElements]
	public class ValidateAllEnumValuesUsed : Attribute
	{
		public readonly string fieldName;
		public readonly object[] ignoredValues;

		public ValidateAllEnumValuesUsed(string fieldName, params object[] ignoredValues)
		{
			this.fieldName = fieldName;
			this.ignoredValues = ignoredValues;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateAllValuesUnique : Attribute
	{
		public readonly string fieldName;

		public ValidateAllValuesUnique(string fieldName)
		{
			this.fieldName = fieldName;
		}
	}

	/// <summary>
	/// Holds either a numeric bound or the name of another member. Each constructor sets exactly
	/// one of the four nullable bounds or otherMember, and numeric is true only for the numeric
	/// constructors.
	/// </summary>
	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateGreaterThan : Attribute
	{
		public readonly bool numeric;
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		public readonly string otherMember;
		/// <summary>
		/// Prints whichever bound is set, falling back to otherMember; numbers go through ToString,
		/// so floats follow the current culture.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue?.ToString() ?? otherMember;

		public ValidateGreaterThan(string otherMember)
		{
			this.otherMember = otherMember;
		}
		public ValidateGreaterThan(int value)
		{
			numeric = true;
			intValue = value;
		}
		public ValidateGreaterThan(long value)
		{
			numeric = true;
			longValue = value;
		}
		public ValidateGreaterThan(float value)
		{
			numeric = true;
			floatValue = value;
		}
		public ValidateGreaterThan(double value)
		{
			numeric = true;
			doubleValue = value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateLessThan : Attribute
	{
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		/// <summary>
		/// There is no member-name form here. The chain ends at doubleValue.Value, which is reached
		/// only when the other three are null, and that happens only after the double constructor.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue.Value.ToString();

		/// <summary>
		/// The literal's type picks the overload: [ValidateLessThan(5)] fills intValue and
		/// [ValidateLessThan(5f)] fills floatValue.
		/// </summary>
		public ValidateLessThan(int value)
		{
			intValue = value;
		}
		public ValidateLessThan(long value)
		{
			longValue = value;
		}
		public ValidateLessThan(float value)
		{
			floatValue = value;
		}
		public ValidateLessThan(double value)
		{
			doubleValue = value;
		}
	}

	/// <summary>
	/// Marker attribute with no parameters, so only its presence on a field carries meaning.
	/// </summary>
	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNegative : Attribute
	{
		public ValidateNegative() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotDefault : Attribute
	{
		public ValidateNotDefault() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotEmpty : Attribute
	{
		public ValidateNotEmpty() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotGreaterThan : Attribute
	{
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		/// <summary>
		/// Same field layout and formatting chain as ValidateLessThan.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue.Value.ToString();

		public ValidateNotGreaterThan(int value)
		{
			intValue = value;
		}
		public ValidateNotGreaterThan(long value)
		{
			longValue = value;
		}
		public ValidateNotGreaterThan(float value)
		{
			floatValue = value;
		}
		public ValidateNotGreaterThan(double value)
		{
			doubleValue = value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotLessThan : Attribute
	{
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		/// <summary>
		/// Same field layout and formatting chain as ValidateLessThan.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue.Value.ToString();

		public ValidateNotLessThan(int value)
		{
			intValue = value;
		}
		public ValidateNotLessThan(long value)
		{
			longValue = value;
		}
		public ValidateNotLessThan(float value)
		{
			floatValue = value;
		}
		public ValidateNotLessThan(double value)
		{
			doubleValue = value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotNegative : Attribute
	{
		public ValidateNotNegative() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotNullAttribute : Attribute
	{
		public ValidateNotNullAttribute() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotPositive : Attribute
	{
		public ValidateNotPositive() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotValue : Attribute
	{
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		/// <summary>
		/// Same field layout and formatting chain as ValidateLessThan.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue.Value.ToString();

		public ValidateNotValue(int value)
		{
			intValue = value;
		}
		public ValidateNotValue(long value)
		{
			longValue = value;
		}
		public ValidateNotValue(float value)
		{
			floatValue = value;
		}
		public ValidateNotValue(double value)
		{
			doubleValue = value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateNotZero : Attribute
	{
		public ValidateNotZero() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidatePositive : Attribute
	{
		public ValidatePositive() { }
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateSize : Attribute
	{
		/// <summary>
		/// A single int count, marked DontApplyToListElements like the other size attributes so it
		/// stays on the collection field itself.
		/// </summary>
		public readonly int amount;

		public ValidateSize(int amount)
		{
			this.amount = amount;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateSizeGreaterThan : Attribute
	{
		public readonly int amount;

		public ValidateSizeGreaterThan(int amount)
		{
			this.amount = amount;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateSizeLessThan : Attribute
	{
		public readonly int amount;

		public ValidateSizeLessThan(int amount)
		{
			this.amount = amount;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateSizeNotGreaterThan : Attribute
	{
		public readonly int amount;

		public ValidateSizeNotGreaterThan(int amount)
		{
			this.amount = amount;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	[DontApplyToListElements]
	public class ValidateSizeNotLessThan : Attribute
	{
		public readonly int amount;

		public ValidateSizeNotLessThan(int amount)
		{
			this.amount = amount;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateValue : Attribute
	{
		public readonly int? intValue;
		public readonly long? longValue;
		public readonly float? floatValue;
		public readonly double? doubleValue;
		/// <summary>
		/// Same field layout and formatting chain as ValidateLessThan; which field is set depends
		/// on the literal's type.
		/// </summary>
		public string ValueString => intValue?.ToString() ?? longValue?.ToString() ?? floatValue?.ToString() ?? doubleValue.Value.ToString();

		public ValidateValue(int value)
		{
			intValue = value;
		}
		public ValidateValue(long value)
		{
			longValue = value;
		}
		public ValidateValue(float value)
		{
			floatValue = value;
		}
		public ValidateValue(double value)
		{
			doubleValue = value;
		}
	}

	[PublicAPI][AttributeUsage(AttributeTargets.Field)]
	public class ValidateZero : Attribute
	{
		public ValidateZero() { }
	}
}
