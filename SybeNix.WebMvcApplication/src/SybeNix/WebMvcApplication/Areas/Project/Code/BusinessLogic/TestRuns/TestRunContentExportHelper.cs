/*
 * Gathers the attachments of a test run's result items so they can be exported, with each entry
 * getting a path made of an optional folder chain and a file name. HasResultAttachments and
 * CollectResultAttachments walk the same deep, flat list of planned test case result items,
 * including not-tested ones, using a fresh ad-hoc cache and ignoring the run's cumulation
 * settings. Only attachments whose file exists are considered. CollectResultAttachments can filter
 * by attachment ID and derive folders from the test unit parent chain. It then renames clashing
 * entries, and because EntryPath is recomputed on every read, changing FileName updates it.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class TestRunAttachmentExportHelper
{
    /// <summary>
    /// Returns on the first result item that has an attachment with an existing file, so it does
    /// not walk the whole run when one is found early.
    /// </summary>
    public static bool HasResultAttachments(TestRun testRun)
    {
        foreach (var resultItem in testRun.GetAllPlannedTestCaseResultItemsDeepFlat(new ItemGetInformation { AdHocCache = new(), IgnoreTestRunCumulationSettings = true }, AddNotTestedOnesToo.Yes))
        {
            var attachments = resultItem.Attachments;
            if (attachments.Count > 0
                && attachments.Any(attachment => attachment.FileExists))
            {
                return true;
            }
        }

        return false;
    }

    public static IReadOnlyList<TestRunAttachmentExportItem> CollectResultAttachments(TestRun testRun, bool createChildFoldersForTestUnits, IReadOnlyCollection<int>? attachmentIds = null)
    {
        var items = new List<TestRunAttachmentExportItem>();
        // Non-positive IDs are dropped. If nothing remains, the filter counts as absent and every
        // existing attachment is exported. Example: [0, -3] becomes an empty set, then null.
        var requestedIds = attachmentIds is null
            ? null
            : attachmentIds.Where(id => id > 0).ToHashSet();
        if (requestedIds is { Count: 0 })
        {
            requestedIds = null;
        }

        foreach (var resultItem in testRun.GetAllPlannedTestCaseResultItemsDeepFlat(new ItemGetInformation { AdHocCache = new(), IgnoreTestRunCumulationSettings = true }, AddNotTestedOnesToo.Yes))
        {
            var attachments = resultItem.Attachments;
            if (attachments.Count == 0)
            {
                continue;
            }

            // The folder name is computed once per result item and shared by all of its
            // attachments. It is empty when child folders are off, so entry paths are then bare
            // file names.
            var relativeFolderName = createChildFoldersForTestUnits ? GetRelativeFolderName(resultItem) : string.Empty;
            foreach (var attachment in attachments)
            {
                if (requestedIds is not null && !requestedIds.Contains(attachment.ID))
                {
                    continue;
                }

                if (!attachment.FileExists)
                {
                    continue;
                }

                items.Add(new TestRunAttachmentExportItem
                {
                    Attachment = attachment,
                    RelativeFolderName = relativeFolderName,
                    FileName = GetSafeFileName(attachment)
                });
            }
        }

        // This runs after collection because uniqueness depends on the whole list. Earlier items
        // keep their names and later clashing ones are renamed.
        MakeEntryPathsUnique(items);

        return items;
    }

    public static string GetRootFolderName(TestRun testRun)
    {
        // The run ID follows the sanitised name, so runs with the same name still get distinct
        // root folders.
        return $"{GlobalRes.TestResultAttachments} - {SybeNixStringHelper.MakeValidFolderName(testRun.Name)} {testRun.ID}";
    }

    private static string GetRelativeFolderName(PlannedTestCaseResultItem resultItem)
    {
        // This walks from the case's own test unit up through Parent, skipping names that sanitise
        // to blank, then reverses the list so the outermost unit comes first. Example: unit
        // "Login" under "Web" gives "Web/Login". A null PlannedTestCase gives an empty string.
        var testUnitChain = resultItem.PlannedTestCase?.PlannedTestUnit;
        var names = new List<string>();
        var currentTestUnit = testUnitChain;

        while (currentTestUnit != null)
        {
            var folderName = SybeNixStringHelper.MakeValidFolderName(currentTestUnit.ElementName);
            if (!string.IsNullOrWhiteSpace(folderName))
            {
                names.Add(folderName);
            }

            currentTestUnit = currentTestUnit.Parent;
        }

        names.Reverse();

        return string.Join("/", names);
    }

    private static string GetSafeFileName(Attachment attachment)
    {
        var fileName = attachment.GetExportFileName();
        if (string.IsNullOrWhiteSpace(fileName))
        {
            // A blank export name falls back to the UniqueID as 32 hex digits in "N" format, and
            // the result is then sanitised like any other name.
            fileName = attachment.UniqueID.ToString("N");
        }

        return SybeNixStringHelper.MakeValidFileName(fileName);
    }

    private static void MakeEntryPathsUnique(List<TestRunAttachmentExportItem> items)
    {
        // The comparison ignores case, so "Report.pdf" and "report.PDF" clash. On a first clash,
        // "a.png" becomes "a-<UniqueID>.png". If that is also taken, for example by the same
        // attachment appearing twice, a new random GUID is used instead.
        var usedEntryPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var item in items)
        {
            var entryPath = item.EntryPath;
            if (usedEntryPaths.Contains(entryPath))
            {
                var fileNameWithoutExtension = ZetaShortPaths.ZspPathHelper.GetFileNameWithoutExtension(item.FileName);
                var extension = ZetaShortPaths.ZspPathHelper.GetExtension(item.FileName);
                item.FileName = $"{fileNameWithoutExtension}-{item.Attachment.UniqueID:N}{extension}";
                entryPath = item.EntryPath;

                if (usedEntryPaths.Contains(entryPath))
                {
                    item.FileName = $"{fileNameWithoutExtension}-{Guid.NewGuid():N}{extension}";
                    entryPath = item.EntryPath;
                }
            }

            usedEntryPaths.Add(entryPath);
        }
    }
}

/// <summary>
/// Holds one exported attachment. FileName is settable so that MakeEntryPathsUnique can rename the
/// entry after it is created.
/// </summary>
public sealed class TestRunAttachmentExportItem
{
    public required Attachment Attachment { get; init; }
    public string RelativeFolderName { get; init; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string EntryPath
    {
        get
        {
            // Backslashes become slashes and outer slashes are trimmed. Example: "\Web\Login\"
            // with "a.png" gives "Web/Login/a.png", and the combined result is also
            // slash-normalised.
            var normalizedFolderName = RelativeFolderName?.Replace('\\', '/').Trim('/') ?? string.Empty;
            return string.IsNullOrWhiteSpace(normalizedFolderName)
                ? FileName
                : ZetaShortPaths.ZspPathHelper.CombineVirtual(normalizedFolderName, FileName).Replace('\\', '/');
        }
    }
}
