namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

/// <summary>
/// Holds values for the list on the Quick Styles settings page.
/// </summary>
public sealed class ProjectQuickStylesIndexViewModel
{
    /// <summary>
    /// Holds a value that indicates whether the user can manage Quick Styles.
    /// </summary>
    public bool CanManageQuickStyles { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the user can select the default Quick Style.
    /// </summary>
    public bool CanManageDefaultQuickStyle { get; set; }

    /// <summary>
    /// Holds a value that indicates whether quick test cases are enabled.
    /// </summary>
    public bool QuickTestCasesEnabled { get; set; }

    /// <summary>
    /// Holds the default Quick Style identifier. Zero means no default is selected.
    /// </summary>
    public int DefaultQuickStyleId { get; set; }

    /// <summary>
    /// Holds Quick Styles that can be used as default Quick Style options.
    /// </summary>
    public List<ProjectQuickStyleOptionViewModel> DefaultQuickStyleOptions { get; set; } = [];

    /// <summary>
    /// Holds input Quick Style Field types that can be selected in a Quick Test field editor.
    /// </summary>
    public List<ProjectQuickStyleFieldTypeOptionViewModel> InputFieldTypeOptions { get; set; } = [];

    /// <summary>
    /// Holds result Quick Style Field types that can be selected in a Quick Test field editor.
    /// </summary>
    public List<ProjectQuickStyleFieldTypeOptionViewModel> ResultFieldTypeOptions { get; set; } = [];

    /// <summary>
    /// Holds selectable Test Results for checkbox field editors.
    /// </summary>
    public List<ProjectQuickStyleTestResultOptionViewModel> TestResultOptions { get; set; } = [];
}

/// <summary>
/// Holds values for one Quick Style row.
/// </summary>
public sealed class ProjectQuickStyleInListViewModel
{
    /// <summary>
    /// Holds the Quick Style identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the Quick Style name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Holds the optional grouping value.
    /// </summary>
    public string CategoryName { get; set; } = string.Empty;

    /// <summary>
    /// Holds the user-facing display name.
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Holds the number of input Quick Style Fields.
    /// </summary>
    public int InputFieldCount { get; set; }

    /// <summary>
    /// Holds the number of result Quick Style Fields.
    /// </summary>
    public int ResultFieldCount { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Quick Style has enough Fields.
    /// </summary>
    public bool IsComplete { get; set; }

    /// <summary>
    /// Holds how many Quick Tests currently use this Quick Style.
    /// </summary>
    public int UsageCount { get; set; }
}

/// <summary>
/// Holds values for the Quick Style detail page.
/// </summary>
public sealed class ProjectQuickStyleDetailViewModel
{
    /// <summary>
    /// Holds the Quick Style identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the Quick Style name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Holds the optional grouping value shown above the Quick Style name.
    /// </summary>
    public string CategoryName { get; set; } = string.Empty;

    /// <summary>
    /// Holds the optional Markdown description.
    /// </summary>
    public string DescriptionRaw { get; set; } = string.Empty;

    /// <summary>
    /// Holds the optional HTML description.
    /// </summary>
    public string DescriptionHtml { get; set; } = string.Empty;

    /// <summary>
    /// Holds a value that indicates whether result Fields are shown before input Fields.
    /// </summary>
    public bool ResultColumnsComeFirst { get; set; }

    /// <summary>
    /// Holds a value that indicates whether manual testers see an HTML preview while testing.
    /// </summary>
    public bool ShowHtmlPreviewDuringTesting { get; set; }

    /// <summary>
    /// Holds Quick Style information entries.
    /// </summary>
    public List<ProjectQuickStyleInformationItemViewModel> InformationItems { get; set; } = [];

    /// <summary>
    /// Holds input Fields.
    /// </summary>
    public List<ProjectQuickStyleFieldViewModel> InputFields { get; set; } = [];

    /// <summary>
    /// Holds result Fields.
    /// </summary>
    public List<ProjectQuickStyleFieldViewModel> ResultFields { get; set; } = [];

    /// <summary>
    /// Holds a value that indicates whether the Quick Style has at least one input and one result Field.
    /// </summary>
    public bool IsComplete => InputFields.Count > 0 && ResultFields.Count > 0;

    /// <summary>
    /// Holds how many Quick Tests currently use this Quick Style.
    /// </summary>
    public int UsageCount { get; set; }
}

/// <summary>
/// Holds one user-facing information entry for a Quick Style.
/// </summary>
public sealed class ProjectQuickStyleInformationItemViewModel
{
    /// <summary>
    /// Holds the optional group name.
    /// </summary>
    public string Group { get; set; } = string.Empty;

    /// <summary>
    /// Holds the information key.
    /// </summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// Holds the information value.
    /// </summary>
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// Holds the optional tooltip text.
    /// </summary>
    public string ToolTip { get; set; } = string.Empty;
}

/// <summary>
/// Holds values for one Quick Style Field.
/// </summary>
public sealed class ProjectQuickStyleFieldViewModel
{
    /// <summary>
    /// Holds the Quick Style Field identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the parent Quick Style identifier.
    /// </summary>
    public int StyleId { get; set; }

    /// <summary>
    /// Holds the 1-based Field order position in its side.
    /// </summary>
    public int OrderPosition { get; set; }

    /// <summary>
    /// Holds a value that indicates whether this Field belongs to the input side.
    /// </summary>
    public bool IsForInput { get; set; }

    /// <summary>
    /// Holds the user-facing side title.
    /// </summary>
    public string TypeText { get; set; } = string.Empty;

    /// <summary>
    /// Holds a value that indicates whether the Field can be moved first.
    /// </summary>
    public bool CanMoveFirst { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field can be moved up.
    /// </summary>
    public bool CanMoveUp { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field can be moved down.
    /// </summary>
    public bool CanMoveDown { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field can be moved last.
    /// </summary>
    public bool CanMoveLast { get; set; }

    /// <summary>
    /// Holds the Field name. Empty or anonymous means the Field is anonymous.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Holds the Field main type.
    /// </summary>
    public string FieldMainType { get; set; } = string.Empty;

    /// <summary>
    /// Holds the Field type.
    /// </summary>
    public string FieldType { get; set; } = string.Empty;

    /// <summary>
    /// Holds user-facing information entries.
    /// </summary>
    public List<ProjectQuickStyleInformationItemViewModel> InformationItems { get; set; } = [];

    /// <summary>
    /// Holds a value that indicates whether the value must be noted.
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Holds the default value or default checkbox result.
    /// </summary>
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    /// Holds the default number of grid columns wide displayed.
    /// </summary>
    public int DefaultWidthInGrids { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field value is displayed in list views.
    /// </summary>
    public bool ShowInLists { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the field width is fixed.
    /// </summary>
    public bool HasFixedWidthInGrids { get; set; }

    /// <summary>
    /// Holds the default text field height in lines.
    /// </summary>
    public int HeightInLines { get; set; }

    /// <summary>
    /// Holds a value that indicates whether Markdown is allowed.
    /// </summary>
    public bool AllowMarkdown { get; set; }

    /// <summary>
    /// Holds the semicolon-separated dropdown and radio button items.
    /// </summary>
    public string DropDownItemsText { get; set; } = string.Empty;

    /// <summary>
    /// Holds a value that indicates whether the text in dropdown fields can be edited.
    /// </summary>
    public bool TextEnterable { get; set; }

    /// <summary>
    /// Holds the checkbox-on or checkbox-off Test Result display text.
    /// </summary>
    public string LabelText { get; set; } = string.Empty;

    /// <summary>
    /// Holds the link URL.
    /// </summary>
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Holds the minimum integer value for result numerical fields.
    /// </summary>
    public int MinValue { get; set; }

    /// <summary>
    /// Holds the maximum integer value for result numerical fields.
    /// </summary>
    public int MaxValue { get; set; }

    /// <summary>
    /// Holds a value that indicates whether distinct values are recorded in a history for this input field.
    /// </summary>
    public bool HistoryOfDistinctValues { get; set; }

    /// <summary>
    /// Holds the Test Result object identifier saved for Checked with a result checkbox.
    /// </summary>
    public string CheckedTestResult { get; set; } = string.Empty;

    /// <summary>
    /// Holds the Test Result object identifier saved for Unchecked with a result checkbox.
    /// </summary>
    public string UncheckedTestResult { get; set; } = string.Empty;

    /// <summary>
    /// Holds the Test Result object identifier saved for Indeterminate with a result checkbox.
    /// </summary>
    public string IndeterminateTestResult { get; set; } = string.Empty;
}

/// <summary>
/// Holds one selectable Quick Style Field type.
/// </summary>
public sealed class ProjectQuickStyleFieldTypeOptionViewModel
{
    /// <summary>
    /// Holds the Field main type.
    /// </summary>
    public string FieldMainType { get; set; } = string.Empty;

    /// <summary>
    /// Holds the Field type.
    /// </summary>
    public string FieldType { get; set; } = string.Empty;

    /// <summary>
    /// Holds the display text.
    /// </summary>
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Holds one selectable Test Result for a result checkbox Field.
/// </summary>
public sealed class ProjectQuickStyleTestResultOptionViewModel
{
    /// <summary>
    /// Holds the optional Test Result object identifier.
    /// </summary>
    public string ObjectId { get; set; } = string.Empty;

    /// <summary>
    /// Holds the display text.
    /// </summary>
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Holds request data for creating or editing a Quick Style.
/// </summary>
public sealed class ProjectQuickStyleSaveRequest
{
    /// <summary>
    /// Holds the Quick Style identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the Quick Style name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Holds the optional grouping value.
    /// </summary>
    public string? CategoryName { get; set; }

    /// <summary>
    /// Holds the optional Markdown description.
    /// </summary>
    public string? DescriptionRaw { get; set; }

    /// <summary>
    /// Holds a value that indicates whether result Fields are shown before input Fields.
    /// </summary>
    public bool ResultColumnsComeFirst { get; set; }

    /// <summary>
    /// Holds a value that indicates whether manual testers see an HTML preview while testing.
    /// </summary>
    public bool ShowHtmlPreviewDuringTesting { get; set; }
}

/// <summary>
/// Holds one or more Quick Style ids for a POST request.
/// </summary>
public sealed class ProjectQuickStyleIdRequest
{
    /// <summary>
    /// Holds the Quick Style identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the Quick Style identifiers.
    /// </summary>
    public int[] Ids { get; set; } = [];
}

/// <summary>
/// Holds the requested default Quick Style selection.
/// </summary>
public sealed class ProjectQuickStyleDefaultSaveRequest
{
    /// <summary>
    /// Holds the selected Quick Style id. Zero means no default is selected.
    /// </summary>
    public int DefaultQuickStyleId { get; set; }
}

/// <summary>
/// Holds request data for editing one Quick Style Field.
/// </summary>
public sealed class ProjectQuickStyleFieldSaveRequest
{
    /// <summary>
    /// Holds the Quick Style Field identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the parent Quick Style identifier.
    /// </summary>
    public int StyleId { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field belongs to the input side.
    /// </summary>
    public bool IsForInput { get; set; }

    /// <summary>
    /// Holds the Field name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Holds the Field main type.
    /// </summary>
    public string? FieldMainType { get; set; }

    /// <summary>
    /// Holds the Field type.
    /// </summary>
    public string? FieldType { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the value must be noted.
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Holds the default value or default checkbox result.
    /// </summary>
    public string? DefaultValue { get; set; }

    /// <summary>
    /// Holds the default number of grid columns wide displayed.
    /// </summary>
    public int DefaultWidthInGrids { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field value is displayed in list views.
    /// </summary>
    public bool ShowInLists { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the field width is fixed.
    /// </summary>
    public bool HasFixedWidthInGrids { get; set; }

    /// <summary>
    /// Holds the default text field height in lines.
    /// </summary>
    public int HeightInLines { get; set; }

    /// <summary>
    /// Holds a value that indicates whether Markdown is allowed.
    /// </summary>
    public bool AllowMarkdown { get; set; }

    /// <summary>
    /// Holds the semicolon-separated dropdown and radio button items.
    /// </summary>
    public string? DropDownItemsText { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the text in dropdown fields can be edited.
    /// </summary>
    public bool TextEnterable { get; set; }

    /// <summary>
    /// Holds the checkbox-on or checkbox-off Test Result display text.
    /// </summary>
    public string? LabelText { get; set; }

    /// <summary>
    /// Holds the link URL.
    /// </summary>
    public string? Url { get; set; }

    /// <summary>
    /// Holds the minimum integer value for result numerical fields.
    /// </summary>
    public int MinValue { get; set; }

    /// <summary>
    /// Holds the maximum integer value for result numerical fields.
    /// </summary>
    public int MaxValue { get; set; }

    /// <summary>
    /// Holds a value that indicates whether distinct values are recorded in a history for this input field.
    /// </summary>
    public bool HistoryOfDistinctValues { get; set; }

    /// <summary>
    /// Holds the Test Result object identifier saved for Checked with a result checkbox.
    /// </summary>
    public string? CheckedTestResult { get; set; }

    /// <summary>
    /// Holds the Test Result object identifier saved for Unchecked with a result checkbox.
    /// </summary>
    public string? UncheckedTestResult { get; set; }

    /// <summary>
    /// Holds the Test Result object identifier saved for Indeterminate with a result checkbox.
    /// </summary>
    public string? IndeterminateTestResult { get; set; }
}

/// <summary>
/// Holds one or more Quick Style Field ids for a POST request.
/// </summary>
public sealed class ProjectQuickStyleFieldIdRequest
{
    /// <summary>
    /// Holds the parent Quick Style identifier.
    /// </summary>
    public int StyleId { get; set; }

    /// <summary>
    /// Holds the Quick Style Field identifier.
    /// </summary>
    public int FieldId { get; set; }

    /// <summary>
    /// Holds the Quick Style Field identifiers.
    /// </summary>
    public int[] FieldIds { get; set; } = [];
}

/// <summary>
/// Holds request data for moving one Quick Style Field.
/// </summary>
public sealed class ProjectQuickStyleFieldMoveRequest
{
    /// <summary>
    /// Indicates that the Field must be moved one position up.
    /// </summary>
    public const string UpDirection = "up";

    /// <summary>
    /// Indicates that the Field must be moved one position down.
    /// </summary>
    public const string DownDirection = "down";

    /// <summary>
    /// Indicates that the Field must be moved to the first position.
    /// </summary>
    public const string FirstDirection = "first";

    /// <summary>
    /// Indicates that the Field must be moved to the last position.
    /// </summary>
    public const string LastDirection = "last";

    /// <summary>
    /// Holds the parent Quick Style identifier.
    /// </summary>
    public int StyleId { get; set; }

    /// <summary>
    /// Holds the Quick Style Field identifier.
    /// </summary>
    public int FieldId { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the Field must be moved up or down.
    /// </summary>
    public bool MoveUp { get; set; }

    /// <summary>
    /// Holds optional explicit movement intent.
    /// </summary>
    public string? Direction { get; set; }
}

/// <summary>
/// Holds values for the Quick Tests settings page.
/// </summary>
public sealed class ProjectQuickTestsIndexViewModel
{
    /// <summary>
    /// Holds a value that indicates whether the user can manage project settings.
    /// </summary>
    public bool CanManageProjectSettings { get; set; }

    /// <summary>
    /// Holds a value that indicates whether quick test cases are enabled.
    /// </summary>
    public bool AllowQuickTestCases { get; set; }

    /// <summary>
    /// Holds the default Quick Style identifier. Zero means no default exists.
    /// </summary>
    public int DefaultQuickStyleId { get; set; }

    /// <summary>
    /// Holds a value that indicates whether new Quick Test case variants copy from the primary variant.
    /// </summary>
    public bool CopyQuickTestCaseVariantsFromPrimaryVariant { get; set; }

    /// <summary>
    /// Holds a value that indicates whether at least one Quick Style exists.
    /// </summary>
    public bool HasQuickStyles => QuickStyleOptions.Any(x => x.Id > 0);

    /// <summary>
    /// Holds the Quick Styles available for the default Quick Style selection.
    /// </summary>
    public List<ProjectQuickStyleOptionViewModel> QuickStyleOptions { get; set; } = [];
}

/// <summary>
/// Holds one Quick Style lookup row.
/// </summary>
public sealed class ProjectQuickStyleOptionViewModel
{
    /// <summary>
    /// Holds the Quick Style identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Holds the Quick Style name.
    /// </summary>
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Holds the shape of the JSON body that Save quick tests posts to the server.
/// </summary>
public sealed class ProjectQuickTestsSaveRequest
{
    /// <summary>
    /// Gets or sets a value that indicates whether the requested setting enables quick test cases.
    /// </summary>
    public bool AllowQuickTestCases { get; set; }

    /// <summary>
    /// Gets or sets the requested default Quick Style identifier.
    /// </summary>
    public int DefaultQuickStyleId { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether new variants copy values from the primary variant.
    /// </summary>
    public bool CopyQuickTestCaseVariantsFromPrimaryVariant { get; set; }
}
