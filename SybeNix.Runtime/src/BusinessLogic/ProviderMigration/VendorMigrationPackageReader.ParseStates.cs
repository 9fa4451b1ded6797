using System.Xml.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
	/// <summary>What the scenario walk of a Gherkin file carries from scenario to scenario.</summary>
	private struct PackageParseState
	{
		public string fileName;
		public int scenarioCount;
		public int projectedChars;
		public HashSet<string> ids;
		public List<VendorMigrationCase> cases;
		public List<VendorMigrationDiagnostic> diagnostics;
	}

	/// <summary>What the section walk of a TestRail XML export fills.</summary>
	private struct TestRailParseState
	{
		public int caseLimit;
		public List<VendorMigrationDiagnostic> diagnostics;
		public List<string> headings;
		public Dictionary<string, int> indexes;
		public List<Row> rows;
		public HashSet<string> seenIds;
		public HashSet<string> omitted;
	}

	private static void ReadSections(XElement sections, string prefix, int depth, int caseLimit, List<VendorMigrationDiagnostic> diagnostics,
		List<string> headings, Dictionary<string, int> indexes, List<Row> rows, HashSet<string> seenIds, HashSet<string> omitted)
	{
		var state = new TestRailParseState
		{
			caseLimit = caseLimit, diagnostics = diagnostics, headings = headings, indexes = indexes, rows = rows, seenIds = seenIds, omitted = omitted
		};
		AddTestRailFolder(sections, prefix, depth, ref state);
	}

	// Each ignored field is reported once, at the line of its first case.
	private static void AddTestRailIgnoredField(string name, int line, ref TestRailParseState state)
	{
		if (state.omitted.Add(name))
		{
			state.diagnostics.Add(new("UnsupportedColumnOmitted", "TestRail XML", line, name, false));
		}
	}
}
