/*
 * An empty type returned by the import; it carries no data.
 */
namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Project {
    internal class ImportFromOtherProjectResult {
    }
}
