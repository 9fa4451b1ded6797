/*
 * Authenticates an MCP JSON-RPC request and returns an McpAccessContext that says whether the
 * caller acts as admin, which project it may reach, and whether project writes are enabled.
 * Authenticate checks the global feature switch, reads the API key from headers, and then looks
 * for a project reference in headers or in the JSON-RPC params and arguments. With a project
 * reference, a global admin key with project access is tried first and the secret is otherwise
 * checked as a project key; either way the project must have MCP enabled. Without one, only admin
 * keys pass. Rejections throw UnauthorizedAccessException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed class McpRequestAuthenticator
{
  private readonly McpAdminApiKeyStore _adminApiKeyStore;
  private readonly McpProjectApiKeyStore _projectApiKeyStore;
  private readonly McpProjectResolver _projectResolver;
  private readonly McpFeatureSettingsService _featureSettings;
  private readonly AiProjectActionFeatureSettingsService _actionFeatureSettings;

  public McpRequestAuthenticator(McpAdminApiKeyStore adminApiKeyStore, McpProjectApiKeyStore projectApiKeyStore, McpProjectResolver projectResolver, McpFeatureSettingsService featureSettings, AiProjectActionFeatureSettingsService actionFeatureSettings)
  {
    _adminApiKeyStore = adminApiKeyStore;
    _projectApiKeyStore = projectApiKeyStore;
    _projectResolver = projectResolver;
    _featureSettings = featureSettings;
    _actionFeatureSettings = actionFeatureSettings;
  }

  public McpAccessContext Authenticate(HttpRequest request, JObject jsonRpcRequest)
  {
    // The global switch is checked before the key is read, so a disabled MCP rejects every caller
    // whatever key it sends.
    if (!_featureSettings.IsGlobalEnabled())
    {
      throw new UnauthorizedAccessException("MCP is disabled globally.");
    }

    var secret = ReadSecret(request);
    if (string.IsNullOrWhiteSpace(secret))
    {
      throw new UnauthorizedAccessException("Missing MCP API key. Send Authorization: Bearer <key> or X-GARRAVIO-MCP-API-Key.");
    }

    var projectReference = ReadProjectReference(request, jsonRpcRequest);
    // Whether a project reference is present picks the branch: project-scoped access, or
    // admin-only access further down.
    if (projectReference.HasProjectReference)
    {
      var projectUniqueId = projectReference.ProjectUniqueId;
      // A unique id takes precedence, and the path is resolved only when no id was given. If a
      // header sends id "A" and also a path, the path is ignored.
      if (string.IsNullOrWhiteSpace(projectUniqueId) && !string.IsNullOrWhiteSpace(projectReference.ProjectPath))
      {
        projectUniqueId = _projectResolver.ResolveProjectUniqueIdFromPath(projectReference.ProjectPath);
        if (string.IsNullOrWhiteSpace(projectUniqueId))
        {
          throw new UnauthorizedAccessException("The project path is unknown, invalid, or outside configured projectSearchFolderPaths.");
        }
      }

      // The secret is tried as an admin key first. If that validation fails, control falls through
      // to the project-key lookup below.
      var adminKeyValidation = _adminApiKeyStore.Validate(secret);
      if (adminKeyValidation.IsValid)
      {
        if (adminKeyValidation.IsLegacyAdminKey)
        {
          throw new UnauthorizedAccessException("The legacy admin API key cannot access project MCP tools. Create a global MCP API key with project access enabled.");
        }

        // The "!= true" comparison treats a null Record the same as a record without project
        // access.
        if (adminKeyValidation.Record?.AllowProjectAccess != true)
        {
          throw new UnauthorizedAccessException("This global MCP API key is not allowed to access project MCP tools.");
        }

        // projectUniqueId is non-blank here: either it came in as non-blank, or it was resolved
        // from the path and checked above.
        var adminProjectAccess = _projectResolver.ResolveGlobalAdminProjectAccess(projectUniqueId!, adminKeyValidation.Record);
        if (adminProjectAccess == null)
        {
          throw new UnauthorizedAccessException("The project is unknown or has no active project administrator user for global MCP access.");
        }

        EnsureProjectMcpEnabled(adminProjectAccess);

        return new McpAccessContext
        {
          IsAdmin = true,
          AreProjectWritesEnabled = _actionFeatureSettings.IsEffectiveEnabled(adminProjectAccess.Project),
          ProjectAccess = adminProjectAccess
        };
      }

      var projectAccess = _projectResolver.ResolveProjectApiKey(projectUniqueId!, secret, _projectApiKeyStore);
      if (projectAccess == null)
      {
        throw new UnauthorizedAccessException("Invalid project MCP API key or unknown project.");
      }

      EnsureProjectMcpEnabled(projectAccess);

      // IsAdmin is left at its default, which marks this as project-key access.
      return new McpAccessContext
      {
        AreProjectWritesEnabled = _actionFeatureSettings.IsEffectiveEnabled(projectAccess.Project),
        ProjectAccess = projectAccess
      };
    }

    // Without a project reference, only an admin key is accepted, and unlike the project branch a
    // legacy admin key passes here.
    var adminValidation = _adminApiKeyStore.Validate(secret);
    if (!adminValidation.IsValid)
    {
      // A failure message from the key store is preferred over the generic hint about project
      // headers.
      throw new UnauthorizedAccessException(adminValidation.FailureMessage ?? "Invalid MCP API key. Project keys also require a project unique id via X-GARRAVIO-Project-UniqueId/projectUniqueId or a project path via X-GARRAVIO-Project-Path/projectPath.");
    }

    return new McpAccessContext
    {
      IsAdmin = true,
      IsLegacyAdminKey = adminValidation.IsLegacyAdminKey
    };
  }

  private void EnsureProjectMcpEnabled(McpProjectAccessContext projectAccess)
  {
    if (!_featureSettings.IsProjectEnabled(projectAccess.Project))
    {
      throw new UnauthorizedAccessException("MCP is disabled for this project.");
    }
  }

  /// <summary>
  /// The Bearer prefix is matched case-insensitively, so "bearer abc" yields "abc". A bare "Bearer
  /// " returns an empty string without checking the other headers, and Authenticate then reports a
  /// missing key.
  /// </summary>
  private static string? ReadSecret(HttpRequest request)
  {
    var authorization = request.Headers[HeaderNames.Authorization].ToString();
    if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
    {
      return authorization["Bearer ".Length..].Trim();
    }

    // The headers are checked in this order, and the first non-blank value wins.
    var explicitHeaderNames = new[] { "X-GARRAVIO-MCP-API-Key", "X-GARRAVIO-MCP-ApiKey", "api-key" };
    foreach (var headerName in explicitHeaderNames)
    {
      var value = request.Headers[headerName].ToString();
      if (!string.IsNullOrWhiteSpace(value))
      {
        return value.Trim();
      }
    }

    return null;
  }

  /// <summary>
  /// Each value is taken from headers first, then from params, then from params.arguments.
  /// jsonRpcRequest may be null, and the lookups then yield null.
  /// </summary>
  private static McpProjectReference ReadProjectReference(HttpRequest request, JObject jsonRpcRequest)
  {
    var paramsObject = jsonRpcRequest?["params"] as JObject;
    var arguments = paramsObject?["arguments"] as JObject;

    var projectUniqueId = ReadHeaderValue(request, ["X-GARRAVIO-Project-UniqueId", "X-GARRAVIO-Project-Unique-ID", "X-GARRAVIO-Project"])
                          ?? paramsObject?["projectUniqueId"]?.Value<string>()
                          ?? arguments?["projectUniqueId"]?.Value<string>();

    // The path keys are tried as projectPath, then projectFolderPath, then projectFilePath, with
    // params before arguments for each key.
    var projectPath = ReadHeaderValue(request, [
                                                 "X-GARRAVIO-Project-Path",
                                                 "X-GARRAVIO-ProjectPath",
                                                 "X-GARRAVIO-Project-Folder-Path",
                                                 "X-GARRAVIO-Project-File-Path"
                                               ])
                      ?? paramsObject?["projectPath"]?.Value<string>()
                      ?? arguments?["projectPath"]?.Value<string>()
                      ?? paramsObject?["projectFolderPath"]?.Value<string>()
                      ?? arguments?["projectFolderPath"]?.Value<string>()
                      ?? paramsObject?["projectFilePath"]?.Value<string>()
                      ?? arguments?["projectFilePath"]?.Value<string>();

    // Blank values become null and the rest are trimmed, so HasProjectReference sees only real
    // values.
    return new McpProjectReference(
      string.IsNullOrWhiteSpace(projectUniqueId) ? null : projectUniqueId.Trim(),
      string.IsNullOrWhiteSpace(projectPath) ? null : projectPath.Trim());
  }

  private static string? ReadHeaderValue(HttpRequest request, IReadOnlyCollection<string> headerNames)
  {
    foreach (var headerName in headerNames)
    {
      // A header that is sent several times turns into a single comma-joined string through
      // StringValues.ToString.
      var value = request.Headers[headerName].ToString();
      if (!string.IsNullOrWhiteSpace(value))
      {
        return value.Trim();
      }
    }

    return null;
  }

  /// <summary>
  /// HasProjectReference is true when either the id or the path is present.
  /// </summary>
  private sealed record McpProjectReference(string? ProjectUniqueId, string? ProjectPath)
  {
    public bool HasProjectReference => !string.IsNullOrWhiteSpace(ProjectUniqueId) || !string.IsNullOrWhiteSpace(ProjectPath);
  }
}
