namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
	/// <summary>
	/// The neutral package's sheets and Cases columns, which the readers read; the known-sheet and
	/// case-field lists of VendorMigrationPackageReader.cs name another export's.
	/// </summary>
	private static readonly HashSet<string> NeutralSheets = new(StringComparer.Ordinal) { "Cases", "Attachments", "Attributes", "Relationships" };
	private static readonly string[] NeutralRequiredCaseFields = ["ExternalId", "Name"];
	private static readonly string[] NeutralOptionalCaseFields = ["FolderPath", "Description", "Prerequisites", "Steps", "ExpectedResult"];

	/// <summary>
	/// The fields a source column can map to, in the order of the neutral Cases sheet, and the
	/// neutral source (its headings are the fields themselves). The readers of the vendor XML
	/// exports skip the elements named here as known.
	/// </summary>
	static VendorMigrationPackageReader()
	{
		MappableFields = ["ExternalId", "Name", "FolderPath", "Description", "Prerequisites", "Steps", "ExpectedResult", "AttachmentPath"];
		SourceAdapters = [new("neutral", MappableFields.Select(_ => Array.Empty<string>()).ToArray(), Tabular: new(IsNeutralExportSheet))];
		XrayStepColumns = ["Manual Test Steps"];
		TestLinkCaseFields = new(StringComparer.Ordinal) { "externalid", "summary", "preconditions", "steps" };
		TestRailCaseFields = new(StringComparer.Ordinal) { "steps", "steps_separated", "expected", "preconds", "description" };
	}
}
