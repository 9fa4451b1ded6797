/*
 * Bundles caching, environment, logger, settings and HTTP context access behind read-only
 * properties, so callers reach shared services through one object.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using System;

namespace RuntimeWebMain.Services
{    
    public interface IAppManager
    {
        IMemoryCaching MemoryCaching {get;}
        IAppEnvironment Environment { get; }
        ILogger Logger { get; }
        IAppSettings Settings { get; }
        Microsoft.AspNetCore.Http.IHttpContextAccessor HttpContextAccessor { get; }
    }
}
