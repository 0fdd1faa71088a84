using System;

namespace JetBrains.Annotations
{
	/// <summary>
	/// Marks a parameter as an ASP.NET MVC template.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class AspMvcTemplateAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter or method as an ASP.NET MVC view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	internal sealed class AspMvcViewAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter as an ASP.NET MVC view component name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class AspMvcViewComponentAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter or method as an ASP.NET MVC view component view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	internal sealed class AspMvcViewComponentViewAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter or property as an ASP.NET MVC action selector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
	internal sealed class AspMvcActionSelectorAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a member as holding HTML element attributes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
	internal sealed class HtmlElementAttributesAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlElementAttributesAttribute" /> class.
		/// </summary>
		public HtmlElementAttributesAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlElementAttributesAttribute" /> class.
		/// </summary>
		/// <param name="name">The element name.</param>
		public HtmlElementAttributesAttribute([NotNull] string name)
		{
			// Stored as given; the property is marked CanBeNull because the parameterless
			// constructor leaves it null.
			this.Name = name;
		}

		/// <summary>
		/// Gets the element name.
		/// </summary>
		[CanBeNull]
		public string Name { get; }
	}

	/// <summary>
	/// Marks a member as holding an HTML attribute value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
	internal sealed class HtmlAttributeValueAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlAttributeValueAttribute" /> class.
		/// </summary>
		/// <param name="name">The attribute name.</param>
		public HtmlAttributeValueAttribute([NotNull] string name)
		{
			// The name is required here, as this attribute has no parameterless constructor.
			this.Name = name;
		}

		/// <summary>
		/// Gets the attribute name.
		/// </summary>
		[NotNull]
		public string Name { get; }
	}

	/// <summary>
	/// Marks a parameter or method as a Razor section.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	internal sealed class RazorSectionAttribute : Attribute
	{
	}

	/// <summary>
	/// Describes how a member accesses a collection.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
	internal sealed class CollectionAccessAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionAccessAttribute" /> class.
		/// </summary>
		/// <param name="collectionAccessType">The kind of access.</param>
		public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
		{
			// Read-only after construction, so one attribute instance describes exactly one kind
			// of access.
			this.CollectionAccessType = collectionAccessType;
		}

		/// <summary>
		/// Gets the kind of access.
		/// </summary>
		public CollectionAccessType CollectionAccessType { get; }
	}

	/// <summary>
	/// Marks a method as an assertion method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class AssertionMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks the condition parameter of an assertion method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class AssertionConditionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionConditionAttribute" /> class.
		/// </summary>
		/// <param name="conditionType">The kind of condition.</param>
		public AssertionConditionAttribute(AssertionConditionType conditionType)
		{
			// Fixed at construction; the attribute carries no other state.
			this.ConditionType = conditionType;
		}

		/// <summary>
		/// Gets the kind of condition.
		/// </summary>
		public AssertionConditionType ConditionType { get; }
	}

	/// <summary>
	/// Marks a method as one that ends the program.
	/// </summary>
	[Obsolete("Use [ContractAnnotation('=> halt')] instead")]
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class TerminatesProgramAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a method as a pure LINQ pass-through.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class LinqTunnelAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter as not enumerated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class NoEnumerationAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter as a regular expression pattern.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class RegexPatternAttribute : Attribute
	{
	}

	/// <summary>
	/// Prevents the members of a type from being reordered.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	internal sealed class NoReorderAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a class as a XAML items control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class XamlItemsControlAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a property as the item binding of a XAML items control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class XamlItemBindingOfItemsControlAttribute : Attribute
	{
	}

	/// <summary>
	/// Declares an allowed ASP.NET child control type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	internal sealed class AspChildControlTypeAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AspChildControlTypeAttribute" /> class.
		/// </summary>
		/// <param name="tagName">The tag name.</param>
		/// <param name="controlType">The control type.</param>
		public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType)
		{
			// Both values are required and never change after construction.
			this.TagName = tagName;
			this.ControlType = controlType;
		}

		/// <summary>
		/// Gets the tag name.
		/// </summary>
		[NotNull]
		public string TagName { get; }

		/// <summary>
		/// Gets the control type.
		/// </summary>
		[NotNull]
		public Type ControlType { get; }
	}

	/// <summary>
	/// Marks a member as an ASP.NET data field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	internal sealed class AspDataFieldAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a member as holding ASP.NET data fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	internal sealed class AspDataFieldsAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a property as an ASP.NET method property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class AspMethodPropertyAttribute : Attribute
	{
	}

	/// <summary>
	/// Declares a required ASP.NET attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	internal sealed class AspRequiredAttributeAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AspRequiredAttributeAttribute" /> class.
		/// </summary>
		/// <param name="attribute">The required attribute.</param>
		public AspRequiredAttributeAttribute([NotNull] string attribute)
		{
			// AllowMultiple is set on this attribute, so a class can declare several required
			// attributes, each with its own instance.
			this.Attribute = attribute;
		}

		/// <summary>
		/// Gets the required attribute.
		/// </summary>
		[NotNull]
		public string Attribute { get; }
	}

	/// <summary>
	/// Marks a property as an ASP.NET type property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class AspTypePropertyAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AspTypePropertyAttribute" /> class.
		/// </summary>
		/// <param name="createConstructorReferences">Whether constructor references are created.</param>
		public AspTypePropertyAttribute(bool createConstructorReferences)
		{
			// The flag is the only state this attribute holds.
			this.CreateConstructorReferences = createConstructorReferences;
		}

		/// <summary>
		/// Gets a value indicating whether constructor references are created.
		/// </summary>
		public bool CreateConstructorReferences { get; }
	}

	/// <summary>
	/// Declares a namespace imported into Razor views.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal sealed class RazorImportNamespaceAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RazorImportNamespaceAttribute" /> class.
		/// </summary>
		/// <param name="name">The namespace.</param>
		public RazorImportNamespaceAttribute([NotNull] string name)
		{
			// Assembly-level and AllowMultiple, so each imported namespace gets its own instance.
			this.Name = name;
		}

		/// <summary>
		/// Gets the namespace.
		/// </summary>
		[NotNull]
		public string Name { get; }
	}

	/// <summary>
	/// Declares a field injected into Razor views.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal sealed class RazorInjectionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RazorInjectionAttribute" /> class.
		/// </summary>
		/// <param name="type">The injected type.</param>
		/// <param name="fieldName">The field name.</param>
		public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
		{
			// Both strings are required; each injection is declared by a separate assembly-level
			// instance.
			this.Type = type;
			this.FieldName = fieldName;
		}

		/// <summary>
		/// Gets the injected type.
		/// </summary>
		[NotNull]
		public string Type { get; }

		/// <summary>
		/// Gets the field name.
		/// </summary>
		[NotNull]
		public string FieldName { get; }
	}

	/// <summary>
	/// Declares a Razor directive.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal sealed class RazorDirectiveAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RazorDirectiveAttribute" /> class.
		/// </summary>
		/// <param name="directive">The directive.</param>
		public RazorDirectiveAttribute([NotNull] string directive)
		{
			// One directive per instance; repeat the attribute to declare more.
			this.Directive = directive;
		}

		/// <summary>
		/// Gets the directive.
		/// </summary>
		[NotNull]
		public string Directive { get; }
	}

	/// <summary>
	/// Declares the base type of Razor pages.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal sealed class RazorPageBaseTypeAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RazorPageBaseTypeAttribute" /> class.
		/// </summary>
		/// <param name="baseType">The base type.</param>
		public RazorPageBaseTypeAttribute([NotNull] string baseType)
		{
			// This overload leaves PageName null, which is why that property is CanBeNull.
			this.BaseType = baseType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RazorPageBaseTypeAttribute" /> class.
		/// </summary>
		/// <param name="baseType">The base type.</param>
		/// <param name="pageName">The page name.</param>
		public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
		{
			// This overload narrows the base type to one page; pageName is not marked NotNull.
			this.BaseType = baseType;
			this.PageName = pageName;
		}

		/// <summary>
		/// Gets the base type.
		/// </summary>
		[NotNull]
		public string BaseType { get; }

		/// <summary>
		/// Gets the page name.
		/// </summary>
		[CanBeNull]
		public string PageName { get; }
	}

	/// <summary>
	/// Marks a method as a common Razor helper.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class RazorHelperCommonAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a property as a Razor layout.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class RazorLayoutAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a method as writing Razor literals.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class RazorWriteLiteralMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a method as a Razor write method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class RazorWriteMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks the parameter of a Razor write method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class RazorWriteMethodParameterAttribute : Attribute
	{
	}
}
