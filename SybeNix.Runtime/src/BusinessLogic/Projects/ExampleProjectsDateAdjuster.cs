/*
 * Rewrites the stored dates of the example projects so that past dates move into the current year,
 * and into the current month if still past. AdjustDates loads each example folder found under the
 * host's projects folder and upgrades its database when needed. It then walks a fixed list of
 * tables: date columns are shifted directly, and dates found in the TestRuns Name text are parsed
 * in German and US English and rewritten. A table is written back only when at least one of its
 * values changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using ZetaShortPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

#pragma warning disable

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
	public sealed class ExampleProjectsDateAdjuster
	{
		private readonly RuntimeAppBaseHost _Host;

		public ExampleProjectsDateAdjuster(RuntimeAppBaseHost host)
		{
			_Host = host;
		}

		public void AdjustDates()
		{
			var runtimeBasePath = _Host.ProjectsFolder;
			// Paths are built from the host's ProjectsFolder and the fixed names below; a name
			// whose folder does not exist is skipped by the check that follows.
			var exampleProjects = ProjectNames.Select(projectName => ZspPathHelper.Combine(runtimeBasePath.FullName, projectName)).ToArray();
			foreach (string projectFile in exampleProjects)
			{
				if (Directory.Exists(projectFile))
				{
					processProject(projectFile);
				}
			}
		}

		/// <summary>
		/// The schema is upgraded before any table is touched, so the queries that follow run
		/// against the current table layout.
		/// </summary>
		private void processProject(string projectFolderPath)
		{
			Project project = loadProject(projectFolderPath);
			checkConvertProject(project);
			doProcessProject(project);
		}

		private static void doProcessProject(Project project)
		{
			// Name is free text, so dates in it are found by parsing; every other call names date
			// columns, and a listed column missing from a table is skipped.
			updateTextFields(project, "TestRuns", new[] { "Name", });
			updateDateFields(project, "Attachments", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "Attributes", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "BugTrackerItems", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "ChangeLog", new[] { "DateOfOperation" });
			updateDateFields(project, "ConfiguredFilters", new[] { "DateCreated" });
			updateDateFields(project, "ConfiguredReportParameters", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "ConfiguredReports", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "KeepAlives", new[] { "LastDate" });
			updateDateFields(project, "Locks", new[] { "LockDate" });
			updateDateFields(project, "ObjectPermissions", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "PersistentCache", new[] { "DateCreated", "DateModified", "ValueDateTime" });
			updateDateFields(project, "PrecalculatedValues", new[] { "DateCreated", "DateModified", "ValueDateTime" });
			updateDateFields(project, "RunnableTestCaseResultItemDetails", new[] { "DateCreated", "DateModified", "DateStarted", "DateFinished" });
			updateDateFields(project, "RunnableTestCaseResultItems", new[] { "DateCreated", "DateModified", "DateStarted", "DateFinished" });
			updateDateFields(project, "RunnableTestCases", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "RunnableTestCaseVariants", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "RunnableTestCaseVariantValues", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "RunnableTestSuits", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "Settings", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "ReviewHistory", new[] { "ReviewDate" });
			updateDateFields(project, "TestCases", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestCaseVariants", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestCaseVariantValues", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestContainers", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestEnvironments", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestPlans", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestResults", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestRuns", new[] { "DateStarted", "DateFinished", "DateCreated", "DateModified" });
			updateDateFields(project, "TestSuits", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestVariantPresets", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestVariantPresetValues", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestVariants", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "TestVariantValues", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "UserGroups", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "UserMemberships", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "UserNotifications", new[] { "DateCreated", "DateModified" });
			updateDateFields(project, "Users", new[] { "DateCreated", "DateModified" });
		}

		private static void updateDateFields(Project project, string tableName, string[] columnNames)
		{
			// The whole table is read into the updater's rows, edited in memory, and sent back by
			// Update only if something changed.
			using (IAdoNetUpdater updater = project.DataQuerier.CreateUpdater())
			{
				bool changes = false;
				updater.Open("SELECT * FROM " + tableName);
				foreach (DataRow dataRow in updater.Rows)
				{
					foreach (string columnName in columnNames)
					{
						// Convert here
						if (dataRow.Table.Columns.Contains(columnName))
						{
							DateTime date = DBHelper.ReadFieldDateTime(dataRow[columnName]);
							// Values that read back as DateTime.MinValue or earlier are left
							// alone, so empty dates are not shifted forward.
							if (date > DateTime.MinValue)
							{
								date = coreAdjustDate(date);
								dataRow[columnName] = DBHelper.WriteField(date);
								changes = true;
							}
						}
					}
				}
				if (changes)
				{
					updater.Update(IdentityControl.NoIdentity);
				}
			}
		}
		/// <summary>
		/// Dates later than now come back unchanged. Otherwise the year is set to the current year,
		/// and if that is still earlier than now, the month is moved by the month difference.
		/// Example: a February value from an earlier year, run in March, becomes this year's
		/// February, is still past, and moves one month to March; a November value becomes this
		/// year's November and stops there.
		/// </summary>
		private static DateTime coreAdjustDate(DateTime date)
		{
			DateTime newDate = date;

			if (newDate < DateTime.Now)
			{
				newDate = newDate.AddYears(DateTime.Now.Year - newDate.Year);
			}
			if (newDate < DateTime.Now)
			{
				newDate = newDate.AddMonths(DateTime.Now.Month - newDate.Month);
			}
			return newDate;
		}

		private static void updateTextFields(Project project, string tableName, string[] columnNames)
		{
			using (IAdoNetUpdater updater = project.DataQuerier.CreateUpdater())
			{
				bool changes = false;
				updater.Open("SELECT * FROM " + tableName);
				foreach (DataRow dataRow in updater.Rows)
				{
					foreach (string columnName in columnNames)
					{
						// Each culture pass re-reads the column, so the en-US pass sees text the
						// de-DE pass may already have rewritten.
						foreach (CultureInfo cultureInfo in new[] { CultureInfo.CreateSpecificCulture("de-DE"), CultureInfo.CreateSpecificCulture("en-US") })
						{
							// Convert here
							string dateString = DBHelper.ReadFieldString(dataRow[columnName]);
							if (!string.IsNullOrWhiteSpace(dateString))
							{
								DateParseInfo[] dates = extractDates(cultureInfo, dateString);
								foreach (DateParseInfo date in dates)
								{
									// Assigning Parsed inside foreach works because DateParseInfo
									// is a class; replaceDates then writes out the shifted values.
									date.Parsed = coreAdjustDate(date.Parsed);
								}
								string newDateString = dateString;
								replaceDates(cultureInfo, ref newDateString, dates);
								if (newDateString != dateString)
								{
									dataRow[columnName] = DBHelper.WriteField(newDateString);
									changes = true;
								}
							}
						}
					}
				}
				if (changes)
				{
					updater.Update(IdentityControl.NoIdentity);
				}
			}
		}

		private static void replaceDates(IFormatProvider culture, ref string newDateString, IEnumerable<DateParseInfo> dates)
		{
			// Each original token is replaced, at every place it occurs in the running string, by
			// the shifted date in the culture's short pattern "d", so a token parsed with a time
			// or long pattern comes back as a short date.
			newDateString = dates.Aggregate(newDateString, (current, date) => current.Replace(date.Original, date.Parsed.ToString("d", culture)));
		}

		private static DateParseInfo[] extractDates(IFormatProvider culture, string dateString)
		{
			List<DateParseInfo> parsedDates = new List<DateParseInfo>();
			// The text is split on single spaces and each token is trimmed; a token is kept only
			// if it matches the culture's "g", "d" or "D" pattern exactly.
			foreach (string text in dateString.Split(' '))
			{
				if (DateTime.TryParseExact(text.Trim(), new[] { "g", "d", "D" }, culture, DateTimeStyles.None, out DateTime dt))
				{
					parsedDates.Add(new DateParseInfo
					{
						Original = text.Trim(),
						Parsed = dt,
					});
				}
			}
			return parsedDates.ToArray();
		}

		private Project loadProject(string projectFolderPath)
		{
			Project project = new Project(new ProjectCreationInformation
			{
				Context = ProjectContext.Create(_Host),
			});
			project.Initialize();
			// The handler is attached before Load, so any open check raised while loading reports
			// success.
			project.CheckOpen.Add((_, args) =>
			{
				args.Success = true;
			});
			project.Load(new DirectoryInfo(projectFolderPath), ProjectLoadMode.Normal);
			return project;
		}

		private void checkConvertProject(Project project)
		{
			// Settings are stored only after an upgrade was performed; the converter is disposed
			// either way.
			using (ProjectUpgradeConverter upgradeConverter = new ProjectUpgradeConverter(project, _Host.BugTrackerModule, false))
			{
				if (upgradeConverter.NeedUpgradeDatabase)
				{
					upgradeConverter.UpgradeDatabase();
					project.Settings.Store();
				}
			}
		}

		/// <summary>
		/// Folder names looked for under the projects folder; AdjustDates ignores the ones that are
		/// absent.
		/// </summary>
		private static readonly string[] ProjectNames = new[]
		{
			"Example-DE",
			"Example-EN",
			"Example-Blank-DE",
			"Example-Blank-EN",
			"Example-ES",
			"Example-JA",
			"Example-Blank-ES",
			"Example-Blank-JA",
		};

		/// <summary>
		/// Keeps the exact token text so the replacement matches what was in the column, not a
		/// reformatted version.
		/// </summary>
		private class DateParseInfo
		{
			public string Original { get; set; }
			public DateTime Parsed { get; set; }
		}
	}
}
