/*
 * Resolves release-overview texts first from WebUiRes entries prefixed "ReleaseOverview_", then
 * through ReleaseReviewLocalization, and formats risk reasons with a count.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseOverviewLocalization
{
    public static string Get(string key)
    {
        return WebUiRes.ResourceManager.GetString(
            "ReleaseOverview_" + key,
            CultureInfo.CurrentUICulture) ?? ReleaseReviewLocalization.Get(key);
    }

    public static string RiskReason(string code, int count)
    {
        // Evidence templates win: code "X" with count 2 tries ReleaseEvidenceRes "X", then
        // "ReleaseOverview_RiskReasonX", then the unknown-evidence-gap text, each formatted with
        // 2.
        var evidenceReason = ReleaseEvidenceLocalization.Reason(code, count);
        if (evidenceReason is not null) return evidenceReason;
        var template = WebUiRes.ResourceManager.GetString(
            "ReleaseOverview_RiskReason" + code,
            CultureInfo.CurrentUICulture) ?? Get("RiskReasonUnknownEvidenceGap");
        return string.Format(CultureInfo.CurrentUICulture, template, count);
    }
}
