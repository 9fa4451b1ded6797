/*
 * Serves the /mcp endpoint, which speaks JSON-RPC 2.0 for MCP clients. GET returns a plain-text
 * status line, while POST does the work: it reads the body under a byte cap, parses it, checks a
 * per-tool body limit, validates the envelope and project routing parameters, then authenticates
 * the caller into a disposable access context. The method name then selects a handler in the tool
 * catalog, tool service or protocol service. Exceptions become JSON-RPC error objects with fixed
 * codes. Results and errors are both sent as HTTP 200 JSON, and notifications get a bodiless 202.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Controllers;

[ApiController]
[Route("mcp")]
public sealed class McpController : ControllerBase
{
    private readonly McpRequestAuthenticator _Authenticator;
    private readonly McpFeatureSettingsService _FeatureSettings;
    private readonly McpToolCatalog _Catalog;
    private readonly McpToolService _ToolService;
    private readonly McpProtocolService _ProtocolService;
    private readonly Microsoft.Extensions.Logging.ILogger<McpController> _Logger;
    /// <summary>
    /// 6 * 1024 * 1024 = 6,291,456 bytes, enforced by the attribute on Post, the Content-Length
    /// check, the character count while reading and the final UTF-8 byte count.
    /// </summary>
    private const int MaximumRequestBodyBytes = 6 * 1024 * 1024;
    /// <summary>
    /// Maximum character lengths for project reference keys, checked both in params and in
    /// params.arguments; keys match case-sensitively.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, int> ProjectRoutingParameterMaximumLengths = new Dictionary<string, int>(StringComparer.Ordinal)
    {
        ["projectUniqueId"] = 200,
        ["projectPath"] = 2_048,
        ["projectFolderPath"] = 2_048,
        ["projectFilePath"] = 2_048
    };

    public McpController(
        McpRequestAuthenticator authenticator,
        McpFeatureSettingsService featureSettings,
        McpToolCatalog catalog,
        McpToolService toolService,
        McpProtocolService protocolService,
        Microsoft.Extensions.Logging.ILogger<McpController> logger)
    {
        _Authenticator = authenticator;
        _FeatureSettings = featureSettings;
        _Catalog = catalog;
        _ToolService = toolService;
        _ProtocolService = protocolService;
        _Logger = logger;
    }

    [HttpGet("")]
    public IActionResult Get()
    {
        // The switch only changes the text shown to a GET caller.
        if (!_FeatureSettings.IsGlobalEnabled())
            return Content("SybeNix Management MCP endpoint is currently disabled globally.", "text/plain");
        return Content("SybeNix Management MCP endpoint. POST JSON-RPC 2.0 requests here with Authorization: Bearer <key>.", "text/plain");
    }

    [HttpPost("")]
    [RequestSizeLimit(MaximumRequestBodyBytes)]
    public async Task<IActionResult> Post()
    {
        // These are declared outside the try so the parsed request is still usable after the
        // parse-stage catches.
        string body;
        JToken parsed;
        JObject? request;
        JToken? id;
        const int parseErrorCode = -32700;
        const int invalidRequestCode = -32600;
        try
        {
            body = await ReadRequestBodyAsync();
            parsed = ParseJsonRequest(body);
            request = parsed as JObject;
            // A batch array or a bare scalar parses fine but is rejected here with a null id,
            // since there is no object to take an id from.
            if (request is null)
                return JsonRpcError(null, -32600, "Invalid JSON-RPC request.");

            // The tool name is read early, before the envelope is validated, only to pick a body
            // limit; methods other than tools/call pass null to the limit lookup.
            var toolName = (request["method"] as JValue)?.Value<string>() == "tools/call"
                ? ((request["params"] as JObject)?["name"] as JValue)?.Value<string>()
                : null;
            // A failure here is caught below and answered as invalid request (-32600) with a null
            // id, not as invalid params.
            if (System.Text.Encoding.UTF8.GetByteCount(body) > TestDataSetBodyLimit.For(toolName))
                throw new McpInvalidParamsException("Request body exceeds the operation limit.");
        }
        catch (JsonException)
        {
            // Malformed JSON from ParseJsonRequest ends here; size rejections from
            // ReadRequestBodyAsync reach the next catch instead.
            return JsonRpcError(null, parseErrorCode, "Parse error.");
        }
        catch (McpInvalidParamsException exception)
        {
            return JsonRpcError(null, invalidRequestCode, exception.Message);
        }
        // A missing id gives a null token, which the response helpers write as JSON null; any
        // other id token is echoed unchanged.
        id = request["id"];
        if (request["jsonrpc"]?.Value<string>() != "2.0")
            return JsonRpcError(id, -32600, "Invalid JSON-RPC request.");
        // params may be absent, null or an object; arrays and scalars get -32602.
        if (request["params"] is { Type: not JTokenType.Object and not JTokenType.Null })
            return JsonRpcError(id, -32602, "Invalid params.");
        var method = (request["method"] as JValue)?.Value<string>();
        if (string.IsNullOrWhiteSpace(method))
            return JsonRpcError(id, -32600, "Invalid JSON-RPC request.");

        try
        {
            // Routing values are checked before authentication, so a malformed project reference
            // fails with -32602 before the authenticator runs.
            ValidateProjectRoutingParameters(request);
            // The switch builds each result synchronously, so handlers finish before the context
            // is disposed on return.
            using var context = _Authenticator.Authenticate(Request, request);
            return method switch
            {
                "initialize" => JsonRpcResult(id, InitializeResult()),
                "notifications/initialized" => Accepted(),
                "notifications/cancelled" => Accepted(),
                "ping" => JsonRpcResult(id, new JObject()),
                "tools/list" => JsonRpcResult(id, ToolsListResult(context)),
                "tools/call" => JsonRpcResult(id, ToolsCallResult(context, request)),
                "resources/list" => JsonRpcResult(id, _ProtocolService.ResourcesList(context)),
                "resources/templates/list" => JsonRpcResult(id, _ProtocolService.ResourceTemplatesList(context)),
                "resources/read" => JsonRpcResult(id, _ProtocolService.ResourceRead(context, RequestStringParameter(request, "uri"))),
                "prompts/list" => JsonRpcResult(id, _ProtocolService.PromptsList(context)),
                "prompts/get" => JsonRpcResult(id, _ProtocolService.PromptGet(context, RequestStringParameter(request, "name"))),
                _ => JsonRpcError(id, -32601, "Method not found.")
            };
        }
        catch (UnauthorizedAccessException exception)
        {
            // The same -32001 code is used for an LDAP rule failure coded "Forbidden" below.
            return JsonRpcError(id, -32001, exception.Message);
        }
        catch (ProjectReleaseEvidenceException exception)
        {
            _Logger.LogInformation(exception, "Release evidence rejected with {Code}.", exception.Code);
            // The exception code is used both as the message and in data.code.
            return JsonRpcError(id, -32010, exception.Code, new JObject { ["code"] = exception.Code });
        }
        catch (VendorMigrationException exception) when (exception.Code == "DatabaseBusy")
        {
            // Only the DatabaseBusy code is caught here; other vendor migration failures fall
            // through to the generic -32603 handler, and the retry hint is fixed at 2 seconds.
            _Logger.LogInformation(exception, "Vendor import database is busy.");
            return JsonRpcError(id, -32010, "Database busy.", new JObject
            {
                ["actionErrorCode"] = exception.Code,
                ["retryAfterSeconds"] = 2
            });
        }
        catch (AiActionException exception)
        {
            return JsonRpcError(id, -32010, exception.Message, new JObject { ["actionErrorCode"] = exception.Code.ToString() });
        }
        catch (McpInvalidParamsException exception)
        {
            return JsonRpcError(id, -32602, exception.Message);
        }
        catch (UserLdapRoleRuleException exception)
        {
            _Logger.LogInformation(exception, "LDAP role rule operation rejected with {Code}.", exception.Code);
            return JsonRpcError(
                id,
                exception.Code == "Forbidden" ? -32001 : -32010,
                exception.Message,
                new JObject { ["ldapRoleRuleErrorCode"] = exception.Code });
        }
        catch (KeyNotFoundException exception)
        {
            _Logger.LogInformation(exception, "MCP JSON-RPC item was unavailable for method {Method}.", method);
            // The client gets a generic message while the detail goes only to the log.
            return JsonRpcError(id, -32602, "Requested item is unavailable.");
        }
        catch (ArgumentException exception)
        {
            _Logger.LogInformation(exception, "MCP JSON-RPC parameters were invalid for method {Method}.", method);
            return JsonRpcError(id, -32602, "Invalid params.");
        }
        catch (Exception exception)
        {
            // Unexpected failures are logged to both the ASP.NET logger and LogCentral; the client
            // sees no exception text.
            _Logger.LogError(exception, "MCP JSON-RPC request failed for method {Method}.", method);
            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Error(exception, "MCP JSON-RPC request failed for method " + method + ".");
            return JsonRpcError(id, -32603, "Internal error.");
        }
    }

    private static JObject InitializeResult()
    {
        // Fixed handshake reply: every capability reports listChanged false and resources reports
        // subscribe false.
        return new JObject
        {
            ["protocolVersion"] = "2024-11-05",
            ["serverInfo"] = new JObject
            {
                ["name"] = "garravio-mcp",
                ["version"] = "0.2.0"
            },
            ["capabilities"] = new JObject
            {
                ["tools"] = new JObject { ["listChanged"] = false },
                ["resources"] = new JObject { ["subscribe"] = false, ["listChanged"] = false },
                ["prompts"] = new JObject { ["listChanged"] = false }
            },
            ["instructions"] = "Call garravio_usage_guide first. Project tools require a project reference: X-GARRAVIO-Project-UniqueId/projectUniqueId or X-GARRAVIO-Project-Path/projectPath."
        };
    }

    /// <summary>
    /// Which tools are listed depends on the access context given to the catalog.
    /// </summary>
    private JObject ToolsListResult(McpAccessContext context)
    {
        return new JObject
        {
            ["tools"] = new JArray(_Catalog.GetTools(context).Select(t => t.ToProtocolTool()))
        };
    }

    /// <summary>
    /// Missing or blank params.name, and non-object arguments, throw McpInvalidParamsException,
    /// which Post turns into -32602.
    /// </summary>
    private JObject ToolsCallResult(McpAccessContext context, JObject request)
    {
        var paramsObject = request["params"] as JObject;
        var toolName = paramsObject?["name"]?.Value<string>();
        if (string.IsNullOrWhiteSpace(toolName))
            throw new McpInvalidParamsException("tools/call requires params.name.");

        var args = paramsObject?["arguments"] switch
        {
            null => new JObject(),
            { Type: JTokenType.Null } => new JObject(),
            JObject value => value,
            _ => throw new McpInvalidParamsException("tools/call params.arguments must be an object.")
        };
        var toolResult = _ToolService.Call(context, toolName, args);
        // The whole tool result is also written as indented text, for clients that read only text
        // content; the same object goes into structuredContent.
        var content = new JArray { new JObject { ["type"] = "text", ["text"] = toolResult.ToString(Newtonsoft.Json.Formatting.Indented) } };
        // A resource link is added only for an absolute URI with the garravio scheme; other values stay
        // in the text and structured content alone.
        if (toolResult["data"] is JObject data
            && data["resourceUri"]?.Value<string>() is { } resourceUri
            && Uri.TryCreate(resourceUri, UriKind.Absolute, out var resourceAddress)
            && resourceAddress.Scheme == "garravio")
        {
            // name and title both come from fileName but have separate defaults; size becomes JSON
            // null when data has no length.
            content.Add(new JObject
            {
                ["type"] = "resource_link",
                ["uri"] = resourceUri,
                ["name"] = data["fileName"]?.Value<string>() ?? "garravio-resource",
                ["title"] = data["fileName"]?.Value<string>() ?? "GARRAVIO resource",
                ["mimeType"] = data["mimeType"]?.Value<string>() ?? "application/octet-stream",
                ["size"] = data["length"]?.Value<long?>()
            });
        }
        // isError is always false here, because failures reach the client as JSON-RPC errors
        // through the exceptions caught in Post.
        return new JObject
        {
            ["content"] = content,
            ["structuredContent"] = toolResult,
            ["isError"] = false
        };
    }

    private IActionResult JsonRpcResult(JToken? id, JObject result)
    {
        var response = new JObject
        {
            ["jsonrpc"] = "2.0",
            ["id"] = id ?? JValue.CreateNull(),
            ["result"] = result
        };
        return JsonContent(response);
    }

    /// <summary>
    /// The data member is written only when a caller supplies extra detail.
    /// </summary>
    private IActionResult JsonRpcError(JToken? id, int code, string message, JObject? data = null)
    {
        var error = new JObject { ["code"] = code, ["message"] = message };
        if (data is not null)
            error["data"] = data;
        var response = new JObject
        {
            ["jsonrpc"] = "2.0",
            ["id"] = id ?? JValue.CreateNull(),
            ["error"] = error
        };
        return JsonContent(response);
    }

    private ContentResult JsonContent(JObject response)
    {
        // Compact output with an explicit content type; the HTTP status stays 200 whether the body
        // is a result or an error.
        return Content(response.ToString(Newtonsoft.Json.Formatting.None), "application/json");
    }

    /// <summary>
    /// Used for resources/read uri and prompts/get name: the value must be a JSON string that is
    /// not blank, or -32602 results.
    /// </summary>
    private static string RequestStringParameter(JObject request, string name)
    {
        var value = (request["params"] as JObject)?[name];
        if (value is not { Type: JTokenType.String })
            throw new McpInvalidParamsException($"{name} must be a string.");

        var result = value.Value<string>()!;
        if (string.IsNullOrWhiteSpace(result))
            throw new McpInvalidParamsException($"{name} is required.");
        return result;
    }

    private async Task<string> ReadRequestBodyAsync()
    {
        // A declared Content-Length over the cap is rejected before any reading; bodies without a
        // declared length are caught by the checks in the loop.
        if (Request.ContentLength is > MaximumRequestBodyBytes)
            throw new McpInvalidParamsException("JSON-RPC request body is too large.");

        // leaveOpen keeps Request.Body open when the reader is disposed, and a byte order mark can
        // override the UTF-8 default.
        using var reader = new StreamReader(Request.Body, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: true, bufferSize: 4096, leaveOpen: true);
        var builder = new System.Text.StringBuilder();
        var buffer = new char[4096];
        while (true)
        {
            var read = await reader.ReadAsync(buffer, default);
            if (read == 0)
                break;
            builder.Append(buffer, 0, read);
            // A UTF-8 string never has fewer bytes than characters, so this stops oversized reads
            // early, but the exact byte check below is still needed: 3,200,000 'é' characters pass
            // here yet take 6,400,000 bytes and are rejected there.
            if (builder.Length > MaximumRequestBodyBytes)
                throw new McpInvalidParamsException("JSON-RPC request body is too large.");
        }
        var body = builder.ToString();
        if (System.Text.Encoding.UTF8.GetByteCount(body) > MaximumRequestBodyBytes)
            throw new McpInvalidParamsException("JSON-RPC request body is too large.");
        return body;
    }

    private static JToken ParseJsonRequest(string body)
    {
        using var textReader = new StringReader(body);
        // DateParseHandling.None keeps date-like strings as strings instead of turning them into
        // DateTime values that would be reformatted.
        using var reader = new JsonTextReader(textReader)
        {
            DateParseHandling = DateParseHandling.None
        };
        return JToken.ReadFrom(reader);
    }

    private static void ValidateProjectRoutingParameters(JObject request)
    {
        // Absent or null params have nothing to check; non-object params were already rejected in
        // Post.
        if (request["params"] is not JObject paramsObject)
            return;
        ValidateProjectRoutingObject(paramsObject);
        // Only the params object and its direct arguments object are inspected; deeper nesting is
        // not.
        if (paramsObject["arguments"] is JObject arguments)
            ValidateProjectRoutingObject(arguments);
    }

    private static void ValidateProjectRoutingObject(JObject values)
    {
        foreach (var (name, maximumLength) in ProjectRoutingParameterMaximumLengths)
        {
            // Absent keys are skipped. For example, projectUniqueId given as a number, as "  ", or
            // with 201 characters is rejected, while 200 characters pass.
            if (!values.TryGetValue(name, StringComparison.Ordinal, out var value))
                continue;
            if (value.Type != JTokenType.String)
                throw new McpInvalidParamsException($"{name} must be a string.");
            var text = value.Value<string>()!;
            if (string.IsNullOrWhiteSpace(text))
                throw new McpInvalidParamsException($"{name} must not be empty.");
            if (text.Length > maximumLength)
                throw new McpInvalidParamsException($"{name} must contain at most {maximumLength} characters.");
        }
    }
}
