namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// UI texts for the test data set workbench.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class TestDataSetRes
{
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;
    
    /// <summary>
    /// Initialiseert een nieuwe instantie van de
    /// <see cref="TestDataSetRes"/>-klasse.
    /// </summary>
    internal TestDataSetRes()
    {
    }
    
    /// <summary>
    /// Retourneert de in de cache opgeslagen
    /// <see cref="System.Resources.ResourceManager"/>-instantie die
    /// deze klasse gebruikt.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if ((resourceMan == null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.TestDataSetRes", typeof(TestDataSetRes).Assembly);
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
    public static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    public static string AddRow {
        get {
            return ResourceManager.GetString("AddRow", resourceCulture);
        }
    }
    
    public static string Applied {
        get {
            return ResourceManager.GetString("Applied", resourceCulture);
        }
    }
    
    public static string AppliedSnapshot {
        get {
            return ResourceManager.GetString("AppliedSnapshot", resourceCulture);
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
    
    public static string Binding {
        get {
            return ResourceManager.GetString("Binding", resourceCulture);
        }
    }
    
    public static string BindingHint {
        get {
            return ResourceManager.GetString("BindingHint", resourceCulture);
        }
    }
    
    public static string Cancel {
        get {
            return ResourceManager.GetString("Cancel", resourceCulture);
        }
    }
    
    public static string Columns {
        get {
            return ResourceManager.GetString("Columns", resourceCulture);
        }
    }
    
    public static string ColumnsConfirm {
        get {
            return ResourceManager.GetString("ColumnsConfirm", resourceCulture);
        }
    }
    
    public static string ColumnsHint {
        get {
            return ResourceManager.GetString("ColumnsHint", resourceCulture);
        }
    }
    
    public static string ColumnsInvalid {
        get {
            return ResourceManager.GetString("ColumnsInvalid", resourceCulture);
        }
    }
    
    public static string Delete {
        get {
            return ResourceManager.GetString("Delete", resourceCulture);
        }
    }
    
    public static string DeleteConfirm {
        get {
            return ResourceManager.GetString("DeleteConfirm", resourceCulture);
        }
    }
    
    public static string Diagnostic_HtmlDepth {
        get {
            return ResourceManager.GetString("Diagnostic_HtmlDepth", resourceCulture);
        }
    }
    
    public static string Diagnostic_InvalidToken {
        get {
            return ResourceManager.GetString("Diagnostic_InvalidToken", resourceCulture);
        }
    }
    
    public static string Diagnostic_SourceUnavailable {
        get {
            return ResourceManager.GetString("Diagnostic_SourceUnavailable", resourceCulture);
        }
    }
    
    public static string Diagnostic_TooLarge {
        get {
            return ResourceManager.GetString("Diagnostic_TooLarge", resourceCulture);
        }
    }
    
    public static string Diagnostic_UnknownColumn {
        get {
            return ResourceManager.GetString("Diagnostic_UnknownColumn", resourceCulture);
        }
    }
    
    public static string Diagnostic_UnsafeTokenContext {
        get {
            return ResourceManager.GetString("Diagnostic_UnsafeTokenContext", resourceCulture);
        }
    }
    
    public static string Diagnostics {
        get {
            return ResourceManager.GetString("Diagnostics", resourceCulture);
        }
    }
    
    public static string Export {
        get {
            return ResourceManager.GetString("Export", resourceCulture);
        }
    }
    
    public static string Field_Expected {
        get {
            return ResourceManager.GetString("Field_Expected", resourceCulture);
        }
    }
    
    public static string Field_Prerequisites {
        get {
            return ResourceManager.GetString("Field_Prerequisites", resourceCulture);
        }
    }
    
    public static string Field_Quick {
        get {
            return ResourceManager.GetString("Field_Quick", resourceCulture);
        }
    }
    
    public static string Field_SectionExpected {
        get {
            return ResourceManager.GetString("Field_SectionExpected", resourceCulture);
        }
    }
    
    public static string Field_SectionSteps {
        get {
            return ResourceManager.GetString("Field_SectionSteps", resourceCulture);
        }
    }
    
    public static string Field_Steps {
        get {
            return ResourceManager.GetString("Field_Steps", resourceCulture);
        }
    }
    
    public static string Import {
        get {
            return ResourceManager.GetString("Import", resourceCulture);
        }
    }
    
    public static string ImportHint {
        get {
            return ResourceManager.GetString("ImportHint", resourceCulture);
        }
    }
    
    public static string ImportPreviewHint {
        get {
            return ResourceManager.GetString("ImportPreviewHint", resourceCulture);
        }
    }
    
    public static string Invalid {
        get {
            return ResourceManager.GetString("Invalid", resourceCulture);
        }
    }
    
    public static string Lead {
        get {
            return ResourceManager.GetString("Lead", resourceCulture);
        }
    }
    
    public static string Name {
        get {
            return ResourceManager.GetString("Name", resourceCulture);
        }
    }
    
    public static string New {
        get {
            return ResourceManager.GetString("New", resourceCulture);
        }
    }
    
    public static string Next {
        get {
            return ResourceManager.GetString("Next", resourceCulture);
        }
    }
    
    public static string NoRows {
        get {
            return ResourceManager.GetString("NoRows", resourceCulture);
        }
    }
    
    public static string OpenDataSet {
        get {
            return ResourceManager.GetString("OpenDataSet", resourceCulture);
        }
    }
    
    public static string Owner {
        get {
            return ResourceManager.GetString("Owner", resourceCulture);
        }
    }
    
    public static string Preview {
        get {
            return ResourceManager.GetString("Preview", resourceCulture);
        }
    }
    
    public static string Previous {
        get {
            return ResourceManager.GetString("Previous", resourceCulture);
        }
    }
    
    public static string PrimaryVariant {
        get {
            return ResourceManager.GetString("PrimaryVariant", resourceCulture);
        }
    }
    
    public static string ReadOnly {
        get {
            return ResourceManager.GetString("ReadOnly", resourceCulture);
        }
    }
    
    public static string Remove {
        get {
            return ResourceManager.GetString("Remove", resourceCulture);
        }
    }
    
    public static string Row {
        get {
            return ResourceManager.GetString("Row", resourceCulture);
        }
    }
    
    public static string Rows {
        get {
            return ResourceManager.GetString("Rows", resourceCulture);
        }
    }
    
    public static string Save {
        get {
            return ResourceManager.GetString("Save", resourceCulture);
        }
    }
    
    public static string Saved {
        get {
            return ResourceManager.GetString("Saved", resourceCulture);
        }
    }
    
    public static string Template {
        get {
            return ResourceManager.GetString("Template", resourceCulture);
        }
    }
    
    public static string Title {
        get {
            return ResourceManager.GetString("Title", resourceCulture);
        }
    }
    
    public static string Unbind {
        get {
            return ResourceManager.GetString("Unbind", resourceCulture);
        }
    }
    
    public static string Unbound {
        get {
            return ResourceManager.GetString("Unbound", resourceCulture);
        }
    }
    
    public static string UpdateColumns {
        get {
            return ResourceManager.GetString("UpdateColumns", resourceCulture);
        }
    }
    
    public static string Variant {
        get {
            return ResourceManager.GetString("Variant", resourceCulture);
        }
    }

    public static string Workbook_Cell {
        get {
            return ResourceManager.GetString("Workbook_Cell", resourceCulture);
        }
    }

    public static string Workbook_Dimensions {
        get {
            return ResourceManager.GetString("Workbook_Dimensions", resourceCulture);
        }
    }

    public static string Workbook_External {
        get {
            return ResourceManager.GetString("Workbook_External", resourceCulture);
        }
    }

    public static string Workbook_File {
        get {
            return ResourceManager.GetString("Workbook_File", resourceCulture);
        }
    }

    public static string Workbook_Formula {
        get {
            return ResourceManager.GetString("Workbook_Formula", resourceCulture);
        }
    }

    public static string Workbook_Invalid {
        get {
            return ResourceManager.GetString("Workbook_Invalid", resourceCulture);
        }
    }

    public static string Workbook_OneSheet {
        get {
            return ResourceManager.GetString("Workbook_OneSheet", resourceCulture);
        }
    }

    public static string Workbook_RowId {
        get {
            return ResourceManager.GetString("Workbook_RowId", resourceCulture);
        }
    }

    public static string Workbook_RowIdHeader {
        get {
            return ResourceManager.GetString("Workbook_RowIdHeader", resourceCulture);
        }
    }

    public static string Workbook_Size {
        get {
            return ResourceManager.GetString("Workbook_Size", resourceCulture);
        }
    }

    public static string RowRemoveConfirm {
        get {
            return ResourceManager.GetString("RowRemoveConfirm", resourceCulture);
        }
    }

    public static string GridHint {
        get {
            return ResourceManager.GetString("GridHint", resourceCulture);
        }
    }
}
