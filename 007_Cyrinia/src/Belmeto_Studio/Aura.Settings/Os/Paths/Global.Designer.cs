namespace Cyrinia.Settings;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class Global
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Global()
    {
    }

    /// <summary>   Gets information describing the resource manager.</summary>
    ///
    /// <value> Information describing the resource manager.</value>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belmeto_Studio.Properties.Global", typeof(Global).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    /// <summary>   Gets or sets the culture.</summary>
    ///
    /// <value> The culture.</value>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static string BelmetoFolder
    {
        get
        {
            return ResourceManager.GetString("BelmetoFolder", resourceCulture);
        }
    }

    public static string AuraFolder
    {
        get
        {
            return ResourceManager.GetString("AuraFolder", resourceCulture);
        }
    }

    public static string DefaultFolder
    {
        get
        {
            return ResourceManager.GetString("DefaultFolder", resourceCulture);
        }
    }

    public static string FibersFolder
    {
        get
        {
            return ResourceManager.GetString("FibersFolder", resourceCulture);
        }
    }

    public static string MaterialsFolder
    {
        get
        {
            return ResourceManager.GetString("MaterialsFolder", resourceCulture);
        }
    }

    public static string PlasticsFolder
    {
        get
        {
            return ResourceManager.GetString("PlasticsFolder", resourceCulture);
        }
    }

    public static string PrintersFolder
    {
        get
        {
            return ResourceManager.GetString("PrintersFolder", resourceCulture);
        }
    }

    public static string ProfilesFolder
    {
        get
        {
            return ResourceManager.GetString("ProfilesFolder", resourceCulture);
        }
    }

    public static string SessionFolder
    {
        get
        {
            return ResourceManager.GetString("SessionFolder", resourceCulture);
        }
    }

    public static string UsersFolder
    {
        get
        {
            return ResourceManager.GetString("UsersFolder", resourceCulture);
        }
    }
}
