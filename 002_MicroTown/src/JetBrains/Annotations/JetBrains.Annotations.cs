using System;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable InconsistentNaming

namespace JetBrains.Annotations {
  /// <summary>
  /// Indicates that the value of the marked element could be <c>null</c> sometimes,
  /// so the check for <c>null</c> is necessary before its usage.
  /// </summary>
  /// <example><code>
  /// [CanBeNull]
  /// public object Test() { return null; }
  ///
  /// public void UseTest() {
  ///   var p = Test();
  ///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter
  )]
  internal sealed class CanBeNullAttribute : Attribute { }

  /// <summary>
  /// Indicates that the value of the marked element could never be <c>null</c>.
  /// <example><code>
  /// [NotNull]
  /// public object Foo() {
  ///   return null; // Warning: Possible 'null' assignment
  /// }
  /// </code></example>
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter
  )]
  internal sealed class NotNullAttribute : Attribute { }

  /// <summary>
  /// Can be appplied to symbols of types derived from IEnumerable as well as to symbols of Task
  /// and Lazy classes to indicate that the value of a collection item, of the Task.Result property
  /// or of the Lazy.Value property can never be null.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field
  )]
  internal sealed class ItemNotNullAttribute : Attribute { }

  /// <summary>
  /// Can be appplied to symbols of types derived from IEnumerable as well as to symbols of Task
  /// and Lazy classes to indicate that the value of a collection item, of the Task.Result property
  /// or of the Lazy.Value property can be null.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field
  )]
  internal sealed class ItemCanBeNullAttribute : Attribute { }

  /// <summary>
  /// Names a provider of the allowed values for the marked parameter, field or property.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field,
    AllowMultiple = true
  )]
  internal sealed class ValueProviderAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="ValueProviderAttribute"/> class.
    /// </summary>
    /// <param name="name">The name of the value provider.</param>
    public ValueProviderAttribute([NotNull] string name) { Name = name; }

    /// <summary>
    /// Gets the name of the value provider.
    /// </summary>
    [NotNull]
    public string Name { get; }
  }

  /// <summary>
  /// Indicates that the function argument should be a string literal and match one
  /// of the parameters of the caller function. For example, <see cref="ArgumentNullException"/> has such parameter.
  /// <example><code>
  /// void Foo(string param) {
  ///   if (param == null)
  ///     throw new ArgumentNullException("par"); // Warning: Cannot resolve symbol
  /// }
  /// </code></example>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class InvokerParameterNameAttribute : Attribute { }

  /// <summary>
  /// Indicates whether the marked element should be localized.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class LocalizationRequiredAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizationRequiredAttribute"/> class.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizationRequiredAttribute"/> class.
    /// </summary>
    /// <param name="required">The value indicating whether the marked element requires localization.</param>
    public LocalizationRequiredAttribute(bool required) { Required = required; }

    /// <summary>
    /// Gets a value indicating whether the marked element requires localization.
    /// </summary>
    public bool Required { get; }
  }

  /// <summary>
  /// Indicates that values of the marked type should not be compared with the '==' and '!=' operators.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
  internal sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

  /// <summary>
  /// When applied to a target attribute, specifies a requirement for any type marked
  /// with the target attribute to implement or inherit specific type or types.
  /// <example><code>
  /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
  /// public class ComponentAttribute : Attribute { }
  ///
  /// [Component] // ComponentAttribute requires implementing IComponent interface
  /// public class MyComponent : IComponent { }
  /// </code></example>
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [BaseTypeRequired(typeof(Attribute))]
  internal sealed class BaseTypeRequiredAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="BaseTypeRequiredAttribute"/> class.
    /// </summary>
    /// <param name="baseType">The required item must implement or inherit the specified type.</param>
    public BaseTypeRequiredAttribute([NotNull] Type baseType) { BaseType = baseType; }

    /// <summary>
    /// Gets the required type.
    /// </summary>
    [NotNull]
    public Type BaseType { get; }
  }

  /// <summary>
  /// Indicates that the marked parameter is used only during the call of the method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class InstantHandleAttribute : Attribute { }

  /// <summary>
  /// Indicates that a method does not make any observable state changes.
  /// The same as <c>System.Diagnostics.Contracts.PureAttribute</c>.
  /// <example><code>
  /// [Pure] private int Multiply(int x, int y) { return x * y; }
  /// public void Foo() {
  ///   const int a = 2, b = 2;
  ///   Multiply(a, b); // Waring: Return value of pure method is not used
  /// }
  /// </code></example>
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class PureAttribute : Attribute { }

  /// <summary>
  /// Indicates the type member or parameter of some type, that should be used instead of all other ways to get the value of that type.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property |
    AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.GenericParameter
  )]
  internal sealed class ProvidesContextAttribute : Attribute { }

  /// <summary>
  /// Indicates that the marked method provides a source code template.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class SourceTemplateAttribute : Attribute { }

  /// <summary>
  /// Allows to specify your own view location format for an area (used as a master when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcAreaMasterLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcAreaMasterLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets specifies own view location format for an area (used as a master when actual view not found).
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// Allows to specify your own view location format for an area (used as a partial view when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcAreaPartialViewLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcAreaPartialViewLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets specifies own view location format for an area (used as a partial view when actual view not found).
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// Allows to specify your own view location format for an area (used as a simple view when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcAreaViewLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcAreaViewLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcAreaViewLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets the ASP.NET MVC area view location format.
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// Allows to specify your own view location format (used as a master when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcMasterLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcMasterLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcMasterLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets the ASP.NET MVC master view location format.
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// Allows to specify your own view location format (used as a partial view when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcPartialViewLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcPartialViewLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcPartialViewLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets the ASP.NET MVC partial view location format.
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// Allows to specify your own view location format (used as a simple view when actual view not found)
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  internal sealed class AspMvcViewLocationFormatAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="AspMvcViewLocationFormatAttribute"/> class.
    /// </summary>
    /// <param name="format">The format of view location.</param>
    public AspMvcViewLocationFormatAttribute([NotNull] string format) { Format = format; }

    /// <summary>
    /// Gets the ASP.NET MVC view location format.
    /// </summary>
    [NotNull]
    public string Format { get; }
  }

  /// <summary>
  /// ASP.NET MVC attribute. Indicates that the marked parameter is an MVC master.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class AspMvcMasterAttribute : Attribute { }

  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Controller.View(String, Object)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class AspMvcModelTypeAttribute : Attribute { }

  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view name, or sets the partial view name implicitly.
  /// <example><code>
  /// <![CDATA[
  /// public partial class HomeController : Controller
  /// {
  ///   [AspMvcPartialView]
  ///   public IActionResult PartialViewIndex()
  ///   {
  ///     ViewData["PublicMessage"] = "Hello world!";
  ///     return PartialView("_PartialViewIndex");
  ///   }
  /// }
  /// ]]>
  /// </code></example>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
  internal sealed class AspMvcPartialViewAttribute : Attribute { }

  /// <summary>
  /// ASP.NET MVC attribute. Allows disabling inspections for MVC views within a class or a method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  internal sealed class AspMvcSuppressViewErrorAttribute : Attribute { }

  /// <summary>
  /// ASP.NET MVC attribute. Indicates that the marked parameter is a display template.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Html.DisplayExtensions.DisplayForModel(System.Web.Mvc.HtmlHelper, String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class AspMvcDisplayTemplateAttribute : Attribute { }

  /// <summary>
  /// ASP.NET MVC attribute. Indicates that the marked parameter is an editor template.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Html.EditorExtensions.EditorForModel(System.Web.Mvc.HtmlHelper, String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class AspMvcEditorTemplateAttribute : Attribute { }
}
