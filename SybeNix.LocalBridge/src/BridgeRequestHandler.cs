/*
 * Turns one native-messaging payload into a response. The payload is deserialized into a request,
 * checked for protocol version, request ID format, method length and parameter shape, then
 * dispatched by method name to policy-backed helpers whose results are wrapped as successes. Three
 * known exception types from those helpers become coded failure responses, and any other exception
 * propagates out of Handle. All helpers share one policy provider. The job manager, launcher and
 * picker live as long as the handler, while a fresh process runner is built for each run or start
 * request.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge;

public sealed partial class BridgeRequestHandler
{
    private readonly BridgePolicyProvider _policyProvider;
    /// <summary>
    /// Start, get and cancel calls all go through this one instance for the handler's lifetime.
    /// </summary>
    private readonly ConfiguredProcessJobManager _jobManager;
    private readonly LinkedFileLauncher _linkedFileLauncher;
    private readonly LinkedFilePicker _linkedFilePicker;

    /// <summary>
    /// Uses a default policy provider and passes no process starter or picker delegate, so the
    /// helpers receive null for both.
    /// </summary>
    public BridgeRequestHandler()
        : this(new BridgePolicyProvider())
    {
    }

    /// <summary>
    /// The two optional delegates are passed through unchanged to the launcher and picker, which
    /// receive null when they are omitted.
    /// </summary>
    public BridgeRequestHandler(
        BridgePolicyProvider policyProvider,
        Action<System.Diagnostics.ProcessStartInfo>? linkedFileProcessStarter = null,
        Func<string?>? linkedFilePicker = null)
    {
        _policyProvider = policyProvider;
        _jobManager = new ConfiguredProcessJobManager(policyProvider);
        _linkedFileLauncher = new LinkedFileLauncher(policyProvider, linkedFileProcessStarter);
        _linkedFilePicker = new LinkedFilePicker(policyProvider, linkedFilePicker);
    }

    public NativeMessageResponse Handle(ReadOnlySpan<byte> payload)
    {
        NativeMessageRequest? request;
        try
        {
            // Deserialize returns null for a literal JSON null payload, which the check below
            // turns into invalid_request.
            request = JsonSerializer.Deserialize<NativeMessageRequest>(payload, NativeMessageJson.Options);
        }
        catch (JsonException)
        {
            // No request ID can be read from unparseable input, so the failure carries an empty
            // ID.
            return NativeMessageResponse.Failure(string.Empty, "invalid_json", "The request is not valid JSON.");
        }

        if (request is null)
        {
            return NativeMessageResponse.Failure(string.Empty, "invalid_request", "The request is missing.");
        }

        // Validation runs before dispatch, so each switch arm can rely on a RequestId that matches
        // the pattern and on parameters that are an object or null.
        var validationError = Validate(request);
        if (validationError is not null)
        {
            return validationError;
        }

        try
        {
            // Capabilities lists the same eleven method names as these arms, so a new arm added
            // without listing it there is handled but not advertised.
            return request.Method switch
            {
                "bridge.ping" => NativeMessageResponse.Success(request.RequestId, new { message = "pong" }),
                "bridge.getVersion" => NativeMessageResponse.Success(request.RequestId, new { version = GetVersion(), protocolVersion = 1 }),
                "bridge.getCapabilities" => NativeMessageResponse.Success(request.RequestId, CreateCapabilities()),
                "externalTool.runConfiguredProcess" => NativeMessageResponse.Success(
                    request.RequestId,
                    new ConfiguredProcessRunner(_policyProvider).Run(request.Parameters)),
                "externalTool.startConfiguredProcessJob" => NativeMessageResponse.Success(
                    request.RequestId,
                    _jobManager.Start(request.Parameters)),
                "externalTool.getConfiguredProcessJob" => NativeMessageResponse.Success(
                    request.RequestId,
                    _jobManager.Get(request.Parameters)),
                "externalTool.cancelConfiguredProcessJob" => NativeMessageResponse.Success(
                    request.RequestId,
                    _jobManager.Cancel(request.Parameters)),
                "userTool.startConfiguredProcess" => NativeMessageResponse.Success(
                    request.RequestId,
                    new ConfiguredProcessRunner(_policyProvider).Start(request.Parameters)),
                "linkedFile.pick" => NativeMessageResponse.Success(
                    request.RequestId,
                    _linkedFilePicker.Execute(request.Parameters)),
                "linkedFile.open" => NativeMessageResponse.Success(
                    request.RequestId,
                    _linkedFileLauncher.Execute(request.Parameters, "open")),
                "linkedFile.reveal" => NativeMessageResponse.Success(
                    request.RequestId,
                    _linkedFileLauncher.Execute(request.Parameters, "reveal")),
                _ => NativeMessageResponse.Failure(request.RequestId, "method_not_allowed", "The requested bridge method is not allowed.")
            };
        }
        catch (ConfiguredProcessException exception)
        {
            // Only these three exception types are converted; anything else escapes Handle to its
            // caller.
            return NativeMessageResponse.Failure(request.RequestId, exception.Code, exception.Message);
        }
        catch (LinkedFileException exception)
        {
            return NativeMessageResponse.Failure(request.RequestId, exception.Code, exception.Message);
        }
        catch (BridgePolicyException exception)
        {
            // Policy errors all share one fixed code, unlike the two cases above, which carry the
            // exception's own code.
            return NativeMessageResponse.Failure(request.RequestId, "invalid_policy", exception.Message);
        }
    }

    private object CreateCapabilities()
    {
        // Policy is loaded on every capabilities call, so the reported flags follow the provider's
        // current snapshot.
        var snapshot = _policyProvider.Load();
        // Each per-operation flag below is ANDed with Enabled, so with linked files disabled,
        // open, reveal and create-link all report false even when their Allow flag is set.
        var linkedFiles = snapshot.LinkedFiles ?? new LinkedFilePolicy();
        return new
        {
            methods = Capabilities,
            detachedJobs = false,
            jobRecovery = false,
            artifactDownloads = true,
            completionManifests = true,
            linkedFiles = linkedFiles.Enabled,
            linkedFileOpen = linkedFiles.Enabled && linkedFiles.AllowOpen,
            linkedFileReveal = linkedFiles.Enabled && linkedFiles.AllowReveal,
            linkedFileCreateLink = linkedFiles.Enabled && linkedFiles.AllowCreateLinks,
            processActions = snapshot.ProcessActions.Values
                .Select(action => new
                {
                    id = action.Id,
                    displayName = action.DisplayName,
                    waitForExit = action.WaitForExit,
                    artifacts = action.Artifacts.Length > 0,
                    completionManifest = action.CompletionManifest is not null,
                    terminateProcessTree = action.WaitForExit && action.AllowProcessTermination
                })
                .OrderBy(action => action.id)
        };
    }

    private static NativeMessageResponse? Validate(NativeMessageRequest request)
    {
        // For the protocol failure the raw request ID is echoed, or an empty string when it is
        // null, even though its format has not been checked yet.
        var requestId = request.RequestId ?? string.Empty;
        if (request.ProtocolVersion != 1)
        {
            return NativeMessageResponse.Failure(requestId, "unsupported_protocol", "The requested protocol version is not supported.");
        }

        // "req-1" passes, while "req 1" (space) or a 129-character ID fails. The failure uses an
        // empty ID so the rejected value is not echoed back.
        if (string.IsNullOrWhiteSpace(request.RequestId) || !RequestIdPattern().IsMatch(request.RequestId))
        {
            return NativeMessageResponse.Failure(string.Empty, "invalid_request_id", "The request ID is invalid.");
        }

        if (string.IsNullOrWhiteSpace(request.Method) || request.Method.Length > 128)
        {
            return NativeMessageResponse.Failure(request.RequestId, "invalid_method", "The bridge method is invalid.");
        }

        // Arrays, strings, numbers and booleans are rejected; an object or JSON null passes.
        if (request.Parameters is
            {
                ValueKind: not JsonValueKind.Object and not JsonValueKind.Null
            })
        {
            return NativeMessageResponse.Failure(request.RequestId, "invalid_parameters", "Bridge parameters must be a JSON object.");
        }

        return null;
    }

    private static string GetVersion() =>
        typeof(BridgeRequestHandler).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";

    private static readonly string[] Capabilities =
    [
        "bridge.ping",
        "bridge.getVersion",
        "bridge.getCapabilities",
        "externalTool.runConfiguredProcess",
        "externalTool.startConfiguredProcessJob",
        "externalTool.getConfiguredProcessJob",
        "externalTool.cancelConfiguredProcessJob",
        "userTool.startConfiguredProcess",
        "linkedFile.pick",
        "linkedFile.open",
        "linkedFile.reveal"
    ];

    /// <summary>
    /// Allows 1 to 128 characters drawn from ASCII letters, digits, dot, underscore, colon and
    /// hyphen.
    /// </summary>
    [GeneratedRegex("^[A-Za-z0-9._:-]{1,128}$", RegexOptions.CultureInvariant)]
    private static partial Regex RequestIdPattern();
}
