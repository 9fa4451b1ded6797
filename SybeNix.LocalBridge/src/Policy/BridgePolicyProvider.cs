using System.IO;
using System.Text.Json;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge.Policy;

/// <summary>
/// Reads the machine's local policy file on every Load, so edits take effect without a restart.
/// The file is the given path, else the one named by SYBENIX_LOCAL_BRIDGE_POLICY, else
/// policy.json in the common application data folder; a missing file allows nothing.
/// </summary>
public sealed class BridgePolicyProvider
{
    public const string PolicyPathVariable = "SYBENIX_LOCAL_BRIDGE_POLICY";

    private readonly string _policyPath;

    public BridgePolicyProvider(string? policyPath = null)
    {
        var configuredPath = Environment.GetEnvironmentVariable(PolicyPathVariable);
        _policyPath = !string.IsNullOrWhiteSpace(policyPath)
            ? policyPath!
            : !string.IsNullOrWhiteSpace(configuredPath)
                ? configuredPath!
                : Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "SybeNix",
                    "LocalBridge",
                    "policy.json");
    }

    public BridgePolicySnapshot Load()
    {
        var fullPath = Path.GetFullPath(_policyPath);
        var actions = new Dictionary<string, ConfiguredProcessAction>(StringComparer.Ordinal);
        if (!File.Exists(fullPath))
        {
            return new BridgePolicySnapshot(fullPath, actions, new LinkedFilePolicy());
        }

        BridgePolicy? policy;
        try
        {
            policy = JsonSerializer.Deserialize<BridgePolicy>(File.ReadAllText(fullPath), NativeMessageJson.Options);
        }
        catch (Exception exception) when (
            exception is IOException or UnauthorizedAccessException or JsonException)
        {
            throw new BridgePolicyException("The local bridge policy cannot be read.");
        }

        if (policy is null || policy.SchemaVersion != 1)
        {
            throw new BridgePolicyException("The local bridge policy schema version is not supported.");
        }

        foreach (var action in policy.ProcessActions ?? [])
        {
            if (action is null ||
                !RegexSource.Target().IsMatch(action.Id ?? string.Empty) ||
                string.IsNullOrWhiteSpace(action.ExecutablePath) ||
                !Path.IsPathFullyQualified(Environment.ExpandEnvironmentVariables(action.ExecutablePath)) ||
                actions.ContainsKey(action.Id!))
            {
                throw new BridgePolicyException("A configured process action of the local bridge policy is invalid.");
            }

            actions.Add(action.Id!, action);
        }

        var linkedFiles = policy.LinkedFiles ?? new LinkedFilePolicy();
        if (linkedFiles.AllowedExtensions.Any(extension => !RegexSource.Extension().IsMatch(extension ?? string.Empty)) ||
            linkedFiles.AllowedRoots.Any(root => string.IsNullOrWhiteSpace(root) || !Path.IsPathFullyQualified(root)))
        {
            throw new BridgePolicyException("The linked-file section of the local bridge policy is invalid.");
        }

        return new BridgePolicySnapshot(fullPath, actions, linkedFiles);
    }
}
