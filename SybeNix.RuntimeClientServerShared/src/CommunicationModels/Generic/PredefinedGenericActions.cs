/*
 * Holds the names of predefined generic actions as string constants.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
#pragma warning disable CA1303
public static class PredefinedGenericActions
{
    /// <summary>
    /// Each value comes from nameof, so it equals the constant's own name, and renaming a constant
    /// also changes its string value.
    /// </summary>
    public const string StoreLicenseKey = nameof(StoreLicenseKey);
    public const string ReadLicenseKey = nameof(ReadLicenseKey);
    public const string FullyCloseConnections = nameof(FullyCloseConnections);
    public const string GenerateWebOpenToken = nameof(GenerateWebOpenToken);
    public const string LookupWindowsOpenToken = nameof(LookupWindowsOpenToken);
    public const string DeliverPendingRunCompletion = nameof(DeliverPendingRunCompletion);
    public const string PublishRunCompletion = nameof(PublishRunCompletion);
}
#pragma warning restore CA1303
