using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Code.Api;

public sealed partial class OperationsController
{
    /// <summary>
    /// Authenticates the caller by its API key (the project comes from the headers), runs the
    /// operation and answers its JSON. A refused key is 401; the operation's failures become
    /// problem responses: not allowed 403, unknown 404, invalid 400, action errors by their code.
    /// </summary>
    private async Task<IActionResult> Execute(Func<McpAccessContext, Task<JToken>> operation)
    {
        McpAccessContext context;
        try
        {
            context = authenticator.Authenticate(Request, new JObject());
        }
        catch (UnauthorizedAccessException)
        {
            return Failure(StatusCodes.Status401Unauthorized, "unauthorized");
        }
        using (context)
        {
            try
            {
                JToken result = await operation(context);
                return new ContentResult { StatusCode = StatusCodes.Status200OK, ContentType = "application/json", Content = result.ToString(Formatting.None) };
            }
            catch (UnauthorizedAccessException) { return Failure(StatusCodes.Status403Forbidden, "forbidden"); }
            catch (KeyNotFoundException) { return Failure(StatusCodes.Status404NotFound, "not_found"); }
            catch (BadHttpRequestException exception) { return Failure(exception.StatusCode, exception.Message); }
            catch (AiActionException exception) { return Failure(StatusFor(exception.Code), exception.Code.ToString()); }
            catch (Exception exception) when (exception is ArgumentException or McpInvalidParamsException) { return Failure(StatusCodes.Status400BadRequest, "invalid_request"); }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                logger.LogError(exception, "Operation failed.");
                return Failure(StatusCodes.Status500InternalServerError, "faulted");
            }
        }
    }
}
