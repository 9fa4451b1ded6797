namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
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
