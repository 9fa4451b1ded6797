/*
 * Builds the display model of one test run. GetTestRunModel copies the run's fields into a
 * TestRunModel, formatting each date both as "g" text (short date and time in the current culture)
 * and as relative "ago" text. It then walks every planned test case variant of the run, counts
 * variants per cumulated result name, and turns those counts into percentages with a color per
 * result. Finally it assembles DetailCollection, the caption, value and tooltip rows for the run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Code.AppHost;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Resources;
using SybeNix.WebMvcApplication.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    /// <summary>
    /// One detail row: Key is the localized caption, Value the visible text, and ToolTip the fuller
    /// text or null.
    /// </summary>
    public class TestRunDetailItemModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// Dates are held as preformatted strings, and each Date property has an Ago twin holding
    /// relative text.
    /// </summary>
    public class TestRunModel
    {
        public bool IsClosed { get; set; }

        public string UserModified
        {
            get;
            set;
        }

        public string DateModified
        {
            get;
            set;
        }

        public string UserCreated
        {
            get;
            set;
        }

        public string DateCreated
        {
            get;
            set;
        }

        public int TestCasesCount
        {
            get;
            set;
        }

        public string FullVisualParentPath
        {
            get;
            set;
        }

        /// <summary>
        /// The share of variants that have a result, as a percentage from 0 to 100.
        /// </summary>
        public double Progress { get; set; }

        public string FullVisualPath
        {
            get;
            set;
        }

        public string ElementName
        {
            get;
            set;
        }

        public string State { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DateStarted { get; set; }
        public string DateFinished { get; set; }

        public string TitleIntelligent { get; set; }
        public string ProjectName { get; set; }
        public int TestEnvironmentID { get; set; }
        public string CumulatedResultName { get; set; }

        public int ElementID
        {
            get;
            set;
        }

        public string DateCreatedAgo
        {
            get;
            set;
        }

        public string DateModifiedAgo
        {
            get;
            set;
        }

        public string DateStartedAgo { get; set; }
        public string DateFinishedAgo { get; set; }

        public List<TestRunProgressItemModel> ProgressCollection { get; set; }

        public List<TestRunDetailItemModel> DetailCollection
        {
            get;
            set;
        }
    }

    public static class TestRunModelCreator
    {
        /// <summary>
        /// Reads variants through the given ad hoc cache and looks up each result on the web host's
        /// current project, so it needs a current project to be set.
        /// </summary>
        public static TestRunModel GetTestRunModel(Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun, Runtime.Code.BusinessLogic.AdHocBusinessLogicCache cache)
        {
            // A finish date equal to DateTime.MinValue counts as not finished: both finish strings
            // stay null, and that later drops the FinishedAt detail row.
            var ret = new TestRunModel()
            {
                ElementID = testRun.ElementID,
                CumulatedResultName = testRun.CumulatedResultName,
                TestEnvironmentID = testRun.TestEnvironmentID,
                ProjectName = testRun.ProjectName,
                DateFinished = testRun.DateFinished == DateTime.MinValue ? null : testRun.DateFinished.ToString("g"),
                DateFinishedAgo = testRun.DateFinished == DateTime.MinValue ? null : testRun.DateFinished.FormatAgo(true),
                DateStarted = testRun.DateStarted.ToString("g"),
                DateStartedAgo = testRun.DateStarted.FormatAgo(true),
                Description = testRun.Description,
                Name = testRun.Name,
                Title = testRun.Title,
                State = testRun.State.GetDescription(),
                IsClosed = testRun.State == TestRunState.Closed,
                ElementName = testRun.ElementName,
                TitleIntelligent = testRun.TitleIntelligent,
                FullVisualPath = testRun.FullVisualPath,
                FullVisualParentPath = testRun.FullVisualParentPath,
            };

            // Gets every planned test case variant of the run as one flat list, whose Count is the
            // divisor for every percentage below.
            var testCaseResults = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation()
            {
                AdHocCache = cache,
                IgnoreTestRunCumulationSettings = false,
                ItemGetMethod = ItemGetMethod.CacheThenDb
            });

            var progressCollection = new List<TestRunProgressItemModel>();
            if (testCaseResults is not null)
            {
                foreach (var testCaseResult in testCaseResults)
                {
                    // Variants without a ResultItem go into no bucket but still count in the
                    // total, so they lower Progress.
                    if (testCaseResult?.ResultItem is not null)
                    {
                        // Groups variants by cumulated result name in order of first appearance.
                        // The first variant with a name adds a bucket with Count 1 and looks up
                        // its color once; later variants with that name only increment the count.
                        if (progressCollection.All(x => x.ResultName != testCaseResult.CumulatedResultName))
                        {
                            var result = Code.AppHost.WebHost.Current.CurrentProject.TestRunManager.GetTestResultByName(testCaseResult.CumulatedResultName);
                            // ColorTranslator.ToHtml gives an HTML color string, such as
                            // "#00FF00", or a name for named colors.
                            progressCollection.Add(new TestRunProgressItemModel()
                            {
                                ResultName = testCaseResult.CumulatedResultName,
                                HexColor = ColorTranslator.ToHtml(result.ChartColorInfo.NormalizedColor),
                                Count = 1
                            });
                        }
                        else
                        {
                            var item = progressCollection.First(x => x.ResultName == testCaseResult.CumulatedResultName);
                            item.Count++;
                        }
                    }
                }
            }

            // For example, 10 variants with 3 Passed and 1 Failed give (3 + 1) / 10 * 100 = 40.
            // Math.Max keeps the divisor at least 1, so an empty or null list yields 0 rather than
            // a division by zero.
            ret.Progress = ((double)progressCollection.Sum(x => x.Count) / Math.Max(testCaseResults?.Count ?? 1, 1)) * 100d;
            foreach (var item in progressCollection)
            {
                // Gives each bucket's share of all variants, so in the same example Passed gets 30
                // and Failed gets 10. A zero count leaves progressCollection empty, so this line
                // never runs with a zero divisor.
                item.Progress = ConvertHelper.ToDouble((object)item.Count, NumberStyles.Number | NumberStyles.AllowExponent) / ConvertHelper.ToDouble((object)(testCaseResults?.Count ?? 1), NumberStyles.Number | NumberStyles.AllowExponent) * 100d;
            }

            ret.ProgressCollection = progressCollection;
            // A null variant list is reported as 1 test case.
            ret.TestCasesCount = testCaseResults?.Count ?? 1;

            ret.DateModified = testRun.DateModified.ToString("g");
            ret.DateModifiedAgo = testRun.DateModified.FormatAgo(true);
            ret.UserModified = testRun.UserModified.NameIntelli;

            ret.DateCreated = testRun.DateCreated.ToString("g");
            ret.DateCreatedAgo = testRun.DateCreated.FormatAgo(true);
            ret.UserCreated = testRun.UserCreated.NameIntelli;

            // Rows are added in a fixed order: Started, Finished when present, amount of test
            // cases, Modified, then Created.
            ret.DetailCollection = new List<TestRunDetailItemModel>
            {
                new TestRunDetailItemModel
                {
                    Key = TestRunRes.StartedAt,
                    Value = ret.DateStartedAgo,
                    ToolTip = ret.DateStarted
                }
            };

            if (ret.DateFinished != null)
            {
                ret.DetailCollection.Add(new TestRunDetailItemModel
                {
                    Key = TestRunRes.FinishedAt,
                    Value = ret.DateFinishedAgo,
                    ToolTip = ret.DateFinished
                });
            }

            ret.DetailCollection.Add(new TestRunDetailItemModel
            {
                Key = TestRunRes.AmountOfTestCases,
                Value = ret.TestCasesCount.ToString(),
                ToolTip = null
            });

            // Value joins the relative time and user name with " / ", while the tooltip carries
            // the full "g" date.
            ret.DetailCollection.Add(new TestRunDetailItemModel
            {
                Key = TestRunRes.Modified,
                Value = $"{ret.DateModifiedAgo} / {ret.UserModified}",
                ToolTip = ret.DateModified
            });

            ret.DetailCollection.Add(new TestRunDetailItemModel()
            {
                Key = TestRunRes.Created,
                Value = $"{ret.DateCreatedAgo} / {ret.UserCreated}",
                ToolTip = ret.DateCreated
            });

            return ret;
        }
    }

    /// <summary>
    /// One result bucket: Count is the number of variants with that cumulated result, Progress is
    /// their percentage of all variants, and HexColor is the result's chart color.
    /// </summary>
    public class TestRunProgressItemModel
    {
        public string ResultName { get; set; }
        public string HexColor { get; set; }
        public int Count { get; set; }
        public double Progress { get; set;}
    }

    /// <summary>
    /// Carries no data of its own.
    /// </summary>
    public class TestRunListModel
    {
        public TestRunListModel()
        {
            
        }
    }

    /// <summary>
    /// A run's ID, name and title together with its test cases as TestCaseModel items.
    /// </summary>
    public class TestRunRunModel
    {
        public int ElementID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public IEnumerable<TestCaseModel> TestCases { get; set; }
    }
}
