/*
 * Export formats for test designs; the default value 0 names none.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public enum TestDesignExportFormat
{
    Excel = 1,
    Csv = 2
}
