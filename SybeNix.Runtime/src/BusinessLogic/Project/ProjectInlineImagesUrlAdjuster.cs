using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.Helpers;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using ZetaHtmlEditControl.Code.Html;
using ZetaLongPaths;
using SybeNix.Runtime.Code.BusinessObjects.TestVariants;


namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed class ProjectInlineImagesUrlAdjuster
    {
        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public ProjectInlineImagesUrlAdjuster(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project)
        {
            _project = project;
        }

        public void AdjustImageUrls()
        {
            // Counts stored items, not rewritten links, so an item with several rewritten links or
            // fields adds one.
            int adjustCount = 0;

            foreach (Code.BusinessObjects.TestPlansAndRuns.TestContainers.TestContainer item in _project.TestContainerManager.GetAllTestContainersDeepFlat())
            {
                // Reset for each item, because adjustUrl only ever sets it to true and never back
                // to false.
                bool any = false;
                // The description is always written back, even when unchanged, but Store runs only
                // when a link was rewritten.
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (Code.BusinessObjects.TestPlansAndRuns.TestPlans.TestPlan item in _project.TestPlanManager.GetAllTestPlansDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (Code.BusinessObjects.TestPlansAndRuns.TestEnvironments.TestEnvironment item in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (Code.BusinessObjects.TestPlansAndRuns.TestRuns.TestRun item in _project.TestRunManager.GetAllTestRunsDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (PlannedTestCase item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (PlannedTestUnit item in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (PlannedTestCaseResultItem item in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (PlannedTestCaseVariant item in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                // One flag spans all three description fields, so a change in any of them leads to
                // a single Store and a single count for the variant.
                bool any = false;
                item.TestCasePrerequisitesDescription = adjustUrl(ref any, item.GetTestCasePrerequisitesDescription(false));
                item.TestCaseTestStepsDescription = adjustUrl(ref any, item.GetTestCaseTestStepsDescription(false));
                item.TestCaseExpectedResultsDescription = adjustUrl(ref any, item.GetTestCaseExpectedResultsDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            foreach (TestUnit item in _project.TestUnitManager.GetAllTestUnits())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }
        
            foreach (TestCase item in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                bool any = false;
                item.Description = adjustUrl(ref any, item.GetDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }
        
            foreach (TestCaseVariant item in _project.TestCaseManager.GetAllTestCaseVariants())
            {
                bool any = false;
                item.PrerequisitesDescription = adjustUrl(ref any, item.GetPrerequisitesDescription(false));
                item.TestStepsDescription = adjustUrl(ref any, item.GetTestStepsDescription(false));
                item.ExpectedResultsDescription = adjustUrl(ref any, item.GetExpectedResultsDescription(false));
                if(any)
                {
                    item.Store();
                    ++adjustCount;
                }
            }

            // Copying runs only when at least one item was stored. Each call pairs a non-planned
            // type's image folder with the folder of its planned counterpart, read from freshly
            // created instances of both types.
            if (adjustCount > 0)
            {
                checkCopyImages(new TestCaseVariant().RelativeHtmlEditorInlineImagesFolderPath, new PlannedTestCaseVariant().RelativeHtmlEditorInlineImagesFolderPath);
                checkCopyImages(new TestCase().RelativeHtmlEditorInlineImagesFolderPath, new PlannedTestCase().RelativeHtmlEditorInlineImagesFolderPath);
                checkCopyImages(new TestUnit().RelativeHtmlEditorInlineImagesFolderPath, new PlannedTestUnit().RelativeHtmlEditorInlineImagesFolderPath);
            }

            // Logged even when the count is zero.
            LogCentral.Current.LogInfo(string.Format("Adjusted inline image URLs in {0} elements.", adjustCount));
        }

        /// <summary>
        /// Copies the files directly inside the source folder, not its subfolders, into the
        /// destination folder; both folders are resolved under the project's inline image base
        /// folder. A missing source folder ends the call quietly. A file already present at the
        /// destination is left untouched, so a second run copies nothing already there.
        /// </summary>
        private void checkCopyImages(string sourceRelFolderPath, string destinationRelFolderPath)
        {
            string imageBaseFolder = _project.HtmlEditorInlineImagesBaseFolderPath.FullName;

            string sourceFolder = PathHelper.Combine(imageBaseFolder, sourceRelFolderPath);
            string destFolder = PathHelper.Combine(imageBaseFolder, destinationRelFolderPath);
            if (!Directory.Exists(sourceFolder))
            {
                return;
            }

            string[] filePaths = Directory.GetFiles(sourceFolder);
            foreach (string filePath in filePaths)
            {
                string destPath = PathHelper.Combine(destFolder, Path.GetFileName(filePath));
                if (!File.Exists(destPath))
                {
                    SafeFileOperations.SafeCopyFile(filePath, destPath, true);
                }
            }
        }


        private static string adjustUrl(ref bool any, string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("<img", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                return text;
            }

            // Group 1 captures the source value between the quotes. The lazy quantifiers stop at
            // the nearest src and closing quote, and Singleline lets a tag span several lines.
            MatchCollection matches = Regex.Matches(text, @"<img.*?src\s*=\s*['""](.*?)['""]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (matches.Count > 0)
            {
                foreach (Match match in matches)
                {
                    string url = match.Groups[1].Value;

                    if (url.StartsWith("file://") && (url.IndexOf("HtmlImages", StringComparison.InvariantCultureIgnoreCase) >= 0))
                    {
                        int index = url.LastIndexOf('/');

                        // Skips a URL that ends in a slash, which would otherwise leave an empty
                        // file name.
                        if (index >= 0 && index < (url.Length - 1))
                        {
                            string fileName = url.Substring(index + 1);
                            string newUrl = PathHelper.CombineVirtual(HtmlImageHelper.ImagesFolderPathPlaceHolder, fileName);
                            // Replace works on the whole text, so a URL used by several tags is
                            // rewritten everywhere in one pass.
                            text = text.Replace(url, newUrl);
                            any = true;
                        }
                    }
                }

                return text;
            }

            return text;
        }
    }
}
