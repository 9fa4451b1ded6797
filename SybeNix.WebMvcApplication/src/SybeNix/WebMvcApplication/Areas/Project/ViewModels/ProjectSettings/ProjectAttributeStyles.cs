/*
 * Shapes the attribute styles pages: an index model with field type options, a style detail with
 * its fields, and requests to save a field, address fields by id and move a field. The detail
 * models give non-zero defaults and per-field move flags for rendering. The save request uses
 * plain defaults and nullable strings, so what binds from a post depends on which form fields are
 * sent.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAttributeStylesIndexViewModel
{
	public bool CanManageAttributeStyles { get; set; }

	public bool AttributesEnabled { get; set; }

	public List<ProjectAttributeStyleFieldTypeOptionViewModel> FieldTypeOptions { get; set; } = new();
}

public sealed class ProjectAttributeStyleDetailViewModel
{
	public int Id { get; set; }
	public string Name { get; set; } = string.Empty;
	public string CategoryName { get; set; } = string.Empty;
	/// <summary>
	/// Raw and HTML forms of the description are held side by side; neither is derived from the
	/// other here.
	/// </summary>
	public string DescriptionRaw { get; set; } = string.Empty;
	public string DescriptionHtml { get; set; } = string.Empty;
	public int UsageCount { get; set; }
	public List<ProjectAttributeStyleInformationItemViewModel> InformationItems { get; set; } = new();
	public List<ProjectAttributeStyleFieldViewModel> Fields { get; set; } = new();
	/// <summary>
	/// Defaults to two columns when nothing sets it.
	/// </summary>
	public int PromotionDisplayColumnCount { get; set; } = 2;
}

public sealed class ProjectAttributeStyleFieldViewModel
{
	public int Id { get; set; }
	public int StyleId { get; set; }
	public string Name { get; set; } = string.Empty;
	public string FieldType { get; set; } = string.Empty;
	public string TypeText { get; set; } = string.Empty;
	public int OrderPosition { get; set; }
	/// <summary>
	/// There is one flag per move direction, matching the four Direction constants of the move
	/// request.
	/// </summary>
	public bool CanMoveFirst { get; set; }
	public bool CanMoveUp { get; set; }
	public bool CanMoveDown { get; set; }
	public bool CanMoveLast { get; set; }
	public int UsageCount { get; set; }
	public bool IsRequired { get; set; }
	public bool AllowMultipleInstances { get; set; }
	public bool IsPromoted { get; set; }
	public bool ShowInLists { get; set; }
	public bool HistoryOfDistinctValues { get; set; }
	public bool AllowMarkdownInterpretation { get; set; }
	public bool TextEnterable { get; set; }
	public int MinValue { get; set; }
	public int ButtonWidth { get; set; }
	public List<ProjectAttributeStyleInformationItemViewModel> InformationItems { get; set; } = new();
	/// <summary>
	/// These three flags default to true here but to false in the save request, where a bool that
	/// is not posted stays false.
	/// </summary>
	public bool ShowEverywhere { get; set; } = true;
	public bool ShowPromotionTextLabel { get; set; } = true;
	public bool UsePromotionTextLabelSpace { get; set; } = true;
	public string PromotionTextLabel { get; set; } = string.Empty;
	public string DefaultValue { get; set; } = string.Empty;
	/// <summary>
	/// Display defaults are a grid width of 75 and a height of one line, and with MinValue left at
	/// 0 and MaxValue at 100 the range is 0 to 100.
	/// </summary>
	public int DefaultWidthInGrids { get; set; } = 75;
	public int HeightInLines { get; set; } = 1;
	public string DropDownItemsText { get; set; } = string.Empty;
	public string LabelText { get; set; } = string.Empty;
	public string Url { get; set; } = string.Empty;
	public int MaxValue { get; set; } = 100;
	public string ButtonText { get; set; } = string.Empty;
	public string ActionUrl { get; set; } = string.Empty;
	public string MenuItemsText { get; set; } = string.Empty;
	public string SqlQuery { get; set; } = string.Empty;
	public string ConnectionString { get; set; } = string.Empty;
	public string ConnectionStringPassword { get; set; } = string.Empty;
}

public sealed class ProjectAttributeStyleFieldTypeOptionViewModel
{
	public string FieldType { get; set; } = string.Empty;
	public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Every string is nullable and every number defaults to 0, so a field left out of the post binds
/// as null or 0, not as display defaults such as 75 or 100.
/// </summary>
public sealed class ProjectAttributeStyleFieldSaveRequest
{
	public int Id { get; set; }

	public int StyleId { get; set; }

	public string? Name { get; set; }

	public string? FieldType { get; set; }

	public bool IsRequired { get; set; }

	public bool AllowMultipleInstances { get; set; }

	public bool IsPromoted { get; set; }

	public bool ShowEverywhere { get; set; }

	public bool ShowInLists { get; set; }

	public bool ShowPromotionTextLabel { get; set; }

	public bool UsePromotionTextLabelSpace { get; set; }

	public string? PromotionTextLabel { get; set; }

	public string? DefaultValue { get; set; }

	public int DefaultWidthInGrids { get; set; }

	public int HeightInLines { get; set; }

	public bool HistoryOfDistinctValues { get; set; }

	public bool AllowMarkdownInterpretation { get; set; }

	public string? DropDownItemsText { get; set; }

	public bool TextEnterable { get; set; }

	public string? LabelText { get; set; }

	public string? Url { get; set; }

	public int MinValue { get; set; }

	public int MaxValue { get; set; }

	public string? ButtonText { get; set; }

	public string? ActionUrl { get; set; }

	public int ButtonWidth { get; set; }

	public string? MenuItemsText { get; set; }

	public string? SqlQuery { get; set; }

	public string? ConnectionString { get; set; }

	public string? ConnectionStringPassword { get; set; }
}

public sealed class ProjectAttributeStyleFieldIdRequest
{
	public int StyleId { get; set; }

	public int FieldId { get; set; }

	/// <summary>
	/// Carries a single FieldId and also a FieldIds array that defaults to empty, so the array is
	/// not null unless it is bound as null.
	/// </summary>
	public int[] FieldIds { get; set; } = Array.Empty<int>();
}

public sealed class ProjectAttributeStyleFieldMoveRequest
{
	/// <summary>
	/// Direction is a plain string, so these constants give its exact lowercase spellings.
	/// </summary>
	public const string UpDirection = "up";
	public const string DownDirection = "down";
	public const string FirstDirection = "first";
	public const string LastDirection = "last";

	public int StyleId { get; set; }

	public int FieldId { get; set; }

	/// <summary>
	/// MoveUp is kept alongside Direction, and both may arrive in one request.
	/// </summary>
	public bool MoveUp { get; set; }

	public string? Direction { get; set; }
}
