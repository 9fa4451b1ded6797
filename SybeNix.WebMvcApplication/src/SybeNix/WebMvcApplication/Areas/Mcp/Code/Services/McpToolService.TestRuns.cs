/*
 * Handles an MCP tool call that reads filtered data rows of one test run: it takes the project and
 * user from the caller's access context, checks the data filter, then hands the run id, result
 * filter and paging to TestRunDataRowResults.Read and returns that result as JSON.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Review;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// dataParameter and dataValue are required and are validated before the read. Paging defaults
    /// to offset 0 and limit 100.
    /// </summary>
    private static JObject ReadTestRunDataRows(McpAccessContext context, JObject arguments)
    {
        McpProjectAccessContext access = context.ProjectAccess;
        // The null-forgiving operators only silence compiler warnings; an absent argument still
        // reaches IsValid as null.
        string dataParameter = arguments.Value<string>("dataParameter")!;
        string dataValue = arguments.Value<string>("dataValue")!;
        if (!TestRunDataRowResults.IsValid(dataParameter, dataValue))
        {
            // A rejected filter becomes an invalid-params error, so the read never runs.
            throw new McpInvalidParamsException("Invalid run data row filter.");
        }

        // The offset and limit fallbacks apply only when the argument is missing or JSON null.
        return JObject.FromObject(TestRunDataRowResults.Read(access.Project, access.User,
            arguments.Value<int>("testRunId"), dataParameter, dataValue,
            arguments.Value<string>("resultFilter"), arguments.Value<int?>("offset") ?? 0,
            arguments.Value<int?>("limit") ?? 100));
    }
}
