/*
 * Dapper fills these properties from AiTestDesignRuns columns by name. ProtectedBinding holds the
 * full binding, and the other columns filter lookups and are cross-checked against it.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

internal sealed class TestDesignRunRow
{
    public Guid ExecutionId { get; set; }

    public string ProjectReference { get; set; } = string.Empty;

    public string UserReference { get; set; } = string.Empty;

    public int TestCaseId { get; set; }

    public string ProtectedBinding { get; set; } = string.Empty;

    public DateTime CreatedUtc { get; set; }
}
