/*
 * Rewrites image links in the HTML description texts of test containers, plans, environments,
 * runs, planned items, test units, test cases and variants. Local file or localhost image sources,
 * and GetInlineImage attachment links, are changed to point at the images-folder placeholder.
 * AdjustImageUrls walks each collection from the project's managers and passes each description
 * through adjustUrl. It stores an element only when one of its URLs changed, using one changed
 * flag per element across all of its fields. After all elements are done, and only if something
 * changed, checkCopyImages copies missing image files from the test case variant, test case and
 * test unit folders into those of their planned counterparts.
 */
#nullable disable
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaHtmlEditControl.Code.Html;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects;

/// <summary>
/// Adjusts URLs to inline images in those elements that provide HTML editors (descriptions).
/// Also copies images from the inline images folders of test case variants, test cases
/// and test units to those of their planned counterparts.
/// </summary>
public sealed class ProjectInlineImagesUrlAdjuster
{
    #region Private Fields

    /// <summary>
    /// Source of the element managers that are walked and of the base folder that the image copy
    /// works in.
    /// </summary>
    private readonly Project _project;

    #endregion

    #region Constructor

    public ProjectInlineImagesUrlAdjuster(Project project)
    {
        _project = project;
    }

    #endregion
        
    #region public methods

      /// <summary>
      /// Runs through the entire project and ensures that all URLs to inline images
      /// are image URLs.
      /// Also checks if images are there in all images folders and copies them if
      /// missing.
      /// </summary>
      public void AdjustImageUrls()
    {
        // Counts stored elements, not individual URLs, so an element with several rewritten fields
        // adds one.
        var foundSomething = 0;
        // The one mode passed to every description getter below.
        var descriptionMode = ImageExpandMode.None;
        foreach (var element in _project.TestContainerManager.GetAllTestContainersDeepFlat())
        {
            // Reset for each element; adjustUrl only ever sets it to true, so it records whether
            // any field of this element changed.
            var isChanged = false;
            // The property is always reassigned, but adjustUrl returns the text unchanged when
            // nothing matched, so only the Store below depends on isChanged.
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                // Persisting only changed elements avoids writing back elements that adjustUrl
                // left untouched.
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestPlanManager.GetAllTestPlansDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged, element.GetDescription(
                descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestRunManager.GetAllTestRunsDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
        {
            // The three fields share one flag, so a change in any of them makes the element be
            // stored once.
            var isChanged = false;
            element.TestCasePrerequisitesDescription =
                adjustUrl(ref isChanged,
                    element.GetTestCasePrerequisitesDescription(descriptionMode));
            element.TestCaseTestStepsDescription = adjustUrl(ref isChanged,
                element.GetTestCaseTestStepsDescription(descriptionMode));
            element.TestCaseExpectedResultsDescription = adjustUrl(ref isChanged,
                element.GetTestCaseExpectedResultsDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestUnitManager.GetAllTestUnits())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestCaseManager.GetAllTestCasesDeepFlat())
        {
            var isChanged = false;
            element.Description = adjustUrl(ref isChanged,
                element.GetDescription(descriptionMode));
            // The internal fields are read directly from their properties rather than through a
            // mode-taking getter.
            element.InternalDescription = adjustUrl(ref isChanged,
                element.InternalDescription);
            element.InternalDescriptionRaw = adjustUrl(ref isChanged,
                element.InternalDescriptionRaw);
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        foreach (var element in _project.TestCaseManager.GetAllTestCaseVariants())
        {
            var isChanged = false;
            element.PrerequisitesDescription =
                adjustUrl(ref isChanged,
                    element.GetPrerequisitesDescription(descriptionMode));
            element.TestStepsDescription = adjustUrl(ref isChanged,
                element.GetTestStepsDescription(descriptionMode));
            element.ExpectedResultsDescription = adjustUrl(ref isChanged,
                element.GetExpectedResultsDescription(descriptionMode));
            if (isChanged)
            {
                element.Store();
                foundSomething++;
            }
        }
        // Copying runs after all elements are stored and is skipped entirely when no URL was
        // rewritten.
        if (foundSomething > 0)
        {
            // Fresh instances are created only to read their relative inline-image folder paths.
            checkCopyImages(
                new TestCaseVariant().RelativeHtmlEditorInlineImagesFolderPath,
                new PlannedTestCaseVariant().RelativeHtmlEditorInlineImagesFolderPath);
            checkCopyImages(
                new TestCase().RelativeHtmlEditorInlineImagesFolderPath,
                new PlannedTestCase().RelativeHtmlEditorInlineImagesFolderPath);
            checkCopyImages(
                new TestUnit().RelativeHtmlEditorInlineImagesFolderPath,
                new PlannedTestUnit().RelativeHtmlEditorInlineImagesFolderPath);
        }
        // Logged even when the count is zero.
        LogCentral.Current.LogInfo($"Adjusted inline image URLs in {foundSomething} elements.");
    }

    #endregion

    #region private methods

    /// <summary>
    /// Copies all files in sourceRelFolderPath to destinationRelFolderPath unless the
    /// destination file already exists.
    /// </summary>
    private void checkCopyImages(string sourceRelFolderPath, string destinationRelFolderPath)
    {
        // Both relative folder paths are resolved against this same base folder.
        var baseFolderPath = _project.HtmlEditorInlineImagesBaseFolderPath.FullName;
        var sourceFolderPath = ZspPathHelper.Combine(baseFolderPath,
            sourceRelFolderPath);
        var destinationFolderPath = ZspPathHelper.Combine(baseFolderPath,
            destinationRelFolderPath);
        // A missing source folder has nothing to copy; GetFiles lists only top-level files.
        if (!System.IO.Directory.Exists(sourceFolderPath))
        {
            return;
        }
        var files = System.IO.Directory.GetFiles(sourceFolderPath);
        foreach (var file in files)
        {
            var destFilePath = ZspPathHelper.Combine(destinationFolderPath,
                System.IO.Path.GetFileName(file));
            // Files already at the destination are never overwritten, so existing planned-side
            // images are kept as they are.
            if (!System.IO.File.Exists(destFilePath))
            {
                ZspSafeFileOperations.SafeCopyFile(file, destFilePath,
                    true);
            }
        }
    }

    /// <summary>
    /// Changes all local image URLs in text that point to image folders "HtmlImages"
    /// or "_folder", as well as all "Attachment/GetInlineImage" URLs, to
    /// <see cref="HtmlImageHelper.ImagesFolderPathPlaceHolder"/> and sets any = true.
    /// </summary>
    /// <param name="any">
    /// Set to true if any changes were made.
    /// </param>
    /// <returns>
    /// Adjusted text if any of the URLs were changed, otherwise text unmodified.
    /// </returns>
    private static string adjustUrl(ref bool any, string text)
    {
        // Fast exit for null, empty or tag-free text, which is returned as it came in.
        if (string.IsNullOrEmpty(text) || !text.ContainsNoCase("<img"))
        {
            return text;
        }
        // Group 1 captures the src value between quotes; the lazy quantifiers stop at the first
        // src after each img, and Singleline lets a tag span line breaks.
        var matches = Regex.Matches(text,
            @"<img.*?src\s*=\s*['""](.*?)['""]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (matches.Count > 0)
        {
            foreach (Match match in matches)
            {
                var value = match.Groups[1].Value;
                // Only local sources are considered here; these are case-sensitive prefix checks
                // on the raw src value.
                if (value.StartsWith("file://") ||
                    value.StartsWith("http://localhost:") ||
                    value.StartsWith("http://127.0.0.1:"))
                {
                    // replace all up to the last / with the placeholder
                    if (value.ContainsNoCase("HtmlImages") ||
                        value.ContainsNoCase("_folder"))
                    {
                        var lastSlash = value.LastIndexOf('/');
                        if (lastSlash >= 0 && lastSlash < value.Length - 1)
                        {
                            var suffix = value[(lastSlash + 1)..];
                            var newUrl =
                                ZspPathHelper.CombineVirtual(HtmlImageHelper.ImagesFolderPathPlaceHolder,
                                    suffix);
                            // Replace acts on the whole text, so every occurrence of this URL is
                            // rewritten at once. A later match with the same value then finds
                            // nothing left to replace but still sets any.
                            text = text.Replace(value, newUrl);
                            any = true;
                        }
                    }
                }
                // Checked independently of the local-URL branch, so a value is tested against both
                // rules.
                if (value.ContainsNoCase("Attachment/GetInlineImage"))
                {
                    // cut off everything up to and including 
                    // Attachment/GetInlineImage?id=
                    // and then a GUID.
                    var pattern =
                        StringHelper.EscapeRXPattern(@"Attachment/GetInlineImage?id=947234747743242");
                    // The text is escaped first so '?' and '/' match literally; the digit run is
                    // then turned into a class of hex digits and hyphens, with case ignored by the
                    // match below.
                    pattern = pattern.Replace(@"947234747743242",
                        @"[abcdef0123456789\-]+");
                    var anotherMatch =
                        Regex.Match(value, pattern, RegexOptions.IgnoreCase);
                    if (anotherMatch.Success)
                    {
                        // Keeps whatever follows the id. For example,
                        // "…/Attachment/GetInlineImage?id=ab-12/pic.png" matches up to "ab-12",
                        // leaving "/pic.png" to be joined onto the placeholder.
                        var suffix = value[(anotherMatch.Index +
                                            anotherMatch.Length)..];
                        var newUrl =
                            ZspPathHelper.CombineVirtual(HtmlImageHelper.ImagesFolderPathPlaceHolder, suffix);
                        text = text.Replace(value, newUrl);
                        any = true;
                    }
                }
            }
            return text;
        }
        return text;
    }

    #endregion
}
