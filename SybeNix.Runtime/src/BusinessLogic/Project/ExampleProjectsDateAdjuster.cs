/*
 * Moves the dates stored in the bundled example projects forward so their data looks recent.
 * AdjustDates builds a path for each of four fixed folder names under the host's projects folder
 * and skips any folder that does not exist. Each project found is loaded with open checks answered
 * automatically, upgraded if its database needs it, and then rewritten table by table. Date
 * columns are shifted by coreAdjustDate, and dates written inside TestRuns names are found by
 * parsing in two cultures and replaced with their shifted values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ZetaLongPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    using Project = SybeNix.Runtime.Code.BusinessObjects.Projects.Project;

    public sealed class
        ExampleProjectsDateAdjuster
    {
        private readonly Host _host;

        /// <summary>
        /// Folder names under the host's projects folder. A name with no matching folder is
        /// ignored.
        /// </summary>
        private static readonly string[]
            ProjectNames = new[]
            {
                "Example-DE", "Example-EN",
                "Example-Blank-DE", "Example-Blank-EN"
            };

        public
            ExampleProjectsDateAdjuster
            (Host host)
        {
            this._host = host;
        }

        public void
            AdjustDates()
        {
            foreach (string projectFolderPath in
                from projectName in ProjectNames
                let baseFolder = this._host.ProjectsFolder
                select ZlpPathHelper.Combine(baseFolder.FullName, projectName))
            {
                if (ZlpIOHelper.DirectoryExists(projectFolderPath))
                {
                    processProject(projectFolderPath);
                }
            }
        }

        /// <summary>
        /// The upgrade runs before the rewrite, so the listed tables and columns are read in the
        /// upgraded schema.
        /// </summary>
        private static void
            processProject
            (string projectFolderPath)
        {
            Project project = loadProject(projectFolderPath);
            checkConvertProject(project);
            doProcessProject(project);
        }

        /// <summary>
        /// Each call opens its own updater on one table. A listed column that is missing from a
        /// table makes the DataRow indexer throw an ArgumentException, which stops every update
        /// after it.
        /// </summary>
        private static void
            doProcessProject
            (Project project)
        {
            // Dates inside run names are rewritten before the date columns, through text parsing
            // instead of typed values.
            updateTextFields(project, "TestRuns", new[] { "Name" });
            updateDateFields(project, "Attachments",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "Attributes",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "BugTrackerItems",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "ChangeLog",
                             new[] { "DateOfOperation" });
            updateDateFields(project, "ConfiguredFilters",
                             new[] { "DateCreated" });
            updateDateFields(project, "ConfiguredReportParameters",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "ConfiguredReports",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "KeepAlives",
                             new[] { "LastDate" });
            updateDateFields(project, "Locks",
                             new[] { "LockDate" });
            updateDateFields(project, "ObjectPermissions",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "PersistentCache",
                             new[]
                             { "DateCreated", "DateModified", "ValueDateTime" });
            updateDateFields(project, "PrecalculatedValues",
                             new[]
                             { "DateCreated", "DateModified", "ValueDateTime" });
            updateDateFields(project, "RunnableTestCaseResultItemDetails",
                             new[]
                             {
                                 "DateCreated", "DateModified", "DateStarted",
                                 "DateFinished"
                             });
            updateDateFields(project, "RunnableTestCaseResultItems",
                             new[]
                             {
                                 "DateCreated", "DateModified", "DateStarted",
                                 "DateFinished"
                             });
            updateDateFields(project, "RunnableTestCases",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "RunnableTestCaseVariants",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "RunnableTestCaseVariantValues",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "RunnableTestSuits",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "Settings",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestCaseReviewHistory",
                             new[] { "ReviewDate" });
            updateDateFields(project, "TestCases",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestCaseVariants",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestCaseVariantValues",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestContainers",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestEnvironments",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestPlans",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestResults",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestRuns",
                             new[]
                             {
                                 "DateStarted", "DateFinished", "DateCreated",
                                 "DateModified"
                             });
            updateDateFields(project, "TestSuits",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestVariantPresets",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestVariantPresetValues",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestVariants",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "TestVariantValues",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "UserGroups",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "UserMemberships",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "UserNotifications",
                             new[] { "DateCreated", "DateModified" });
            updateDateFields(project, "Users",
                             new[] { "DateCreated", "DateModified" });
        }

        /// <summary>
        /// Opens the whole table and adjusts each listed column on every row. Only values later
        /// than DateTime.MinValue are touched. The table name is inserted directly into the SQL
        /// text, and only the constant names above are passed here.
        /// </summary>
        private static void
            updateDateFields
            (Project project, string tableName, string[] columnNames)
        {
            using (IAdoNetUpdater updater = project.DataQuerier.CreateUpdater())
            {
                updater.Open(String.Format("SELECT * FROM {0}", tableName));
                foreach (System.Data.DataRow row in updater.Rows)
                {
                    bool changed = false;
                    foreach (string columnName in columnNames)
                    {
                        DateTime date =
                            DBHelper.ReadFieldDateTime(row[columnName]);
                        if (date > DateTime.MinValue)
                        {
                            date = coreAdjustDate(date);
                            row[columnName] = DBHelper.WriteField(date);
                            changed = true;
                        }
                    }
                    // Rows whose dates were all at DateTime.MinValue are not written back.
                    if (changed)
                    {
                        updater.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Moves a past date into the current year, and then into the current month if it is still
        /// before now; day and time are kept. A date from an earlier year in an earlier month ends
        /// up this month. If its day is after today, it lands a few days ahead of now. A past date
        /// whose month is later than the current one stays in this year, months ahead. Dates
        /// already in the future are returned unchanged. AddYears and AddMonths clamp the day, so
        /// the 31st moved into a 30-day month becomes the 30th.
        /// </summary>
        private static DateTime
            coreAdjustDate
            (DateTime date)
        {
            var result = date;
            if (result < DateTime.Now)
            {
                result = result.AddYears(DateTime.Now.Year - result.Year);
            }
            if (result < DateTime.Now)
            {
                result = result.AddMonths(DateTime.Now.Month - result.Month);
            }
            return result;
        }

        /// <summary>
        /// For each row and column, scans the text once in de-DE and once in en-US. Each
        /// space-separated token that parses as a date in that culture is shifted and written back
        /// in the same culture's short date pattern.
        /// </summary>
        private static void
            updateTextFields
            (Project project, string tableName, string[] columnNames)
        {
            // we currently have two possible locales: German or English

            using (IAdoNetUpdater updater = project.DataQuerier.CreateUpdater())
            {
                updater.Open(String.Format("SELECT * FROM {0}", tableName));

                foreach (System.Data.DataRow row in updater.Rows)
                {
                    bool changed = false;
                    foreach (string columnName in columnNames)
                    {
                        foreach (
                            CultureInfo culture in
                                new[]
                                {
                                    CultureInfo.CreateSpecificCulture(
                                        "de-DE"),
                                    CultureInfo.CreateSpecificCulture("en-US")
                                })
                        {
                            // The field is read again for each culture, so the en-US pass sees the
                            // text the de-DE pass has already rewritten.
                            string text =
                                DBHelper.ReadFieldString(row[columnName]);
                            if (!String.IsNullOrWhiteSpace(text))
                            {
                                // A dotted day.month.year token matches only in the de-DE pass,
                                // and a slash month/day/year token only in en-US.
                                DateParseInfo[] dates = extractDates(culture,
                                                                     text);
                                foreach (DateParseInfo dateParseInfo in dates)
                                {
                                    // DateParseInfo is a class, so changing Parsed here changes
                                    // the same objects that replaceDates later reads.
                                    dateParseInfo.Parsed = coreAdjustDate(
                                        dateParseInfo.Parsed);
                                }
                                string newDateString = text;
                                replaceDates(culture, ref newDateString, dates);
                                // The row is marked changed only when a replacement actually
                                // changed the text.
                                if (newDateString != text)
                                {
                                    row[columnName] =
                                        DBHelper.WriteField(newDateString);
                                    changed = true;
                                }
                            }
                        }
                    }
                    if (changed)
                    {
                        updater.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every occurrence of each original token, so a date that appears twice is
        /// rewritten twice. The output always uses the short date pattern "d", so any time part of
        /// a "g" match is dropped.
        /// </summary>
        private static
            void replaceDates
                (IFormatProvider culture, ref string newDateString,
                 IEnumerable<DateParseInfo> dates)
        {
            newDateString =
                dates.Aggregate(newDateString, (current, date) =>
                                current.Replace(
                                    (date.Original),
                                    (date.Parsed.ToString("d", culture)))
                    );
        }

        /// <summary>
        /// Splits only on single spaces and trims each token. A date with punctuation attached,
        /// such as a trailing comma, fails the exact parse and is left as it is. Empty tokens from
        /// double spaces simply fail to parse.
        /// </summary>
        private static DateParseInfo[] extractDates
            (IFormatProvider culture, string dateString)
        {
            var result = new List<DateParseInfo>();
            var separatedStrings =
                dateString.Split(new[]
                {
                    ' '
                });
            foreach (string date in separatedStrings)
            {
                DateTime parsedDate;
                if (DateTime.TryParseExact(date.Trim(),
                                           new[] { "g", "d", "D" }, culture,
                                           DateTimeStyles.None,
                                           out parsedDate))
                {
                    var item = new DateParseInfo()
                    {
                        Original = date.Trim(),
                        Parsed = parsedDate
                    };
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Pairs the exact substring found in the text with its parsed value. Parsed is replaced
        /// after adjustment.
        /// </summary>
        private class DateParseInfo
        {
            public string Original { get; set; }
            public DateTime Parsed { get; set; }
        }

        /// <summary>
        /// The CheckOpen handler is attached before Load, so it is already in place for any open
        /// check that the load raises.
        /// </summary>
        private static Project loadProject(string projectFolderPath)
        {
            Project project = new Project();
            project.Initialize();
            project.CheckOpen +=
                new EventHandler<ProjectCheckOpenEventArgs>(
                    (sender, args) =>
                    {
                        args.Success = true; // continue without asking when converting the database
                        return;
                    }
                    );
            project.Load(new DirectoryInfo(projectFolderPath));
            return project;
        }

        /// <summary>
        /// Upgrades the database only when the converter reports that this is needed, then stores
        /// the project settings. The converter is disposed in both cases.
        /// </summary>
        private static void checkConvertProject(Project project)
        {
            using (
                ProjectUpgradeConverter upgradeConverter =
                    new ProjectUpgradeConverter(project, false))
            {
                if (upgradeConverter.NeedUpgradeDatabase)
                {
                    upgradeConverter.UpgradeDatabase();
                    project.Settings.Store();
                }
            }
        }
    }
}
