/*
 * Serves test case version requests over MCP. It limits the accepted argument names, fills
 * defaults for absent arguments, and forwards everything to TestCaseVersionReader.Read, whose
 * result is serialized as returned. Absent strings become "", testCaseID and skip become 0, take
 * becomes 25, and options become null. "Forbidden" failures become UnauthorizedAccessException;
 * other version failures become ArgumentException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    private static JObject TestCaseVersions(McpAccessContext context, JObject arguments)
    {
        // Lists the only argument names this tool takes, and checks them before any value is read.
        EnsureOnly(arguments, ["operation", "testCaseID", "revisionID", "otherRevisionID", "assetID",
            "expectedHead", "skip", "take", "options"]);
        McpProjectAccessContext access = context.ProjectAccess;
        try
        {
            // The operation string decides what Read does. With none given, an empty string is
            // passed and the reader alone decides how to handle it.
            return JObject.FromObject(TestCaseVersionReader.Read(access.Project, access.User,
                arguments["operation"]?.Value<string>() ?? "", arguments["testCaseID"]?.Value<int>() ?? 0,
                arguments["revisionID"]?.Value<string>() ?? "", arguments["otherRevisionID"]?.Value<string>() ?? "",
                arguments["assetID"]?.Value<string>() ?? "", arguments["expectedHead"]?.Value<string>() ?? "",
                arguments["skip"]?.Value<int>() ?? 0, arguments["take"]?.Value<int>() ?? 25,
                arguments["options"]?.ToObject<TestCaseVersionRestoreOptions>()));
        }
        catch (ProjectStandardImportException exception) when (exception.Code == "Forbidden")
        {
            // Only the "Forbidden" code of the import exception is translated here; other codes
            // propagate unchanged.
            throw new UnauthorizedAccessException(exception.Message, exception);
        }
        catch (TestCaseVersionException exception) when (exception.Code == "Forbidden")
        {
            throw new UnauthorizedAccessException(exception.Message, exception);
        }
        catch (TestCaseVersionException exception)
        {
            // This follows the filtered catch above, so a version "Forbidden" never reaches it.
            throw new ArgumentException(exception.Message, exception);
        }
    }
}
