namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Project database tables by name; the data cache keys its entries by table name.
/// </summary>
internal enum DBObjectTypes
{
	Attributes,
	Settings
}
