using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// The injected services under the other names the pieces of this service call them by; each
    /// name is the same field.
    /// </summary>
    public sealed partial class McpToolService
    {
        private McpToolCatalog _toolCatalog => _catalog;
        private SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEvaluator _access => _aiAccessEvaluator;
        private IHttpContextAccessor _httpAccessor => _httpContextAccessor;
    }
}
