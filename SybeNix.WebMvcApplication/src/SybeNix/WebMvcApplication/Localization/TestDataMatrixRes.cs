/*
 * Serves Test Data Matrix UI strings from the embedded TestDataMatrixRes resources: every string
 * property passes its own name as the key to a single ResourceManager, which is built on first use
 * and then shared. Lookups use the Culture override when one is set, and otherwise the current
 * thread's UI culture, so one static setting redirects all properties at once. Everything is
 * static and the constructor is internal, so no instance is ever needed.
 */
namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Compile-time UI texts for Test Data Matrix pages, dialogs and generic controls.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class TestDataMatrixRes
{
    /// <summary>
    /// Shared by all property getters; it stays null until ResourceManager is first read, and from
    /// then on it keeps that one instance for the life of the process.
    /// </summary>
    private static System.Resources.ResourceManager resourceMan;
    /// <summary>
    /// Null by default; GetString treats a null culture as CultureInfo.CurrentUICulture, so the
    /// thread's UI culture normally decides the language.
    /// </summary>
    private static System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    /// Initialiseert een nieuwe instantie van de
    /// <see cref="TestDataMatrixRes"/>-klasse.
    /// </summary>
    internal TestDataMatrixRes()
    {
    }
    
    /// <summary>
    /// Retourneert de in de cache opgeslagen
    /// <see cref="System.Resources.ResourceManager"/>-instantie die
    /// deze klasse gebruikt.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            // Lazy creation without a lock: concurrent first reads may each build a manager, and
            // the later assignment is kept; both instances resolve the same base name and
            // assembly, so they return the same texts.
            if ((resourceMan == null))
            {
                // The base name must equal the embedded resource's manifest name (namespace plus
                // .resx file name); if the two drift apart, every getter throws
                // MissingManifestResourceException on lookup.
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.TestDataMatrixRes", typeof(TestDataMatrixRes).Assembly);
                resourceMan = temp;
            }
            // Callers can also use this public instance directly for keys that have no property of
            // their own.
            return resourceMan;
        }
    }
    
    /// <summary>
    /// Overschrijft de huidige thread-CurrentUICulture-eigenschap
    /// voor alle resource-opzoekopdrachten die deze sterk getypeerde
    /// resourceklasse gebruiken.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            // Static, so a value set here applies to every thread and request that uses this
            // class, not just the caller; assigning null restores the per-thread UI culture.
            resourceCulture = value;
        }
    }
    
    /// <summary>
    /// Each getter looks its text up afresh on every read; ResourceManager caches the loaded
    /// resource sets per culture, so repeated reads don't reload them from the assembly.
    /// </summary>
    public static string Applied
    {
        get
        {
            // Returns null when the key exists neither in the selected culture nor in any parent
            // culture down to the neutral resources; the literal is checked only at run time, so a
            // misspelt key still compiles.
            return ResourceManager.GetString("Applied", resourceCulture);
        }
    }
    
    public static string Apply
    {
        get
        {
            return ResourceManager.GetString("Apply", resourceCulture);
        }
    }
    
    public static string ApplyPreview
    {
        get
        {
            return ResourceManager.GetString("ApplyPreview", resourceCulture);
        }
    }
    
    public static string Back
    {
        get
        {
            return ResourceManager.GetString("Back", resourceCulture);
        }
    }
    
    public static string Cancel
    {
        get
        {
            return ResourceManager.GetString("Cancel", resourceCulture);
        }
    }
    
    public static string ChooseCase
    {
        get
        {
            return ResourceManager.GetString("ChooseCase", resourceCulture);
        }
    }
    
    public static string ChooseValues
    {
        get
        {
            return ResourceManager.GetString("ChooseValues", resourceCulture);
        }
    }
    
    public static string ConfirmText
    {
        get
        {
            return ResourceManager.GetString("ConfirmText", resourceCulture);
        }
    }
    
    public static string ConfirmTitle
    {
        get
        {
            return ResourceManager.GetString("ConfirmTitle", resourceCulture);
        }
    }
    
    public static string DatasetHint
    {
        get
        {
            return ResourceManager.GetString("DatasetHint", resourceCulture);
        }
    }
    
    /// <summary>
    /// Error_ keys are ordinary entries and are resolved exactly like labels; the prefix only
    /// groups the names, and nothing here maps them to exceptions or codes.
    /// </summary>
    public static string Error_CombinationLimitExceeded
    {
        get
        {
            return ResourceManager.GetString("Error_CombinationLimitExceeded", resourceCulture);
        }
    }
    
    public static string Error_Conflict
    {
        get
        {
            return ResourceManager.GetString("Error_Conflict", resourceCulture);
        }
    }
    
    public static string Error_Denied
    {
        get
        {
            return ResourceManager.GetString("Error_Denied", resourceCulture);
        }
    }
    
    public static string Error_InvalidValues
    {
        get
        {
            return ResourceManager.GetString("Error_InvalidValues", resourceCulture);
        }
    }
    
    public static string Error_SelectionRequired
    {
        get
        {
            return ResourceManager.GetString("Error_SelectionRequired", resourceCulture);
        }
    }
    
    public static string Error_TargetNotFoundOrDenied
    {
        get
        {
            return ResourceManager.GetString("Error_TargetNotFoundOrDenied", resourceCulture);
        }
    }
    
    public static string Error_VariantsDisabled
    {
        get
        {
            return ResourceManager.GetString("Error_VariantsDisabled", resourceCulture);
        }
    }
    
    public static string Existing
    {
        get
        {
            return ResourceManager.GetString("Existing", resourceCulture);
        }
    }
    
    public static string ExistingTotal
    {
        get
        {
            return ResourceManager.GetString("ExistingTotal", resourceCulture);
        }
    }
    
    public static string Lead
    {
        get
        {
            return ResourceManager.GetString("Lead", resourceCulture);
        }
    }
    
    public static string Missing
    {
        get
        {
            return ResourceManager.GetString("Missing", resourceCulture);
        }
    }
    
    public static string NoDimensions
    {
        get
        {
            return ResourceManager.GetString("NoDimensions", resourceCulture);
        }
    }
    
    public static string NothingMissing
    {
        get
        {
            return ResourceManager.GetString("NothingMissing", resourceCulture);
        }
    }
    
    public static string Preview
    {
        get
        {
            return ResourceManager.GetString("Preview", resourceCulture);
        }
    }
    
    /// <summary>
    /// Returned exactly as stored, with no string.Format applied here, so any values shown
    /// alongside this text have to be inserted by the caller.
    /// </summary>
    public static string PreviewCounts
    {
        get
        {
            return ResourceManager.GetString("PreviewCounts", resourceCulture);
        }
    }
    
    public static string PreviewHeading
    {
        get
        {
            return ResourceManager.GetString("PreviewHeading", resourceCulture);
        }
    }
    
    public static string QuickCopy
    {
        get
        {
            return ResourceManager.GetString("QuickCopy", resourceCulture);
        }
    }
    
    public static string QuickEmpty
    {
        get
        {
            return ResourceManager.GetString("QuickEmpty", resourceCulture);
        }
    }
    
    public static string ReadOnly
    {
        get
        {
            return ResourceManager.GetString("ReadOnly", resourceCulture);
        }
    }
    
    public static string ReadOnlyPreview
    {
        get
        {
            return ResourceManager.GetString("ReadOnlyPreview", resourceCulture);
        }
    }
    
    public static string SaveBeforeOpen
    {
        get
        {
            return ResourceManager.GetString("SaveBeforeOpen", resourceCulture);
        }
    }
    
    public static string Scope
    {
        get
        {
            return ResourceManager.GetString("Scope", resourceCulture);
        }
    }
    
    public static string SelectAll
    {
        get
        {
            return ResourceManager.GetString("SelectAll", resourceCulture);
        }
    }
    
    public static string SelectedCount
    {
        get
        {
            return ResourceManager.GetString("SelectedCount", resourceCulture);
        }
    }
    
    public static string Selection
    {
        get
        {
            return ResourceManager.GetString("Selection", resourceCulture);
        }
    }
    
    public static string Status
    {
        get
        {
            return ResourceManager.GetString("Status", resourceCulture);
        }
    }
    
    public static string Title
    {
        get
        {
            return ResourceManager.GetString("Title", resourceCulture);
        }
    }
    
    public static string Unknown
    {
        get
        {
            return ResourceManager.GetString("Unknown", resourceCulture);
        }
    }

    /// <summary>
    /// Last of the key-named properties; adding a text means adding the .resx entry and a getter of
    /// the same shape, because the class offers no key lookup of its own beyond ResourceManager.
    /// </summary>
    public static string ValuesHint {
        get {
            return ResourceManager.GetString("ValuesHint", resourceCulture);
        }
    }
}
