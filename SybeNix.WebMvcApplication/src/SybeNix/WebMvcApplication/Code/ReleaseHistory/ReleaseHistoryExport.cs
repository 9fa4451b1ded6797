/*
 * Turns the catalog's build identity and selected history entries into localized plain text and a
 * Markdown document. BuildDetails returns CRLF-joined lines and shows the "NotRecorded" text where
 * the revision, commit or build time is missing. Markdown normalizes the query, puts those details
 * inside a text code fence, then writes one section for each entry the catalog selects for export.
 * Entry titles, summaries and change texts go through Escape so Markdown symbols show literally.
 */
namespace SybeNix.WebMvcApplication.Code.ReleaseHistory;
using System.Globalization;
using System.Text;
using SybeNix.WebMvcApplication.Localization;

public static class ReleaseHistoryExport {
    public static string BuildDetails(ReleaseBuildIdentity build) {
        // A default BuiltAtUtc counts as not recorded; the source state is looked up under a
        // "Source_" prefixed key, so each state value needs its own localized text.
        return string.Join("\r\n", [
            VersionHistoryText.Get("Product"),
            $"{VersionHistoryText.Get("ProductVersion")}: {build.ProductVersion}",
            $"{VersionHistoryText.Get("BuildNumber")}: {build.Revision?.ToString(CultureInfo.InvariantCulture) ?? VersionHistoryText.Get("NotRecorded")}",
            $"{VersionHistoryText.Get("SourceCommit")}: {build.Commit ?? VersionHistoryText.Get("NotRecorded")}",
            $"{VersionHistoryText.Get("BuiltAt")}: {(build.BuiltAtUtc == default ? VersionHistoryText.Get("NotRecorded") : build.BuiltAtUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " UTC")}",
            $"{VersionHistoryText.Get("SourceState")}: {VersionHistoryText.Get("Source_" + build.SourceState)}",
            $"{VersionHistoryText.Get("CatalogFingerprint")}: {build.CatalogSha256}",
            VersionHistoryText.Get("BuildDateExplanation")
        ]);
    }

    public static string Markdown(ReleaseHistoryQuery query) {
        query = ReleaseHistoryCatalog.Normalize(query);
        var builder = new StringBuilder();
        builder.AppendLine("# " + VersionHistoryText.Get("Title")).AppendLine();
        // The build details sit inside a text fence, so they are left unescaped.
        builder.AppendLine("```text").AppendLine(BuildDetails(ReleaseHistoryCatalog.Build)).AppendLine("```").AppendLine();
        builder.AppendLine(VersionHistoryText.Get("HistoryExplanation")).AppendLine();

        foreach (var entry in ReleaseHistoryCatalog.SelectForExport(query)) {
            // The date uses invariant yyyy-MM-dd, so headings do not change with the server
            // culture.
            builder.Append("## ").Append(entry.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append(" — ").Append(Escape(entry.Title)).AppendLine();
            builder.Append(VersionHistoryText.Status(entry.Status));
            // The version follows the status after a middle dot only when the entry has one.
            if (entry.Version is not null) builder.Append(" · ").Append(entry.Version);
            builder.AppendLine().AppendLine().AppendLine(Escape(entry.Summary)).AppendLine();

            foreach (var change in entry.Changes)
                builder.Append("- ").Append(VersionHistoryText.Category(change.Category)).Append(" · ")
                    .Append(VersionHistoryText.Component(change.Component)).Append(": ").AppendLine(Escape(change.Text));

            // Entries with no commits get no commit line; commit ids are joined unescaped.
            if (entry.Commits.Length > 0)
                builder.AppendLine().Append(VersionHistoryText.Get("SourceCommits")).Append(": ")
                    .AppendLine(string.Join(", ", entry.Commits));

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Backslashes are doubled first so the backslashes added by the later replacements are not
    /// doubled again, e.g. "a_b" becomes "a\_b".
    /// </summary>
    private static string Escape(string value) =>
        value.Replace("\\", "\\\\")
            .Replace("[", "\\[")
            .Replace("]", "\\]")
            .Replace("*", "\\*")
            .Replace("_", "\\_")
            .Replace("`", "\\`");
}
