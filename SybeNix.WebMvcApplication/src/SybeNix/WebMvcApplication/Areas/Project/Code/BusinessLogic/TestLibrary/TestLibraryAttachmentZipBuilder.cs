/*
 * Collects the attachments of the test cases a given user may see and packs them into an in-memory
 * ZIP archive. The Create methods walk the test-unit tree from the roots, from one unit or from
 * one case. They skip units and cases the user cannot view and drop attachments whose file is
 * missing. Each item carries folder segments that mirror the unit path and the case.
 * CreateZipStream then takes such a list, turns each item into a sanitized, unique entry path and
 * copies the file into it.
 */
using System.IO.Compression;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class TestLibraryAttachmentZipBuilder
{
    private SybeNix.Runtime.Code.BusinessLogic.Projects.Project project;
    private readonly TestUnitTreeController _unitTreeController;
    private readonly TestCaseTreeController _caseTreeController;

    /// <summary>
    /// Both tree controllers are created once here for this user, so every visibility check in the
    /// builder uses the same permissions.
    /// </summary>
    public TestLibraryAttachmentZipBuilder(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        this.project = project;
        _unitTreeController = new TestUnitTreeController(this.project, user);
        _caseTreeController = new TestCaseTreeController(this.project, user);
    }

    /// <summary>
    /// Walks every root unit in the order of the units' own comparison and always includes child
    /// units; a root the user cannot view drops its whole subtree.
    /// </summary>
    public List<TestLibraryAttachmentZipItem> CreateForRoot()
    {
        List<TestLibraryAttachmentZipItem> result = new();

        foreach (TestUnit testUnit in project.TestUnitManager.GetRootTestUnits().OrderBy(x => x))
        {
            AddVisibleAttachmentZipItems(result, testUnit, true);
        }

        return result;
    }

    /// <summary>
    /// When includeChildUnits is false, only the unit's own test cases are taken; each case's
    /// attachments are still placed under its full folder path.
    /// </summary>
    public List<TestLibraryAttachmentZipItem> CreateForUnit(TestUnit testUnit, bool includeChildUnits)
    {
        List<TestLibraryAttachmentZipItem> result = new();
        AddVisibleAttachmentZipItems(result, testUnit, includeChildUnits);

        return result;
    }

    /// <summary>
    /// Checks no visibility itself; only the tree walk filters. Without includeFolderPath the items
    /// get an empty segment list and land at the archive root.
    /// </summary>
    public List<TestLibraryAttachmentZipItem> CreateForCase(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase, bool includeFolderPath)
    {
        List<string> folderSegments = includeFolderPath
            ? CreateAttachmentFolderSegments(testCase)
            : new List<string>();

        // Attachments whose file is absent come back as null and are dropped here.
        return testCase.Attachments
            .Select(attachment => CreateAttachmentZipItem(attachment, folderSegments))
            .Where(x => x != null)
            .Cast<TestLibraryAttachmentZipItem>()
            .ToList();
    }

    /// <summary>
    /// Entry names are tracked case-insensitively across the whole archive, so 'A.pdf' and 'a.pdf'
    /// in one folder still get distinct entries. The caller owns the returned stream and must
    /// dispose it.
    /// </summary>
    public async Task<MemoryStream> CreateZipStream(List<TestLibraryAttachmentZipItem> attachments)
    {
        HashSet<string> usedEntryNames = new(StringComparer.OrdinalIgnoreCase);
        MemoryStream zipStream = new();

        // leaveOpen is true so that disposing the archive, which writes the central directory,
        // does not close zipStream; the stream only holds a complete archive after this block
        // ends.
        using (ZipArchive archive = new(zipStream, ZipArchiveMode.Create, true))
        {
            foreach (TestLibraryAttachmentZipItem attachment in attachments)
            {
                // Uses the user-readable name when set and otherwise the stored file name.
                string entryPath = CreateUniqueAttachmentZipEntryPath(
                    attachment.FolderSegments,
                    attachment.Attachment.UserReadableName ?? attachment.Attachment.FileName,
                    attachment.Attachment.ID,
                    usedEntryNames);

                ZipArchiveEntry entry = archive.CreateEntry(entryPath, CompressionLevel.Fastest);

                await using Stream entryStream = entry.Open();
                await using FileStream fileStream = attachment.FilePath.OpenRead();
                await fileStream.CopyToAsync(entryStream);
            }
        }

        // Rewinds the stream so the caller reads the archive from its start.
        zipStream.Position = 0;

        return zipStream;
    }

    /// <summary>
    /// Works depth-first: a unit that fails the view check is skipped with all its cases and
    /// children, while hidden cases are skipped one by one.
    /// </summary>
    private void AddVisibleAttachmentZipItems(List<TestLibraryAttachmentZipItem> result, TestUnit testUnit, bool includeChildUnits)
    {
        if (!_unitTreeController.CanViewTestUnit(testUnit))
        {
            return;
        }

        foreach (var testCase in testUnit.ChildTestCases.OrderBy(x => x))
        {
            if (!_caseTreeController.CanViewTestCase(testCase))
            {
                continue;
            }

            result.AddRange(CreateForCase(testCase, includeFolderPath: true));
        }

        if (!includeChildUnits)
        {
            return;
        }

        foreach (TestUnit child in testUnit.ChildTestUnits.OrderBy(x => x))
        {
            AddVisibleAttachmentZipItems(result, child, includeChildUnits);
        }
    }

    private static TestLibraryAttachmentZipItem CreateAttachmentZipItem(SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment attachment, IReadOnlyCollection<string> folderSegments)
    {
        FileInfo filePath = attachment.FilePath;

        if (filePath == null || !filePath.Exists)
        {
            return null;
        }

        return new TestLibraryAttachmentZipItem(attachment, filePath, folderSegments);
    }

    /// <summary>
    /// Builds the path from the root unit down to the case, inserting each parent at the front, so
    /// units A &gt; B give [A, B, case]. A null unit title falls back to a name with the unit ID. A
    /// blank case title gives a name with the case ID, otherwise 'ID - title', e.g. '42 - Login'.
    /// </summary>
    private static List<string> CreateAttachmentFolderSegments(TestCase testCase)
    {
        List<string> result = new();

        TestUnit currentUnit = testCase.TestUnit;

        while (!SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(currentUnit))
        {
            result.Insert(0, currentUnit.TitleIntelligent ?? $"Testeinheit {currentUnit.ID}");
            currentUnit = currentUnit.Parent;
        }

        string testCaseTitle = testCase.TitleIntelligent;

        result.Add(string.IsNullOrWhiteSpace(testCaseTitle)
            ? $"Testfall {testCase.ID}"
            : $"{testCase.ID} - {testCaseTitle}");

        return result;
    }

    /// <summary>
    /// Sanitizes the file name and each folder segment, then inserts ' (2)', ' (3)' and so on
    /// before the extension until the path is new. For example, a second 'report.pdf' in 'A/B'
    /// becomes 'A/B/report (2).pdf'.
    /// </summary>
    private static string CreateUniqueAttachmentZipEntryPath(
        IReadOnlyCollection<string> folderSegments,
        string rawFileName,
        int attachmentId,
        HashSet<string> usedEntryNames)
    {
        // GetFileName strips any directory part from the stored name. An empty result falls back
        // to a name built from the attachment ID.
        string safeFileName = MakeSafeZipPathSegment(Path.GetFileName(rawFileName ?? string.Empty));

        if (string.IsNullOrWhiteSpace(safeFileName))
        {
            safeFileName = $"anhang-{attachmentId}";
        }

        string extension = Path.GetExtension(safeFileName);
        string fileNameWithoutExtension = !string.IsNullOrWhiteSpace(extension)
            ? safeFileName[..^extension.Length]
            : safeFileName;

        // Keeps a stem for a name that is all extension, so numbered duplicates still read
        // sensibly.
        if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
        {
            fileNameWithoutExtension = $"anhang-{attachmentId}";
        }

        // Segments that sanitize to empty are left out rather than producing empty folder levels.
        string safeFolderPath = string.Join(
            "/",
            folderSegments
                .Select(MakeSafeZipPathSegment)
                .Where(x => !string.IsNullOrWhiteSpace(x)));

        string currentFileName = safeFileName;
        string currentEntryPath = string.IsNullOrWhiteSpace(safeFolderPath)
            ? currentFileName
            : safeFolderPath + "/" + currentFileName;

        int duplicateIndex = 2;

        // Add returns false for a path already used, which drives the numbering; the chosen path
        // is recorded in the same call.
        while (!usedEntryNames.Add(currentEntryPath))
        {
            currentFileName = $"{fileNameWithoutExtension} ({duplicateIndex}){extension}";

            currentEntryPath = string.IsNullOrWhiteSpace(safeFolderPath)
                ? currentFileName
                : safeFolderPath + "/" + currentFileName;

            duplicateIndex++;
        }

        return currentEntryPath;
    }

    /// <summary>
    /// Replaces control characters and characters invalid in file names on the current platform
    /// with '-', collapses runs of '-' and trims spaces, dashes and dots from both ends. Because
    /// '/' is invalid, 'a//b.' becomes 'a--b.', then 'a-b.', then 'a-b', so a segment cannot add
    /// folder levels. Returns empty when nothing is left.
    /// </summary>
    private static string MakeSafeZipPathSegment(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        HashSet<char> invalidChars = Path.GetInvalidFileNameChars().ToHashSet();

        StringBuilder builder = new(value.Trim());

        for (int index = 0; index < builder.Length; index++)
        {
            if (invalidChars.Contains(builder[index]) || char.IsControl(builder[index]))
            {
                builder[index] = '-';
            }
        }

        string safeValue = builder.ToString();

        while (safeValue.Contains("--", StringComparison.Ordinal))
        {
            safeValue = safeValue.Replace("--", "-", StringComparison.Ordinal);
        }

        safeValue = safeValue.Trim(' ', '-', '.');

        return string.IsNullOrWhiteSpace(safeValue)
            ? string.Empty
            : safeValue;
    }
}
