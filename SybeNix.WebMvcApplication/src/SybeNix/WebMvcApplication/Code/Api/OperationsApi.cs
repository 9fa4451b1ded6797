/*
 * Exposes the tool catalog over /api/v1. Callers can list tools, describe one, get an OpenAPI
 * document, invoke a tool by id, or read a resource by URI. Listing, describing and the OpenAPI
 * document are built only from the tools the caller's context can see. Each action hands a
 * delegate to Execute along with the request context. Request bodies are capped in bytes, decoded
 * as strict UTF-8 and parsed as a single JSON object before they reach the tool or resource
 * service. LibraryBaselineApiContract and StatusFor turn library and action errors into
 * AiActionErrorCode values and then into HTTP statuses.
 */
using System.Text;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Code.Api;

internal static class LibraryBaselineApiContract
{
    /// <summary>
    /// 512 KiB, that is 524,288 bytes.
    /// </summary>
    public const int MaximumAssetBytes = 512 * 1024;

    /// <summary>Lets the existing /api/v1 envelope distinguish the library-specific 403/404/409 results.</summary>
    public static T Execute<T>(Func<T> operation)
    {
        // Baseline codes map as follows: "Forbidden" becomes Forbidden (403 via StatusFor),
        // "NotFound" or "AssetMissing" becomes ActionNotFound (404), and "Conflict" or
        // "AssetChanged" becomes ActionFailed (409 by StatusFor's default). Any other code becomes
        // InvalidRequest (400). The original exception is kept as the inner exception.
        try { return operation(); }
        catch (UnauthorizedAccessException ex) { throw new AiActionException(AiActionErrorCode.Forbidden, ex); }
        catch (Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineException ex) { throw new AiActionException(ex.Code switch { "Forbidden" => AiActionErrorCode.Forbidden, "NotFound" or "AssetMissing" => AiActionErrorCode.ActionNotFound, "Conflict" or "AssetChanged" => AiActionErrorCode.ActionFailed, _ => AiActionErrorCode.InvalidRequest }, ex); }
    }

    /// <summary>
    /// JSON Schema for the arguments object. All five properties are required and no others are
    /// allowed. scopeConfirmed must be the literal true. requirementType may be the empty string or
    /// one of three folder, document or chapter kinds. Both ids range from 0 to int.MaxValue.
    /// </summary>
    public static JObject CreateArguments() => new() { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("name", "reason", "scope", "operationId", "scopeConfirmed"), ["properties"] = new JObject
    {
        ["name"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 200 },
        ["reason"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 10000 },
        ["operationId"] = GuidSchema(),
        ["scopeConfirmed"] = new JObject { ["type"] = "boolean", ["const"] = true },
        ["scope"] = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("requirementType", "requirementId", "testUnitId"), ["properties"] = new JObject
        {
            ["requirementType"] = new JObject { ["type"] = "string", ["enum"] = new JArray("", "ReqFolders", "ReqDocuments", "ReqChapters") },
            ["requirementId"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = int.MaxValue },
            ["testUnitId"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = int.MaxValue }
        } }
    } };
    /// <summary>
    /// 36 characters matches the hyphenated GUID text form: 32 hex digits plus 4 hyphens.
    /// </summary>
    public static JObject GuidSchema() => new() { ["type"] = "string", ["format"] = "uuid", ["minLength"] = 36, ["maxLength"] = 36 };
}

[ApiController, Route("api/v1"), ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed partial class OperationsController : ControllerBase
{
    private McpRequestAuthenticator authenticator;
    private McpToolCatalog catalog;
    private McpToolService tools;
    private McpProtocolService resources;
    private ILogger<OperationsController> logger;
    /// <summary>
    /// Default body cap for ReadArguments, 1 MiB (1,048,576 bytes).
    /// </summary>
    private const int MaximumBodyBytes = 1024 * 1024;

    public OperationsController(McpRequestAuthenticator authenticator, McpToolCatalog catalog, McpToolService tools, McpProtocolService resources, ILogger<OperationsController> logger)
    {
        this.authenticator = authenticator; this.catalog = catalog; this.tools = tools; this.resources = resources; this.logger = logger;
    }

    [HttpGet("operations")] public Task<IActionResult> List() => Execute(context => Task.FromResult<JToken>(new JObject { ["operations"] = new JArray(catalog.GetTools(context).Select(OperationsOpenApi.Contract)) }));
    [HttpGet("openapi.json")] public Task<IActionResult> OpenApi() => Execute(context => Task.FromResult<JToken>(OperationsOpenApi.Create(catalog.GetTools(context))));
    /// <summary>
    /// A missing id and an id hidden from the caller's context both throw KeyNotFoundException, so
    /// Describe does not reveal that a hidden tool exists.
    /// </summary>
    [HttpGet("operations/{operationId}")] public Task<IActionResult> Describe(string operationId) => Execute(context => Task.FromResult<JToken>(OperationsOpenApi.Contract(catalog.GetTool(operationId, context) ?? throw new KeyNotFoundException())));

    /// <summary>
    /// The server-level limit is 1,048,576 + 5,242,880 = 6,291,456 bytes. The tighter per-operation
    /// cap from TestDataSetBodyLimit.For is enforced by ReadArguments.
    /// </summary>
    [HttpPost("operations/{operationId}"), RequestSizeLimit(MaximumBodyBytes + 5_242_880)]
    public Task<IActionResult> Invoke(string operationId) => Execute(async context =>
    {
        // Checked in this order, an unknown id yields KeyNotFoundException and a known id not
        // visible to this context yields UnauthorizedAccessException.
        if (catalog.GetTool(operationId) == null) throw new KeyNotFoundException();
        if (catalog.GetTool(operationId, context) == null) throw new UnauthorizedAccessException();
        // Routing keys are rejected after parsing and before the tool runs.
        var arguments = await ReadArguments(TestDataSetBodyLimit.For(operationId)); RejectProjectRouting(arguments);
        return tools.Call(context, operationId, arguments);
    });

    [HttpPost("resources/read"), RequestSizeLimit(MaximumBodyBytes)]
    public Task<IActionResult> ReadResource() => Execute(async context =>
    {
        var arguments = await ReadArguments();
        // The body must contain exactly one property, "uri", holding a string; for example
        // {"uri":"x","extra":1} throws ArgumentException.
        if (arguments.Count != 1 || arguments["uri"] is not { Type: JTokenType.String }) throw new ArgumentException();
        return resources.ResourceRead(context, arguments["uri"]!.Value<string>()!);
    });

    /// <summary>
    /// Writes an RFC 7807 problem body carrying the status, a short code and the request's trace
    /// identifier.
    /// </summary>
    private IActionResult Failure(int status, string code) => new ContentResult { StatusCode = status, ContentType = "application/problem+json", Content = new JObject { ["type"] = "about:blank", ["status"] = status, ["code"] = code, ["traceId"] = HttpContext.TraceIdentifier }.ToString(Formatting.None) };
    /// <summary>
    /// ActionFailed and any code not listed here fall to 409.
    /// </summary>
    internal static int StatusFor(AiActionErrorCode code) => code switch { AiActionErrorCode.InvalidRequest => 400, AiActionErrorCode.UnknownAction or AiActionErrorCode.Forbidden or AiActionErrorCode.ProjectBlocked or AiActionErrorCode.ConfirmationRequired => 403, AiActionErrorCode.ActionNotFound or AiActionErrorCode.ProjectUnavailable or AiActionErrorCode.DependencyUnavailable => 404, AiActionErrorCode.Faulted => 500, _ => 409 };

    private async Task<JObject> ReadArguments(int maximumBytes = MaximumBodyBytes)
    {
        // Parameters after ';', such as charset, are ignored. A missing Content-Type yields null,
        // which fails the comparison and gives 415.
        if (string.Equals(Request.ContentType?.Split(';', 2)[0].Trim(), "application/json", StringComparison.OrdinalIgnoreCase) is false) throw new BadHttpRequestException("unsupported_media_type", 415);
        await using var buffer = new MemoryStream();
        var chunk = new byte[8192]; int read;
        while ((read = await Request.Body.ReadAsync(chunk, HttpContext.RequestAborted)) != 0)
        {
            // The check runs before writing, so the buffer never exceeds the cap. With a 1,048,576
            // cap, 1,048,000 bytes buffered and an 8,192-byte read, the request fails with 413.
            if (buffer.Length + read > maximumBytes) throw new BadHttpRequestException("body_too_large", 413);
            await buffer.WriteAsync(chunk.AsMemory(0, read), HttpContext.RequestAborted);
        }
        // throwOnInvalidBytes is true, so malformed UTF-8 raises DecoderFallbackException, which
        // is rethrown as ArgumentException "invalid_utf8".
        try { return ParseArguments(new UTF8Encoding(false, true).GetString(buffer.ToArray())); } catch (DecoderFallbackException error) { throw new ArgumentException("invalid_utf8", error); }
    }

    internal static JObject ParseArguments(string body)
    {
        // DateParseHandling.None keeps date-like strings as strings, and MaxDepth rejects nesting
        // deeper than 32.
        using var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None, MaxDepth = 32 };
        // The root must be an object, duplicate property names are an error, and any token after
        // it (as in "{} {}") makes reader.Read() true and the parse fails.
        if (JToken.ReadFrom(reader, new JsonLoadSettings { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error }) is not JObject result || reader.Read()) throw new JsonReaderException();
        return result;
    }

    internal static void RejectProjectRouting(JObject arguments)
    {
        // Matching ignores case, so "ProjectPath" is rejected too.
        foreach (var name in new[] { "projectUniqueId", "projectPath", "projectFolderPath", "projectFilePath" })
            if (arguments.Property(name, StringComparison.OrdinalIgnoreCase) != null) throw new ArgumentException("project_routing_requires_headers");
    }
}
