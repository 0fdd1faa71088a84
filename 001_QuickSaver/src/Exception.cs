/*
 * Defines the exceptions the saver raises when a type, member, constructor, callback, event or
 * external reference breaks a saving rule. Each class derives from SaverException and does nothing
 * but pass a message to the base constructor. The message is built from the offending type and,
 * where relevant, the member, member type or related type. It states the rule that was broken and
 * usually the remedy, so editing the text changes the guidance users see. Several of these are
 * thrown by ExternalTypeRecord while it validates an external type or resolves values. No class
 * adds fields or behaviour beyond its constructor.
 */
using System;
using System.Reflection;

namespace QuickSaver
{
	/// <summary>
	/// Reports a type that has several constructors while its parameterless one lacks
	/// [LoadConstructor]; the message asks for the loading constructor to be marked explicitly.
	/// </summary>
	public class DefaultConstructorMustHaveLoadConstructorAttributeException : SaverException
    {
	    public DefaultConstructorMustHaveLoadConstructorAttributeException(Type type)
            : base(
                $"The class type {CleanTypeName(type)} has multiple constructors, but the empty constructor is not tagged with [LoadConstructor]." + NL +
	            "The code should explicitly specify which constructor is used for loading to avoid accidental errors."
                )
	    {
        }
	}
	
	/// <summary>
	/// Reports a member whose type cannot serve as an external lookup value; per the message, only
	/// simple primitives qualify, not classes, structs or collections.
	/// </summary>
	public class ExternallySavableMemberMustBeSimplePrimitive : SaverException
	{
		public ExternallySavableMemberMustBeSimplePrimitive(Type type, MemberInfo member, Type memberType)
			: base(
				$"The type's {CleanTypeName(type)} member's {member.Name} type {CleanTypeName(memberType)} is not saveable as externally looked-up value." + NL +
				"Only simple primitive types can be used to \"id\" the external references, not classes or structs or collections."
				)
		{
		}
	}

	/// <summary>
	/// Carries both sides of a failed external lookup: the owning type and member, the value that
	/// was read, and the external type with its value member.
	/// </summary>
	public class ExternalReferenceNotFoundForValueException : SaverException
	{
		public ExternalReferenceNotFoundForValueException(Type type, MemberInfo member, object value, Type externalType, MemberInfo externalMember)
			: base(
				$"No externally referenced instance of `{CleanTypeName(externalType)}` found that has a member `{externalMember.Name}` with a save value ({value}) for type's `{CleanTypeName(type)}` member `{member.Name}`."
			)
		{
		}
	}
	
	/// <summary>
	/// Describes duplicate save values among external instances; GetReferenceUsingValue throws it
	/// when two instances of the same type yield equal values. The member is interpolated as a
	/// MemberInfo, not by its Name.
	/// </summary>
	public class ExternalReferencesMustHaveUniqueSaveValuesMemberException : SaverException
	{
		public ExternalReferencesMustHaveUniqueSaveValuesMemberException(Type type, MemberInfo memberInfo, object value)
			: base(
				$"The instances of externally referenced type {CleanTypeName(type)} member {memberInfo} must not have repeating save values ({value})."
			)
		{
		}
	}

	/// <summary>
	/// Thrown by the ExternalTypeRecord constructor when, after all members are inspected, none
	/// carried a saver attribute, so no lookup member was recorded.
	/// </summary>
	public class ExternalReferenceTypeMustHaveSaveValueMemberException : SaverException
	{
		public ExternalReferenceTypeMustHaveSaveValueMemberException(Type type)
			: base(
				$"The externally referenced type {CleanTypeName(type)} must have a member marked as [ExternalSaveValue]."
				)
		{
		}
	}
	/// <summary>
	/// Thrown by the ExternalTypeRecord constructor when a second [ExternalSaveValue] member turns
	/// up after one has already been recorded.
	/// </summary>
	public class ExternalReferenceTypeMustHaveSingleSaveValueMemberException : SaverException
	{
		public ExternalReferenceTypeMustHaveSingleSaveValueMemberException(Type type)
			: base(
				$"The type {CleanTypeName(type)} used for external saving has more than one member marked as the external save value."
				)
		{
		}
	}
	
	/// <summary>
	/// Thrown by the ExternalTypeRecord constructor before any member is inspected, whenever the
	/// type itself carries any SaverAttribute-derived attribute.
	/// </summary>
	public class ExternalReferenceTypeMustNotBeSavableException : SaverException
	{
		public ExternalReferenceTypeMustNotBeSavableException(Type type)
			: base(
				$"The type {CleanTypeName(type)} used for external saving is marked saveable." + NL +
				"A type cannot be both savable and used to restore an external reference." + NL +
				"Either have a class member marked to [Save] directly when using this type or remove the saving attributes from the external type."
				)
		{
		}
	}

	/// <summary>
	/// Thrown by the ExternalTypeRecord constructor for a member whose single saver attribute is
	/// anything other than [ExternalSaveValue], such as [Save].
	/// </summary>
	public class ExternalReferenceTypeMustNotHaveSavableMembersException : SaverException
	{
		public ExternalReferenceTypeMustNotHaveSavableMembersException(Type type, MemberInfo member)
			: base(
				$"The type {CleanTypeName(type)} used for external saving is has member {member.Name} marked for saving."
				)
		{
		}
	}

	/// <summary>
	/// Reports a load constructor whose base() call does not reach a valid parent
	/// [LoadConstructor]; load constructors may chain only to the parent load or default
	/// constructor.
	/// </summary>
	public class LoadConstructorMustOnlyOverrideLoadConstructorException : SaverException
	{
		public LoadConstructorMustOnlyOverrideLoadConstructorException(Type type)
			: base(
				$"The class type {CleanTypeName(type)} load constructor does not call a valid [LoadConstructor]." + NL +
				"Load constructors should only call base() on parent load or default constructor."
				)
		{
		}
	}

	/// <summary>
	/// Reports [LoadConstructor] on a constructor that takes parameters; the attribute belongs on
	/// the parameterless constructor alone.
	/// </summary>
	public class NonDefaultConstructorMustNotHaveLoadConstructorAttributeException : SaverException
	{
		public NonDefaultConstructorMustNotHaveLoadConstructorAttributeException(Type type)
			: base(
				$"The class type {CleanTypeName(type)} has a non-default constructor tagged with [LoadConstructor]." + NL +
				"Only the parameterless constructor should be tagged as load constructor. All the other constructors are for manual class creation and not used when loading."
				)
		{
		}
	}

	/// <summary>
	/// Mirror of LoadConstructorMustOnlyOverrideLoadConstructorException: a constructor meant for
	/// manual creation that chains into a parent [LoadConstructor] is reported here.
	/// </summary>
	public class NonLoadConstructorMustNotOverrideLoadConstructorException : SaverException
	{
		public NonLoadConstructorMustNotOverrideLoadConstructorException(Type type)
			: base(
				$"The class type {CleanTypeName(type)} non-load constructor calls a [LoadConstructor]." + NL +
				"Other calss constructors that are not for loading should not call the base() on parent load or default constructor."
				)
		{
		}
	}
	
	/// <summary>
	/// Reports a member that carries saving-related attributes without [Save]; unlike most
	/// constructors here, it takes the member first and the type second.
	/// </summary>
	public class NonSaveableMemberMustNotHaveOtherSaveAttributesException : SaverException
    {
	    public NonSaveableMemberMustNotHaveOtherSaveAttributesException(MemberInfo member, Type type)
            : base((
	            $"The type's {CleanTypeName(type)} member {member.Name} has saving-related attributes but is not [Save]. " + NL +
	            "Either remove the attributes or mark the member as savable.")
	        )
	    {
        }
	}

	/// <summary>
	/// Reports a type that is not savable yet carries other saving attributes; only the type is
	/// passed, so the message names no attribute.
	/// </summary>
	public class NonSaveableTypeMustNotHaveOtherSaveAttributesException : SaverException
    {
	    public NonSaveableTypeMustNotHaveOtherSaveAttributesException(Type type)
            : base($"The class type {CleanTypeName(type)} is not savable but has other atributes")
	    {
        }
	}

	/// <summary>
	/// Reports a member whose name already appears higher in the hierarchy; the message explains
	/// that same-named members would leave the loader unable to tell which member a saved value
	/// belongs to.
	/// </summary>
	public class SavableInheritedTypesMustNotHideMembersException : SaverException
    {
        public SavableInheritedTypesMustNotHideMembersException(Type type, MemberInfo member)
            : base(
                $"The class {CleanTypeName(type)} has a member {member.Name} whose name already appears in the hierarchy." + NL +
                "A class should not have members named the same as members in parent class or the saver cannot determine which member's value to load. " +
                "Technically, this is possible to resolve by saving additional info, but this makes saves cumbersome for a case that can be resolved with unambiguous naming.")
        {
        }
    }
	
	/// <summary>
	/// Takes the derived type first and the parent second, and reports that the parent's [Saveable]
	/// marking was not repeated on the derived type.
	/// </summary>
	public class SavableInheritedTypesMustBeSaveableException : SaverException
    {
        public SavableInheritedTypesMustBeSaveableException(Type type, Type parentType)
            : base(
                $"The class type {CleanTypeName(parentType)} has a derived type {CleanTypeName(type)} that is not marked savable." + NL +
                "If a class is marked as [Saveable] then its derived classes must also be marked with [Saveable].")
        {
        }
    }

    /// <summary>
    /// Reports a saved member whose type is in a different [Save] scope than its owner; a member
    /// and its owner must share a scope.
    /// </summary>
    public class SavableMemberMustHaveSameScopeSavableTypeException : SaverException
    {
        public SavableMemberMustHaveSameScopeSavableTypeException(Type type, MemberInfo member, Type memberType)
            : base(
                $"The type's {CleanTypeName(type)} member's {member.Name} type {CleanTypeName(memberType)} is not in the same scope." + NL +
                "If a field or property is marked for saving with [Save], then the field/property's type must be in the same [Save] scope." + NL +
                "Change the member's type(s) scope in [Save] to match.")
        {
        }
    }

    /// <summary>
    /// Reports a savable type whose name collides with another; the other type is not passed, so
    /// the message names only one.
    /// </summary>
    public class SavableTypeMustHaveUniqueNameException : SaverException
    {
        public SavableTypeMustHaveUniqueNameException(Type type)
            : base($"The type {CleanTypeName(type)} has the same name as another type")
        {
        }
    }

    /// <summary>
    /// Reports an event subscriber whose type is not [Saveable]; subscribers are restored by
    /// reference, so they must be savable instances.
    /// </summary>
    public class SaveableEventSubscriberMustBeSavableException : SaverException
    {
	    public SaveableEventSubscriberMustBeSavableException(Type type, EventInfo eventField)
            : base(
                $"The type's {CleanTypeName(type)} event's {eventField.Name} subscriber is not saveable." + NL +
                "The subscriber must be a saveable type marked as [Saveable]. Mark and save the subscriber in the hierarchy somewhere to use it as invocation target."
                )
	    {
        }
    }

    /// <summary>
    /// Covers a subscriber that is [Saveable] but never saved; LoadEvents rebinds each subscriber
    /// through a saved reference id, which an unsaved subscriber would not have.
    /// </summary>
    public class SaveableEventSubscriberMustBeSavedException : SaverException
    {
	    public SaveableEventSubscriberMustBeSavedException(Type type, EventInfo eventField)
            : base(
                $"The type's {CleanTypeName(type)} event's {eventField.Name} subscriber is not saved." + NL +
                "The subscriber is properly marked as [Saveable], but it's not actually saved. Event subscriber references can only be saved and restored to targets that are saved by the saver. Save the subscriber in the hierarchy somewhere to use it as invocation target."
                )
	    {
        }
    }

    /// <summary>
    /// Reports a member carrying more than one saver attribute; the ExternalTypeRecord constructor
    /// throws it when a member has two or more SaverAttribute instances.
    /// </summary>
    public class SaveableMemberMustNotHaveMultipleSaveAttributesException : SaverException
    {
        public SaveableMemberMustNotHaveMultipleSaveAttributesException(MemberInfo member, Type type)
            : base(
                $"The type's {CleanTypeName(type)} member {member.Name} has multiple save attributes. " + NL +
                "Only one attribute may specify how a member is saved. Remove the other(s).")
        {
        }
    }
    
    /// <summary>
    /// Reports a saveable type that is declared static; the message gives only the type name.
    /// </summary>
    public class SaveableTypeCannotBeStaticException : SaverException
    {
	    public SaveableTypeCannotBeStaticException(Type type)
            : base($"The class type {CleanTypeName(type)} is static")
        {
        }
    }

    /// <summary>
    /// Reports a type with no parameterless constructor, which the saver needs in order to create
    /// instances; that constructor may be private or protected but must carry [LoadConstructor].
    /// </summary>
    public class SaveableTypeMustHaveEmptyConstructorException : SaverException
    {
	    public SaveableTypeMustHaveEmptyConstructorException(Type type)
            : base(
                $"The class type {CleanTypeName(type)} does not have an empty constructor." + NL + 
                "Saver needs to create instances of classes and for that it needs an empty or default constructor." + NL +
				"Add an empty constructor (can be set private or protected) and mark it with [LoadConstructor]." 
	            )
        {
        }
    }

	/// <summary>
	/// Takes only the type and builds a one-line message that states no rule or remedy.
	/// </summary>
	public class SaveableTypeMustNotHaveOtherSaveAttributesException : SaverException
    {
	    public SaveableTypeMustNotHaveOtherSaveAttributesException(Type type)
            : base($"The class type {CleanTypeName(type)} is not savable but has other atributes")
	    {
        }
	}

	/// <summary>
	/// Reports a callback method whose parameters are neither empty nor a single int;
	/// DelayedCallbacks passes the version to a callback whenever the callback has any parameter.
	/// </summary>
	public class SaverCallbackMethodInvalidParametersException : SaverException
	{
		public SaverCallbackMethodInvalidParametersException(Type type, MethodInfo method)
			:base(
					$"The type's {CleanTypeName(type)} method {method.Name} has invalid parameter setup. It should be either empty or only an int for the saved structure version number."
				)
		{

		}
	}

	/// <summary>
	/// Reports a callback method that returns a value; callbacks are expected to return nothing.
	/// </summary>
	public class SaverCallbackMethodCannotHaveReturnTypeException : SaverException
	{
		public SaverCallbackMethodCannotHaveReturnTypeException(Type type, MethodInfo method)
			:base(
					$"The type's {CleanTypeName(type)} method {method.Name} has a return type"
				)
		{

		}
	}
	
	/// <summary>
	/// Reports a name found in save data that has no matching member in the current hierarchy; the
	/// message warns that its data would otherwise be lost.
	/// </summary>
	public class SaverCannotFindPreviouslySavedMemberException : SaverException
    {
	    public SaverCannotFindPreviouslySavedMemberException(Type type, string name)
            : base(
                $"The type's {CleanTypeName(type)}previously-saved member {name} is not found in current hierarchy. " + NL +
                "The data will be lost unless it's used or explicitly discarded. Use [SavedBeforeAs] for simple renames.")
	    {
        }
	}

    /// <summary>
    /// Reports a const field marked for saving; a const value is fixed at compile time and cannot
    /// be written on load.
    /// </summary>
    public class SaverCannotSaveConstFieldException : SaverException
    {
	    public SaverCannotSaveConstFieldException(Type type, FieldInfo field)
            : base($"The type's {CleanTypeName(type)} field {field.Name} is constant and not supported")
	    {
        }
    }

	/// <summary>
	/// Reports a member that reuses a name declared in a base type, including fields hidden with
	/// new and properties; takes the derived type, the member and the base type.
	/// </summary>
	public class SaverCannotSaveMemberAlreadyDeclaredInBaseException : SaverException
	{
		public SaverCannotSaveMemberAlreadyDeclaredInBaseException(Type type, MemberInfo member, Type parentType)
			:base(
				$"The type {CleanTypeName(type)} declares member {member.Name} that is already declared in base type {CleanTypeName(parentType)}." + NL +
				"Saver needs to have unique member names that are not already used in its inherited base types." + NL +
				"Make sure your derived classes do not save members named the same as members in the base class(es)." +
				"This includes fields (even marked as new) and properties (even fully hidden in base class)."
			)
		{

		}
	}

	/// <summary>
	/// Reports a readonly field marked for saving; the message notes that loading runs after
	/// construction, when readonly fields can no longer be assigned.
	/// </summary>
	public class SaverCannotSaveReadonlyFieldException : SaverException
    {
	    public SaverCannotSaveReadonlyFieldException(Type type, FieldInfo field)
            : base(
                $"The type's {CleanTypeName(type)} field {field.Name} is readonly and not supported." + NL +
                "Readonly fields can only be read after class initializationand saver runs after the class has constructed/initialized, thus they are not valid write targets anymore." + NL +
                "Remove the readonly modifier from the field to save it."
			)
		{
        }
	}

	/// <summary>
	/// Reports a static field marked for saving; static fields are excluded from saving.
	/// </summary>
	public class SaverCannotSaveStaticFieldException : SaverException
    {
	    public SaverCannotSaveStaticFieldException(Type type, FieldInfo field)
            : base($"The type's {CleanTypeName(type)} field {field.Name} is static and not supported")
	    {
        }
	}

	/// <summary>
	/// Reports a derived type whose [Saveable] scope differs from its parent's; derived types must
	/// keep the parent's scope.
	/// </summary>
	public class SavableInheritedTypesMustHaveSameScopeException : SaverException
    {
        public SavableInheritedTypesMustHaveSameScopeException(Type type, Type parentType)
            : base(
                $"The class type {CleanTypeName(type)} does not match the expected scope from {CleanTypeName(parentType)}." + NL +
                "If a class is marked as [Saveable] of a certain scope then its derived classes must also be marked with [Saveable] of the same scope.")
        {
        }
    }

    /// <summary>
    /// Reports a [Save] member whose type is not itself savable; the remedy is to unmark the member
    /// or to mark its type.
    /// </summary>
    public class SavableMemberMustHaveSavableTypeException : SaverException
    {
        public SavableMemberMustHaveSavableTypeException(Type type, MemberInfo member, Type memberType)
            : base(
                $"The type's {CleanTypeName(type)} member's {member.Name} type {CleanTypeName(memberType)} is not saveable." + NL +
                "If a field or property is marked for saving with [Save], then the field/property's type must also be a [Save] type." + NL +
                "Either unmark the member so it's not saved or mark the member's type(s) for saving.")
        {
        }
    }
    /// <summary>
    /// Reports a static property marked for saving; the message gives only the type and property
    /// names.
    /// </summary>
    public class SaverCannotSaveStaticPropertyException : SaverException
    {
	    public SaverCannotSaveStaticPropertyException(Type type, PropertyInfo property)
            : base($"The type's {CleanTypeName(type)} property {property.Name} cannot be static")
	    {
        }
    }

    /// <summary>
    /// Reports a saved property with no getter; ExternalTypeRecord throws it when neither the
    /// property nor a same-named one on its declaring type yields a getter, private getters
    /// included.
    /// </summary>
    public class SaverCannotSaveUnreadablePropertyException : SaverException
    {
	    public SaverCannotSaveUnreadablePropertyException(Type type, PropertyInfo property)
            : base(
                $"The type's {CleanTypeName(type)} property {property.Name} does not have a getter." + NL +
                "Properties must define a getter so that they can have their values read." + NL +
                "Add a getter to the property (can be private; can be auto).")
        {
        }
    }

    /// <summary>
    /// Reports a saved property with no setter; a private or auto setter is enough.
    /// </summary>
    public class SaverCannotSaveUnwritablePropertyException : SaverException
    {
	    public SaverCannotSaveUnwritablePropertyException(Type type, PropertyInfo property)
            : base(
                $"The type's {CleanTypeName(type)} property {property.Name} does not have a setter." + NL +
                "Properties must define a setter so that they can have value written to." + NL +
                "Add a setter to the property (can be private; can be auto)."
                )
	    {
        }
    }

    /// <summary>
    /// Reports an event that has no same-named field to hold its subscribers; events with custom
    /// add and remove accessors cannot be saved. LoadEvents finds this field by the event's member
    /// name.
    /// </summary>
    public class SaverEventIsMissingBackingFieldException : SaverException
    {
	    public SaverEventIsMissingBackingFieldException(Type type, EventInfo eventInfo)
            : base(
                $"The type {CleanTypeName(type)} with event {eventInfo.Name} does not have a backing storage field of the same name and signature." + NL +
                "If you have custom add/remove methods and backing storage for the event, the saver won't be able to save this event directly. " +
                "If the event's backing storage is auto-generated, then it is assume that the code is compiled with a \"standard\" compiler that creates event backing field with the same name as the event. This is an undocumented, unspecified implementation detail that is not required by specification and different compilers may rename this field. Unfortunately, there isn't any workaround for this if you want to save events, because the specification doesn't enforce any consistent way to access this backing field.") 
	    {
        }
    }
    
    /// <summary>
    /// Reports a generic parameter whose constraint is not a class; takes the type, the parameter
    /// and the constraint.
    /// </summary>
    public class SaverGenericArgumentMustBeClassException : SaverException
    {
	    public SaverGenericArgumentMustBeClassException(Type type, Type genericParameter, Type constraint)
            : base($"The class type {CleanTypeName(type)} has a generic parameter {CleanTypeName(genericParameter)} constraint {CleanTypeName(constraint)} that is not a class")
	    {
        }
    }

    /// <summary>
    /// Reports a generic parameter whose constraint type is in a different scope from the owning
    /// type.
    /// </summary>
    public class SaverGenericArgumentMustHaveSameScopeException : SaverException
    {
	    public SaverGenericArgumentMustHaveSameScopeException(Type type, Type genericParameter, Type constraint)
            : base($"The class type {CleanTypeName(type)} has a generic paramater {CleanTypeName(genericParameter)} constraint {CleanTypeName(constraint)} that is in a differnet scope")
	    {
        }
    }

    /// <summary>
    /// Reports a generic parameter whose constraint type is not saveable.
    /// </summary>
    public class SaverGenericArgumentTypeMustBeSavableException : SaverException
    {
	    public SaverGenericArgumentTypeMustBeSavableException(Type type, Type genericParameter, Type constraintType)
            : base($"The class type {CleanTypeName(type)} has a generic paramater {CleanTypeName(genericParameter)} constraint {CleanTypeName(constraintType)} that is not saveable")
	    {
	    }
    }

    /// <summary>
    /// Reports a type handed to the Saver for saving that is not marked [Saveable].
    /// </summary>
    public class SaverMainTypeMustBeSavableException : SaverException
    {
        public SaverMainTypeMustBeSavableException(Type type)
            : base(
                $"The main type {CleanTypeName(type)} is not saveable." + NL +
                "The type that is passed to Saver must be marked [Saveable], since it has to be saved.")
        {
        }
    }
    /// <summary>
    /// Reports a main type marked [Saveable] with a scope other than the Saver's; either scope may
    /// be changed to make them match.
    /// </summary>
    public class SaverMainTypeMustHaveSaverScopeException : SaverException
    {
        public SaverMainTypeMustHaveSaverScopeException(Type type)
            : base(
                $"The main type {CleanTypeName(type)} is not the same scope." + NL +
                "The type that is passed to Saver to .Save() must be marked as [Saveable] with the same scope." + NL +
                "Either change the Saver's scope or the type's Scope."
                )
        {
        }
    }

	/// <summary>
	/// Reports one callback attribute placed on several methods of a type; the attribute's runtime
	/// type name, such as OnSaving, identifies which callback.
	/// </summary>
	public class SaverSameCallbackCannotBePlacedOnMultipleMethodsException : SaverException
    {
	    public SaverSameCallbackCannotBePlacedOnMultipleMethodsException(Type type, SaverAttribute attribute)
            : base($"The type's {CleanTypeName(type)} callback {attribute.GetType().Name} is placed on more than one method")
	    {
        }
    }

    /// <summary>
    /// Takes no arguments and reports that the scope value for saving is empty.
    /// </summary>
    public class SaverScopeValueCannotBeEmptyException : SaverException
    {
	    public SaverScopeValueCannotBeEmptyException()
            : base("The scope value for saving is empty")
	    {
        }
    }

    /// <summary>
    /// Reports an enum whose underlying type is not int, the only underlying type the message
    /// accepts.
    /// </summary>
    public class SaverUnsupportedEnumUnderlyingTypeException : SaverException
    {
	    public SaverUnsupportedEnumUnderlyingTypeException(Type type, Type underlyingType)
            : base(
                $"The underlying type {CleanTypeName(underlyingType)} of enum {CleanTypeName(type)} cannot be saved." + NL +
                "Enums must be of int underlying type to be saved.")
        {
        }
    }

    /// <summary>
    /// Reports a generic parameter whose type is itself generic, which is not supported.
    /// </summary>
    public class SaverUnsupportedGenericArgumentTypeWithParametersException : SaverException
    {
	    public SaverUnsupportedGenericArgumentTypeWithParametersException(Type type, Type genericParameter, Type parameterType)
            : base($"The class type {CleanTypeName(type)} has a generic parameter {CleanTypeName(genericParameter)} type {CleanTypeName(parameterType)} that itself has a generic type")
	    {
        }
    }

    /// <summary>
    /// Reports a member whose value type is not supported, passing the owning type, the member and
    /// the member's type.
    /// </summary>
    public class SaverUnsupportedMemberValueTypeException : SaverException
    {
	    public SaverUnsupportedMemberValueTypeException(Type type, MemberInfo member, Type memberType)
            : base($"The type's {CleanTypeName(type)} member's {member.Name} type {CleanTypeName(memberType)} is not supported")
	    {
        }
    }

    /// <summary>
    /// Reports a type with too many generic arguments; the message does not state the limit.
    /// </summary>
    public class SaverUnsupportedNumberOfGenericArgumentsException : SaverException
    {
	    public SaverUnsupportedNumberOfGenericArgumentsException(Type type)
            : base($"The class type {CleanTypeName(type)} has too many generic arguments")
	    {
        }
    }

    /// <summary>
    /// Reports a generic argument that has no constraint.
    /// </summary>
    public class SaverUnsupportedUnconstrainedGenericArgumentException : SaverException
    {
	    public SaverUnsupportedUnconstrainedGenericArgumentException(Type type, Type genericType)
            : base($"The class type {CleanTypeName(type)} has a generic argument {CleanTypeName(genericType)} that is not constrained")
	    {
        }
    }

    /// <summary>
    /// Reports a save version below 1, so valid versions start at 1.
    /// </summary>
    public class SaverVersionNumberMustBePositiveException : SaverException
    {
	    public SaverVersionNumberMustBePositiveException()
            : base("Saver version is below 1")
	    {
        }
    }
}
