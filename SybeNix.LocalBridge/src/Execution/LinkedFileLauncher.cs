/*
 * Handles a request to open a linked file or show it in Explorer, and it acts only on a path that
 * local policy and the path resolver accept. Execute parses the JSON parameters and checks the
 * caller origin first. It then loads a fresh policy snapshot, checks the action flags, and
 * resolves the path through LinkedFilePathResolver. It builds a ProcessStartInfo for the action
 * and hands it to the process starter, which can be injected. Failures along the way reach the
 * caller as LinkedFileException with a stable code.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge.Execution;

/// <summary>Executes only a server-provided linked-file path after policy enforcement.</summary>
public sealed class LinkedFileLauncher
{
    private readonly BridgePolicyProvider _policyProvider;
    /// <summary>
    /// Defaults to StartProcess. A caller can pass a delegate that receives the prepared
    /// ProcessStartInfo instead of a real process being started.
    /// </summary>
    private readonly Action<ProcessStartInfo> _processStarter;

    public LinkedFileLauncher(
        BridgePolicyProvider policyProvider,
        Action<ProcessStartInfo>? processStarter = null)
    {
        _policyProvider = policyProvider;
        _processStarter = processStarter ?? StartProcess;
    }

    public LinkedFileActionResult Execute(JsonElement? parameters, string action)
    {
        var request = ParseRequest(parameters);
        // Origin validation runs before the policy is loaded. A malformed origin therefore fails
        // with invalid_caller_origin whatever the policy says.
        ValidateCallerOrigin(request.CallerOrigin);
        var snapshot = _policyProvider.Load();
        // A snapshot without a linked-file section falls back to a default-constructed
        // LinkedFilePolicy instead of failing here.
        var policy = snapshot.LinkedFiles ?? new LinkedFilePolicy();
        // An action other than "open" or "reveal" passes this gate. It is rejected later by the
        // switch, after path resolution, so an unknown action with an unresolvable path reports
        // the resolver's error first.
        if (!policy.Enabled ||
            (action == "open" && !policy.AllowOpen) ||
            (action == "reveal" && !policy.AllowReveal))
        {
            throw new LinkedFileException(
                "linked_file_action_not_allowed",
                "The linked-file action is not enabled by local policy.");
        }

        var resolution = LinkedFilePathResolver.Resolve(request.FilePath, snapshot, policy);
        // "open" hands the resolved file to the shell, which picks the associated application.
        var startInfo = action switch
        {
            "open" => new ProcessStartInfo { FileName = resolution.FullPath, UseShellExecute = true },
            "reveal" => CreateRevealStartInfo(resolution.FullPath),
            _ => throw new LinkedFileException("linked_file_action_invalid", "The linked-file action is invalid.")
        };
        // Only InvalidOperationException and Win32Exception are translated to
        // linked_file_start_failed; any other exception propagates unchanged.
        try
        {
            _processStarter(startInfo);
        }
        catch (Exception exception) when (exception is InvalidOperationException or Win32Exception)
        {
            throw new LinkedFileException(
                "linked_file_start_failed",
                "The linked file could not be opened locally.");
        }

        // The reported name is the caller's FileName, not one taken from the resolved path. A
        // mapped file whose name differs still reports the requested name.
        return new LinkedFileActionResult(action, request.FileName, resolution.WasMapped);
    }

    private static ProcessStartInfo CreateRevealStartInfo(string fullPath)
    {
        // Explorer is given as a full path under the Windows folder, because UseShellExecute is
        // false and the start does not go through the shell.
        var explorerPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Windows),
            "explorer.exe");
        var startInfo = new ProcessStartInfo
        {
            FileName = explorerPath,
            UseShellExecute = false
        };
        // The switch and the path are separate ArgumentList entries, and each one is quoted as
        // needed. A path such as C:\Docs\a b.pdf stays a single argument after "/select,".
        startInfo.ArgumentList.Add("/select,");
        startInfo.ArgumentList.Add(fullPath);
        return startInfo;
    }

    private static LinkedFileRequest ParseRequest(JsonElement? parameters)
    {
        // A null element, or JSON that is not an object (an array or a string, for example), is
        // rejected before deserialization.
        if (parameters is not { ValueKind: JsonValueKind.Object })
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file parameters are missing.");
        }

        LinkedFileRequest? request;
        try
        {
            request = parameters.Value.Deserialize<LinkedFileRequest>(NativeMessageJson.Options);
        }
        catch (JsonException)
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file parameters are invalid.");
        }

        // FileName must be a bare name of at most 255 characters. For example, "dir\report.pdf"
        // gives Path.GetFileName "report.pdf", which differs from the input, so the request is
        // rejected.
        if (request is null ||
            string.IsNullOrWhiteSpace(request.FilePath) ||
            string.IsNullOrWhiteSpace(request.FileName) ||
            request.FileName.Length > 255 ||
            request.FileName.Contains('\0') ||
            !string.Equals(Path.GetFileName(request.FileName), request.FileName, StringComparison.Ordinal))
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file parameters are invalid.");
        }

        return request;
    }

    internal static void ValidateCallerOrigin(string value)
    {
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri) ||
            (uri.Scheme is not ("http" or "https")) ||
            !string.IsNullOrEmpty(uri.UserInfo) ||
            uri.AbsolutePath != "/" ||
            !string.IsNullOrEmpty(uri.Query) ||
            !string.IsNullOrEmpty(uri.Fragment) ||
            !string.Equals(uri.GetLeftPart(UriPartial.Authority), value.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
        {
            throw new LinkedFileException("invalid_caller_origin", "The linked-file caller origin is invalid.");
        }
    }

    private static void StartProcess(ProcessStartInfo startInfo)
    {
        // Process.Start can return null when the shell reuses an existing process; that counts as
        // opened, and only a direct start without a process maps to start_failed.
        using var process = Process.Start(startInfo);
        // Reveal uses UseShellExecute false, so a null process there becomes
        // InvalidOperationException, which Execute reports as linked_file_start_failed.
        if (process is null && !startInfo.UseShellExecute)
        {
            throw new InvalidOperationException("The linked-file process did not start.");
        }
    }

    /// <summary>
    /// Fields missing from the JSON stay empty strings. They then fail the whitespace checks in
    /// ParseRequest, or origin validation in the case of CallerOrigin.
    /// </summary>
    private sealed class LinkedFileRequest
    {
        public string FilePath { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string CallerOrigin { get; set; } = string.Empty;
    }
}

/// <summary>Outcome being returned for one linked-file action.</summary>
public sealed record LinkedFileActionResult(string Action, string FileName, bool WasMapped);

/// <summary>Stable linked-file error carrying a safe user message.</summary>
public sealed class LinkedFileException(string code, string message) : Exception(message)
{
    /// <summary>
    /// A machine-readable code kept separate from the user-facing message.
    /// </summary>
    public string Code { get; } = code;
}
