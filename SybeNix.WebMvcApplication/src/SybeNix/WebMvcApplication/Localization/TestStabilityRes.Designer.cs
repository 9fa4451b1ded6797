namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// UI texts for time- and change-sequence test-stability reporting.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class TestStabilityRes
{
    private static System.Resources.ResourceManager resourceMan;
    
    private static System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    ///Initialiseert een nieuwe instantie van de
    ///<see cref="TestStabilityRes"/>-klasse.
    /// </summary>
    internal TestStabilityRes()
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
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.TestStabilityRes", typeof(TestStabilityRes).Assembly);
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
    
    public static string All {
        get {
            return ResourceManager.GetString("All", resourceCulture);
        }
    }
    
    public static string Apply {
        get {
            return ResourceManager.GetString("Apply", resourceCulture);
        }
    }
    
    public static string Back {
        get {
            return ResourceManager.GetString("Back", resourceCulture);
        }
    }
    
    public static string Build {
        get {
            return ResourceManager.GetString("Build", resourceCulture);
        }
    }
    
    public static string BuildDifferences {
        get {
            return ResourceManager.GetString("BuildDifferences", resourceCulture);
        }
    }
    
    public static string ChangedEvidence {
        get {
            return ResourceManager.GetString("ChangedEvidence", resourceCulture);
        }
    }
    
    public static string Changes {
        get {
            return ResourceManager.GetString("Changes", resourceCulture);
        }
    }
    
    public static string Completed {
        get {
            return ResourceManager.GetString("Completed", resourceCulture);
        }
    }
    
    public static string Conclusive {
        get {
            return ResourceManager.GetString("Conclusive", resourceCulture);
        }
    }
    
    public static string ContentDifferences {
        get {
            return ResourceManager.GetString("ContentDifferences", resourceCulture);
        }
    }
    
    public static string Coverage {
        get {
            return ResourceManager.GetString("Coverage", resourceCulture);
        }
    }
    
    public static string Empty {
        get {
            return ResourceManager.GetString("Empty", resourceCulture);
        }
    }
    
    public static string EmptyGroups {
        get {
            return ResourceManager.GetString("EmptyGroups", resourceCulture);
        }
    }
    
    public static string Environment {
        get {
            return ResourceManager.GetString("Environment", resourceCulture);
        }
    }
    
    public static string Evidence {
        get {
            return ResourceManager.GetString("Evidence", resourceCulture);
        }
    }
    
    public static string Failure {
        get {
            return ResourceManager.GetString("Failure", resourceCulture);
        }
    }
    
    public static string Failures {
        get {
            return ResourceManager.GetString("Failures", resourceCulture);
        }
    }
    
    public static string From {
        get {
            return ResourceManager.GetString("From", resourceCulture);
        }
    }
    
    public static string Grouping {
        get {
            return ResourceManager.GetString("Grouping", resourceCulture);
        }
    }
    
    public static string Groups {
        get {
            return ResourceManager.GetString("Groups", resourceCulture);
        }
    }
    
    public static string InvalidEvidence {
        get {
            return ResourceManager.GetString("InvalidEvidence", resourceCulture);
        }
    }
    
    public static string InvalidQuery {
        get {
            return ResourceManager.GetString("InvalidQuery", resourceCulture);
        }
    }
    
    public static string Lead {
        get {
            return ResourceManager.GetString("Lead", resourceCulture);
        }
    }
    
    public static string Lookback {
        get {
            return ResourceManager.GetString("Lookback", resourceCulture);
        }
    }
    
    public static string Method {
        get {
            return ResourceManager.GetString("Method", resourceCulture);
        }
    }
    
    public static string None {
        get {
            return ResourceManager.GetString("None", resourceCulture);
        }
    }
    
    public static string OtherOrUnverified {
        get {
            return ResourceManager.GetString("OtherOrUnverified", resourceCulture);
        }
    }
    
    public static string Outcome {
        get {
            return ResourceManager.GetString("Outcome", resourceCulture);
        }
    }
    
    public static string Partially {
        get {
            return ResourceManager.GetString("Partially", resourceCulture);
        }
    }
    
    public static string Plan {
        get {
            return ResourceManager.GetString("Plan", resourceCulture);
        }
    }
    
    public static string Repeated {
        get {
            return ResourceManager.GetString("Repeated", resourceCulture);
        }
    }
    
    public static string Results {
        get {
            return ResourceManager.GetString("Results", resourceCulture);
        }
    }
    
    public static string Run {
        get {
            return ResourceManager.GetString("Run", resourceCulture);
        }
    }
    
    public static string Runs {
        get {
            return ResourceManager.GetString("Runs", resourceCulture);
        }
    }
    
    public static string Series {
        get {
            return ResourceManager.GetString("Series", resourceCulture);
        }
    }
    
    public static string Success {
        get {
            return ResourceManager.GetString("Success", resourceCulture);
        }
    }
    
    public static string Title {
        get {
            return ResourceManager.GetString("Title", resourceCulture);
        }
    }
    
    public static string To {
        get {
            return ResourceManager.GetString("To", resourceCulture);
        }
    }
    
    public static string Truncated {
        get {
            return ResourceManager.GetString("Truncated", resourceCulture);
        }
    }
    
    public static string Unknown {
        get {
            return ResourceManager.GetString("Unknown", resourceCulture);
        }
    }
    
    public static string VerifiedAutomation {
        get {
            return ResourceManager.GetString("VerifiedAutomation", resourceCulture);
        }
    }
}
