/*
 * Declares attributes that mark ASP.NET and Razor classes, members, parameters and assemblies.
 * Each one only stores what its constructor receives, in properties with private setters, and has
 * no behavior of its own.
 */
using System;

namespace GUI.Annotations
{
  /// <summary>
  /// AllowMultiple lets one class list several child tags, each pairing a tag name with the control
  /// type it maps to.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspChildControlTypeAttribute : Attribute
  {
    public AspChildControlTypeAttribute(string tagName, Type controlType)
    {
      TagName = tagName;
      ControlType = controlType;
    }

    /// <summary>
    /// The private setter means the value is set only by the constructor, so the pairing cannot
    /// change once the attribute is built.
    /// </summary>
    public string TagName { get; private set; }

    public Type ControlType { get; private set; }
  }

  /// <summary>
  /// This attribute holds no data; its presence on a method or property is the whole signal.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldAttribute : Attribute
  {
    public AspDataFieldAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldsAttribute : Attribute
  {
    public AspDataFieldsAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspMethodPropertyAttribute : Attribute
  {
    public AspMethodPropertyAttribute()
    {
    }
  }

  /// <summary>
  /// It can be repeated on a class, with one instance per required attribute name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspRequiredAttributeAttribute : Attribute
  {
    public AspRequiredAttributeAttribute([NotNull] string attribute)
    {
      Attribute = attribute;
    }

    public string Attribute { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspTypePropertyAttribute : Attribute
  {
    public bool CreateConstructorReferences { get; private set; }

    /// <summary>
    /// The flag is the only state, and there is no parameterless constructor, so every use must
    /// pass true or false.
    /// </summary>
    public AspTypePropertyAttribute(bool createConstructorReferences)
    {
      CreateConstructorReferences = createConstructorReferences;
    }
  }

  /// <summary>
  /// It applies at assembly level and can be repeated, so an assembly can name several namespaces,
  /// one attribute each.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorImportNamespaceAttribute : Attribute
  {
    public RazorImportNamespaceAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorInjectionAttribute : Attribute
  {
    /// <summary>
    /// Both values are plain strings, so the type is given by name rather than as a Type, unlike in
    /// AspChildControlTypeAttribute.
    /// </summary>
    public RazorInjectionAttribute(string type, string fieldName)
    {
      Type = type;
      FieldName = fieldName;
    }

    public string Type { get; private set; }

    public string FieldName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorHelperCommonAttribute : Attribute
  {
    public RazorHelperCommonAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class RazorLayoutAttribute : Attribute
  {
    public RazorLayoutAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute
  {
    public RazorWriteLiteralMethodAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteMethodAttribute : Attribute
  {
    public RazorWriteMethodAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RazorWriteMethodParameterAttribute : Attribute
  {
    public RazorWriteMethodParameterAttribute()
    {
    }
  }

  /// <summary>
  /// AttributeTargets.All lets this marker go on any declaration, including the assembly.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class NoReorder : Attribute
  {
    public NoReorder()
    {
    }
  }
}
