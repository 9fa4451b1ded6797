namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// UI texts for test run prerequisite rules.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class TestPrerequisiteRes
{
    private static System.Resources.ResourceManager resourceMan;
    
    private static System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    ///Initialiseert een nieuwe instantie van de
    ///<see cref="TestPrerequisiteRes"/>-klasse.
    /// </summary>
    internal TestPrerequisiteRes()
    {
    }
    
    /// <summary>
    /// Retourneert de in de cache opgeslagen
    /// <see cref="System.Resources.ResourceManager"/>-instantie die
    /// deze klasse gebruikt.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan == null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.TestPrerequisiteRes", typeof(TestPrerequisiteRes).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    /// Overschrijft de huidige thread-CurrentUICulture-eigenschap
    /// voor alle resource-opzoekopdrachten die deze sterk getypeerde
    /// resourceklasse gebruiken.
    /// </summary>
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
    
    public static string RuleDescription {
        get {
            return ResourceManager.GetString("RuleDescription", resourceCulture);
        }
    }
    
    public static string Rule {
        get {
            return ResourceManager.GetString("Rule", resourceCulture);
        }
    }
    
    public static string InvalidRule {
        get {
            return ResourceManager.GetString("InvalidRule", resourceCulture);
        }
    }

    public static string RuleScope {
        get {
            return ResourceManager.GetString("RuleScope", resourceCulture);
        }
    }

    public static string Blocked {
        get {
            return ResourceManager.GetString("Blocked", resourceCulture);
        }
    }

    public static string Recheck {
        get {
            return ResourceManager.GetString("Recheck", resourceCulture);
        }
    }

    public static string Refresh {
        get {
            return ResourceManager.GetString("Refresh", resourceCulture);
        }
    }

    public static string OpenPredecessor {
        get {
            return ResourceManager.GetString("OpenPredecessor", resourceCulture);
        }
    }

    public static string ConfirmRetest {
        get {
            return ResourceManager.GetString("ConfirmRetest", resourceCulture);
        }
    }

    public static string ConfirmRetestQuestion {
        get {
            return ResourceManager.GetString("ConfirmRetestQuestion", resourceCulture);
        }
    }
}
