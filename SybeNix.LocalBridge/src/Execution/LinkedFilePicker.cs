/*
 * Lets the local user pick a file for a new link once the caller origin and the policy flags
 * Enabled and AllowCreateLinks have passed. The native dialog is filtered by the allowed
 * extensions, and an injected picker can replace it. A blank selection returns a cancelled result.
 * Any other choice goes through LinkedFilePathResolver, so it must pass the same path, mapping and
 * policy checks that opening does.
 */
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge.Execution;

/// <summary>Lets the local operator choose a file using policy-configured filters.</summary>
public sealed class LinkedFilePicker
{
    private readonly BridgePolicyProvider _policyProvider;
    /// <summary>
    /// When null, the native open-file dialog is shown instead.
    /// </summary>
    private readonly Func<string?>? _picker;

    public LinkedFilePicker(BridgePolicyProvider policyProvider, Func<string?>? picker = null)
    {
        _policyProvider = policyProvider;
        _picker = picker;
    }

    public LinkedFilePickResult Execute(JsonElement? parameters)
    {
        var request = ParseRequest(parameters);
        LinkedFileLauncher.ValidateCallerOrigin(request.CallerOrigin);
        var snapshot = _policyProvider.Load();
        var policy = snapshot.LinkedFiles ?? new LinkedFilePolicy();
        if (!policy.Enabled || !policy.AllowCreateLinks)
        {
            throw new LinkedFileException(
                "linked_file_action_not_allowed",
                "Creating dynamically linked attachments is not enabled by local policy.");
        }

        string? selectedPath;
        try
        {
            // Only Win32Exception and ExternalException are turned into linked_file_picker_failed;
            // other exceptions from the dialog or the injected picker propagate.
            selectedPath = _picker is null
                ? NativeOpenFileDialog.Show(policy.AllowedExtensions)
                : _picker();
        }
        catch (Exception exception) when (
            exception is Win32Exception or System.Runtime.InteropServices.ExternalException)
        {
            throw new LinkedFileException(
                "linked_file_picker_failed",
                "The local file picker failed.");
        }

        // A null or blank selection returns without resolving, with the first value true and both
        // path and name null.
        if (string.IsNullOrWhiteSpace(selectedPath))
        {
            return new LinkedFilePickResult(true, null, null);
        }

        // The returned path is the resolved one, which may be a mapped server path rather than the
        // file the user selected.
        var resolution = LinkedFilePathResolver.Resolve(selectedPath, snapshot, policy);
        var fileInfo = new FileInfo(resolution.FullPath);
        return new LinkedFilePickResult(false, fileInfo.FullName, fileInfo.Name);
    }

    private static LinkedFilePickRequest ParseRequest(JsonElement? parameters)
    {
        if (parameters is not { ValueKind: JsonValueKind.Object })
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file picker parameters are missing.");
        }

        LinkedFilePickRequest? request;
        try
        {
            request = parameters.Value.Deserialize<LinkedFilePickRequest>(NativeMessageJson.Options);
        }
        catch (JsonException)
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file picker parameters are invalid.");
        }
        // A CallerOrigin missing from the JSON stays empty and is then rejected by
        // ValidateCallerOrigin.
        if (request is null)
        {
            throw new LinkedFileException("invalid_parameters", "Linked-file picker parameters are invalid.");
        }

        return request;
    }

    private sealed class LinkedFilePickRequest
    {
        public string CallerOrigin { get; set; } = string.Empty;
    }
}
