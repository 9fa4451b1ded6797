/*
 * Removes inline image files that no stored HTML refers to and reports how many files and bytes
 * were deleted. DeleteAllUnused runs a test-case pass and then a requirement-chapter pass, both
 * filling the same ResultInfo. Each pass lists the files of an inline-image folder taken from the
 * first item that has one. A file counts as used when its name appears, case-insensitively, in a
 * relevant HTML text. Cancellation is checked per file, and files removed before a cancel stay
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.ThreadPooling;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public sealed class UnusedInlineImagesDeleter
    {
        private Project _project;

        public UnusedInlineImagesDeleter(Project project)
        {
            _project = project;
        }

        public sealed class ResultInfo
        {
            public int DeletedCount { get; set; }
            /// <summary>
            /// Sum of the deleted files' lengths in bytes, each read just before its file is
            /// deleted.
            /// </summary>
            public long DeletedSizeSum { get; set; }
        }

        public ResultInfo DeleteAllUnused(Cancelable cancelable = null)
        {
            ResultInfo result = new ResultInfo();
            deleteUnusedImagesTestCase(result, cancelable);
            deleteUnusedImagesRequirementChapter(result, cancelable);
            return result;
        }

        private void deleteUnusedImagesTestCase(ResultInfo result, Cancelable cancelable)
        {
            TestCaseCollection testCases = _project.TestCaseManager.GetAllTestCasesDeepFlat();
            if (testCases.Any())
            {
                HashSet<string> usedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                List<string> reusableCaseBodyCodes = new List<string>();
                // Reusable step HTML from these tables, when they exist, also counts as
                // referencing a test-case image. Each row's StepsHtml and ExpectedHtml are joined
                // into one string.
                foreach (var type in new[] { "ReusableTestStepRevisions", "ReusableTestStepSections" })
                {
                    if (_project.DataQuerier.ContainsTable(type))
                    {
                        DataTable tblReusedCaseBodies1 =
                            _project.DataQuerier.ExecuteTable(
                                $"SELECT [StepsHtml],[ExpectedHtml] FROM [{type}]");
                        if (tblReusedCaseBodies1 != null)
                        {
                            foreach (DataRow row in tblReusedCaseBodies1.Rows)
                            {
                                reusableCaseBodyCodes.Add(
                                    // ReSharper disable once AssignNullToNotNullAttribute
                                    Convert.ToString(row["StepsHtml"]) +
                                    // ReSharper disable once AssignNullToNotNullAttribute
                                    Convert.ToString(row["ExpectedHtml"])
                                    );
                            }
                        }
                    }
                }

                HashSet<string> notUsedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Only the first test case's folder is listed, and every test case's description
                // is then checked against those files.
                var filesAtTestCases = testCases.First().HtmlEditorInlineImagesFolderPath.GetFiles();
                foreach (var file in filesAtTestCases)
                {
                    CancelHelper.CheckThrowCancel(cancelable);
                    if (
                        reusableCaseBodyCodes.Any(text => isUsed(text, file)) ||
                        testCases.Any(testCase => isUsed(testCase.Description, file))
                    )
                    {
                        usedFiles.Add(file.FullName);
                        // Once any source references a file, usedFiles wins over notUsedFiles, and
                        // notUsedFiles only receives files not already marked used.
                        notUsedFiles.Remove(file.FullName);
                    }
                    else if (usedFiles.Contains(file.FullName) == false)
                    {
                        notUsedFiles.Add(file.FullName);
                    }
                }

                filesAtTestCases = null;

                foreach (var testCase in testCases)
                {
                    SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariantCollection variants = testCase.Variants;
                    if (variants.Any())
                    {
                        if (filesAtTestCases == null)
                        {
                            // The file list comes from the first test case that has variants and
                            // is reused for all later test cases.
                            filesAtTestCases = variants.First().HtmlEditorInlineImagesFolderPath.GetFiles();
                        }

                        foreach (var file in filesAtTestCases)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);
                            // Only this test case's own variants are searched. Suppose a.png is
                            // referenced only by test case 2: test case 1's loop adds it to
                            // notUsedFiles, and test case 2's loop then moves it to usedFiles, so
                            // it is kept.
                            if (variants.Any(variant =>
                                    isUsed(variant.PrerequisitesDescription, file) ||
                                    isUsed(variant.TestStepsDescription, file) ||
                                    isUsed(variant.ExpectedResultsDescription, file)
                            ))
                            {
                                usedFiles.Add(file.FullName);
                                notUsedFiles.Remove(file.FullName);
                            }
                            else if (usedFiles.Contains(file.FullName) == false)
                            {
                                notUsedFiles.Add(file.FullName);
                            }
                        }
                    }
                }

                // Deletion waits until both the description and variant checks are done, and the
                // candidates are filtered again against usedFiles.
                var filesToBeDeleted = notUsedFiles.Where(f => !usedFiles.Contains(f)).ToArray();

                foreach (var file in filesToBeDeleted)
                {
                    deleteFile(file, result);
                }

                filesAtTestCases = null;

                foreach (var testCase in testCases)
                {
                    // Attribute images are deleted only when no test case's attributes reference
                    // them.
                    AttributeCollection attributes = ((IAttributeAware)testCase).Attributes;
                    if (attributes.Any())
                    {
                        if (filesAtTestCases == null)
                        {
                            // Attribute images are listed once from the first test case with
                            // attributes. This pass decides by attribute values alone and does not
                            // consult usedFiles.
                            filesAtTestCases = attributes.First().HtmlEditorInlineImagesFolderPath.GetFiles();
                        }

                        // The same file list is rescanned for every test case that has attributes.
                        // deleteFile's existence check keeps a file that is already deleted from
                        // being counted twice.
                        foreach (var file in filesAtTestCases)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);
                            if (testCases.Any(other => ((IAttributeAware)other).Attributes.Any(attribute => isUsed(attribute.Value, file))) == false)
                            {
                                deleteFile(file.FullName, result);
                            }
                        }
                    }
                }
            }
        }

        private void deleteUnusedImagesRequirementChapter(ResultInfo result, Cancelable cancelable)
        {
            var chapters = _project.RequirementsManager.GetAllReqChaptersDeepFlat();
            if (chapters.Any())
            {
                var filesAtTestCases =
                    chapters.First().HtmlEditorInlineImagesFolderPath.GetFiles();
                foreach (var file in filesAtTestCases)
                {
                    CancelHelper.CheckThrowCancel(cancelable);
                    // Chapter descriptions use a single pass, so a file is deleted as soon as no
                    // chapter description names it.
                    if (chapters.Any(testCase => isUsed(testCase.Description, file)) == false)
                    {
                        deleteFile(file.FullName, result);
                    }
                }

                filesAtTestCases = null;

                foreach (var chapter in chapters)
                {
                    AttributeCollection attributes = ((IAttributeAware)chapter).Attributes;
                    if (attributes.Any())
                    {
                        if (filesAtTestCases == null)
                        {
                            filesAtTestCases = attributes.First().HtmlEditorInlineImagesFolderPath.GetFiles();
                        }

                        foreach (var file in filesAtTestCases)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);
                            if (chapters.Any(other => ((IAttributeAware)other).Attributes.Any(attribute => isUsed(attribute.Value, file))) == false)
                            {
                                deleteFile(file.FullName, result);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by file name only, as a substring, so "1.png" counts as used by HTML containing
        /// "11.png". Null or blank HTML never marks a file as used.
        /// </summary>
        private static bool isUsed(string html, FileSystemInfo file)
        {
            return string.IsNullOrWhiteSpace(html) == false && html.ContainsNoCase(file.Name);
        }

        private static void deleteFile(string file, ResultInfo result)
        {
            var fileInfo = new FileInfo(file);
            // Files already gone, for example removed by an earlier attribute scan, are skipped
            // without being counted.
            if (fileInfo.Exists)
            {
                // The length is captured before the file is removed, so its size can still be
                // added to the result.
                long fileSize = fileInfo.Length;
                fileInfo.Delete();
                result.DeletedCount++;
                result.DeletedSizeSum += fileSize;
            }
        }
    }
}
