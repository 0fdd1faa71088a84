using System;

namespace QuickSaver
{
	/// <summary>
	/// Excludes a type or member from saving; applies to classes, structs, properties, fields and
	/// events and is inherited by derived types.
	/// </summary>
	[AttributeUsage (
		AttributeTargets.Class  |
		AttributeTargets.Struct |
		AttributeTargets.Property |
		AttributeTargets.Field |
		AttributeTargets.Event,
		AllowMultiple = false,
		Inherited = true
		)]
	public class NotSaved : SaverAttribute
	{
	}
	
	/// <summary>
	/// Marks the single member whose value identifies an instance of an externally referenced type;
	/// the type may have exactly one such member and no other saver attributes.
	/// </summary>
	[AttributeUsage (
		AttributeTargets.Property |
		AttributeTargets.Field ,
		AllowMultiple = false,
		Inherited = true
		)]
	public class ExternalSaveValue : SaverAttribute
	{
	}

	// <summary>
	// Marks a method that is called after the class has been loaded with such a Saver instance.
	// If there are many loaders, it will be called for each.
	// </summary>
	// <remarks>
	// This callback method can have an int parameter to know which save version it was saved with.
	// </remarks>
	// <inheritdoc />
	[AttributeUsage(
		AttributeTargets.Method,
		AllowMultiple = false,
		Inherited = true
		)]
	public class OnLoaded : SaverAttribute
	{
		/// <summary>
		/// Callbacks run from the lowest to the highest priority; the default is zero when the
		/// parameterless constructor is used.
		/// </summary>
		public readonly int priority;
		public OnLoaded()
		{
		}
		/// <summary>
		/// Priority may be negative; lower values run earlier.
		/// </summary>
		public OnLoaded(int priority)
		{
			this.priority = priority;
		}
	}

	// <summary>
	// Marks a constructor that will be used by the Saver for creating saveable instances when loading.
	// </summary>
	// <inheritdoc />
	// <remarks>
	// Load constructors may be private or even protected (if the type is not declared sealed).
	// Only the parameterless constructor may be marked as the load constructor.
	// Load constructors should only call base() on the parent load or default constructor.
	// Other constructors (ie. for manual class instance creation) should not call the parent load or default constructor.
	// </remarks>
	[AttributeUsage(
		AttributeTargets.Constructor,
		AllowMultiple = false,
		Inherited = true
		)]
	public class LoadConstructor : SaverAttribute
	{
	}

	// <summary>
	// Marks a method that is called before the class will be loaded with such a Saver instance.
	// If there are many savers, it will be called for each.
	// </summary>
	// <remarks>
	// At the time when this method is called, the class instance will be fully constructed and initialized, but none of the data has been loaded into it.
	// The method body has access to all the data inside the class.
	// The method may not return any value.
	// The method may have a parameter of the save version of type int. Other parameters are not allowed.
	// </remarks>
	// <inheritdoc />
	[AttributeUsage(
		AttributeTargets.Method,
		AllowMultiple = false,
		Inherited = true
		)]
	public class OnLoading : SaverAttribute
	{
	}
	
	// <summary>
	// Marks a method that is called after the class has been saved with such a Saver instance.
	// If there are many savers, it will be called for each.
	// </summary>
	// <remarks>
	// At the time when this method is called, the class instance will have ended its saving process, thus the fields should not be expected to be changed.
	// The method body has access to all the data inside the class.
	// The method may not return any value.
	// The method may have a parameter of the save version of type int. Other parameters are not allowed.
	// </remarks>
	// <inheritdoc />
	[AttributeUsage(
		AttributeTargets.Method,
		AllowMultiple = false,
		Inherited = true
		)]
	public class OnSaved : SaverAttribute
	{
	}
	
	// <summary>
	// Marks a method that is called before the class will be saved with such a Saver instance.
	// If there are many savers, it will be called for each.
	// </summary>
	// <remarks>
	// At the time when this method is called, the class instance will not have started its saving process, so it is valid to modify the field contents before saving.
	// The method body has access to all the data inside the class.
	// The method may not return any value.
	// The method may have a parameter of the save version of type int. Other parameters are not allowed.
	// </remarks>
	// <inheritdoc />
	[AttributeUsage(
		AttributeTargets.Method,
		AllowMultiple = false,
		Inherited = true
		)]
	public class OnSaving : SaverAttribute
	{
	}
	
	// <summary>
	// Marks a given field or property or event to be saved along with owner type.
	// </summary>
	// <remarks>
	// If the property or field is of a type that is not natively supported, then the type must be marked with [Saveable] attribute.
	// Properties must have both a getter and a setter (can be private) to be saved.
	// Constant, readonly and static fields cannot be saved.
	// If the event is saved, then its backing field of the same name is used to reference subscribers.
	// Subscriber must be a member with a [Saveable] property and must be savable instance and method (method, not an implicit lambda or any other anonymous method, but a real class method).
	// The subscriber must also be saved.
	// </remarks>
	// <inheritdoc />
	[AttributeUsage(
		AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event,
		AllowMultiple = false,
		Inherited = true
		)]
	public class Save : SaverAttribute
	{
	}

	/// <summary>
	/// Stores the member by the key value of the referenced object and relinks it to an existing
	/// outside instance on load, instead of saving the object itself.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false,
		Inherited = true
		)]
	public class SaveExternal : SaverAttribute
	{
	}
}
