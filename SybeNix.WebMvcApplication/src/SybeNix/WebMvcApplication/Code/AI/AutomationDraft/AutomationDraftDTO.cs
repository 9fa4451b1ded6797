/*
 * Packs a draft's case id, variant id, framework and fingerprint into a colon-separated
 * correlation id and turns such an id back into a binding. A second record carries one AI
 * execution's id, status, optional generated file, reported gaps and optional error code.
 */
using System.Globalization;
using System.Text.Json;
using System.Collections.Generic;
using RuntimeWebMain.AI.AutomationDraft;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.AutomationDraft;

internal sealed record AutomationDraftBinding(int CaseId, int VariantId, AutomationDraftFramework Framework, string Fingerprint) {
    private const string Prefix = "automation-draft-v1";
    /// <summary>
    /// With CaseId 12, VariantId 3 and a framework whose numeric value is 1, this yields
    /// automation-draft-v1:12:3:1: followed by the fingerprint. Invariant formatting keeps the
    /// digits independent of the current culture.
    /// </summary>
    public string ToCorrelationId() => FormattableString.Invariant($"{Prefix}:{CaseId}:{VariantId}:{(int)Framework}:{Fingerprint}");
    public static AutomationDraftBinding? Parse(string? correlationId) {
        string[]? parts = correlationId?.Split(':');
        // Parsing needs exactly five segments starting with the fixed prefix. NumberStyles.None
        // accepts only plain digits, so a sign or a space returns null. So does a colon inside the
        // fingerprint, a framework value the enum does not define, or a fingerprint that is not
        // exactly 64 hex digits.
        return parts is [Prefix, string caseId, string variantId, string framework, string fingerprint]
            && int.TryParse(caseId, NumberStyles.None, CultureInfo.InvariantCulture, out int parsedCase)
            && int.TryParse(variantId, NumberStyles.None, CultureInfo.InvariantCulture, out int parsedVariant)
            && int.TryParse(framework, NumberStyles.None, CultureInfo.InvariantCulture, out int parsedFramework)
            && Enum.IsDefined((AutomationDraftFramework)parsedFramework)
            && fingerprint.Length == 64
            && fingerprint.All(Uri.IsHexDigit)
            ? new AutomationDraftBinding(parsedCase, parsedVariant, (AutomationDraftFramework)parsedFramework, fingerprint)
            : null;
    }
}

public sealed record AutomationDraftSnapshot(Guid ExecutionId, AiExecutionStatus Status, AutomationDraftFile? File, IReadOnlyList<AutomationDraftGap> Gaps, AiErrorCode? ErrorCode);
