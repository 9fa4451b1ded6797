/*
 * Imports notes added in the bug tracker since the previous check into the linked planned test
 * cases, and keeps a record of what was imported in the project's dynamic settings.
 * CheckForModifiedBugTrackerIssues reads the stored last-check time. It then loads every
 * BugTrackerItems row and asks the tracker API for the notes on each linked issue. Each note dated
 * at or after that time is appended as HTML to the test case description and added to a
 * BugTrackerModificationResult. That result is saved as XML in the project settings, and
 * GetLastCheckResult and HasLastCheckResult rebuild it from there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Common.Objects;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
	using Project = SybeNix.Runtime.Code.BusinessObjects.Projects.Project;

	/// <summary>
	/// Holds one import summary and round-trips it as an info element with an importCount attribute
	/// and one item child per imported note.
	/// </summary>
	public class BugTrackerModificationResult
	{
		public int ImportedNoteCount { get; internal set; }

		public BugTrackerModificationResultItem[] Items { get; internal set; }

		/// <summary>
		/// Clears both properties first, so a null or empty string yields a count of zero and an
		/// empty array instead of values from a previous load.
		/// </summary>
		internal void DeserializeFromString(string rawXml)
		{
			this.ImportedNoteCount = 0;
			this.Items = new BugTrackerModificationResultItem[0];

			if (!string.IsNullOrEmpty(rawXml))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(rawXml);

				XmlNode nodeInfo = doc.SelectSingleNode("/info");
				if (nodeInfo != null && nodeInfo.Attributes != null)
				{
					int n;
					XmlHelper.ReadAttribute(out n, nodeInfo.Attributes["importCount"]);
					this.ImportedNoteCount = n;
				}
				
				XmlNodeList nodesItem = doc.SelectNodes("/info/item");
				if (nodesItem != null)
				{
					List<BugTrackerModificationResultItem> items = new List<BugTrackerModificationResultItem>();
					
					BugTrackerModificationResultItem item;
					int n2;
					DateTime date;
					foreach (XmlNode nodeItem in nodesItem)
					{
						item = new BugTrackerModificationResultItem();
						
						// An item element without attributes is dropped completely, so Items can
						// be shorter than the number of item elements.
						if (nodeItem.Attributes != null)
						{
							XmlHelper.ReadAttribute(out n2, nodeItem.Attributes["plannedTestCaseResultItemID"]);
							item.PlannedTestCaseResultItemID = n2;
							
							XmlHelper.ReadAttribute(out n2, nodeItem.Attributes["bugID"]);
							item.BugID = n2;
							
							XmlHelper.ReadAttribute(out date, nodeItem.Attributes["bugTrackerDate"]);
							item.BugTrackerDate = date;
							
							XmlNode nodeBugTrackerText = nodeItem.SelectSingleNode("bugTrackerText");
							if (nodeBugTrackerText != null)
							{
								item.BugTrackerText = nodeBugTrackerText.InnerText;
							}
							
							XmlNode nodeBugTrackerReporter = nodeItem.SelectSingleNode("bugTrackerReporter");
							if (nodeBugTrackerReporter != null)
							{
								item.BugTrackerReporter = nodeBugTrackerReporter.InnerText;
							}
							
							items.Add(item);
						}
					}

					this.Items = items.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the XML that DeserializeFromString reads back. Numbers use the invariant culture,
		/// so the stored text does not depend on the current locale.
		/// </summary>
		public string SerializeToString()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement nodeInfo = doc.CreateElement("info");
			doc.AppendChild(nodeInfo);

			XmlAttribute atFrom = doc.CreateAttribute("importCount");
			atFrom.InnerText = this.ImportedNoteCount.ToString(CultureInfo.InvariantCulture);
			nodeInfo.Attributes.Append(atFrom);
			
			// Items is null when a check found no tracker items, and then only the info element
			// with its count is written.
			if (this.Items != null)
			{
				XmlElement nodeItem;
				XmlAttribute atAttribute;
				XmlElement nodeBugTrackerText;
				XmlElement nodeBugTrackerReporter;
				foreach (BugTrackerModificationResultItem item in this.Items)
				{
					nodeItem = doc.CreateElement("item");
					nodeInfo.AppendChild(nodeItem);
					
					atAttribute = doc.CreateAttribute("plannedTestCaseResultItemID");
					atAttribute.InnerText = item.PlannedTestCaseResultItemID.ToString(CultureInfo.InvariantCulture);
					nodeItem.Attributes.Append(atAttribute);
					
					atAttribute = doc.CreateAttribute("bugID");
					atAttribute.InnerText = item.BugID.ToString(CultureInfo.InvariantCulture);
					nodeItem.Attributes.Append(atAttribute);
					
					atAttribute = doc.CreateAttribute("bugTrackerDate");
					// Only whole seconds are kept, so a date with fractions of a second does not
					// round-trip exactly.
					atAttribute.InnerText = item.BugTrackerDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					nodeItem.Attributes.Append(atAttribute);
					
					nodeBugTrackerText = doc.CreateElement("bugTrackerText");
					nodeItem.AppendChild(nodeBugTrackerText);
					nodeBugTrackerText.InnerText = item.BugTrackerText;
					
					nodeBugTrackerReporter = doc.CreateElement("bugTrackerReporter");
					nodeItem.AppendChild(nodeBugTrackerReporter);
					nodeBugTrackerReporter.InnerText = item.BugTrackerReporter;
				}
			}

			return doc.OuterXml;
		}
	}
	
	/// <summary>
	/// Describes one imported note: the result item it was attached to, the tracker's bug ID, and
	/// the note's date, reporter and text.
	/// </summary>
	public class BugTrackerModificationResultItem
	{
		public int PlannedTestCaseResultItemID { get; internal set; }

		public DateTime BugTrackerDate { get; internal set; }

		public string BugTrackerReporter { get; internal set; }

		public string BugTrackerText { get; internal set; }

		public int BugID { get; internal set; }
	}

	/// <summary>
	/// Keeps no state of its own beyond the project, because both the last-check time and the last
	/// result are held in the project's dynamic settings.
	/// </summary>
	public class BugTrackerImportController
	{
		public const string SettingsKeyImportedFromBugTracker = "imported-from-bugtracker";
		public const string SettingsKeyBugTrackerImportDate = "bugtracker-import-date";
		
		private const string SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues = "bugtracker-last-check-for-modified-bug-tracker-issues";
		private const string SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult = "bugtracker-last-check-for-modified-bug-tracker-issues-result";
		
		private readonly Project _project;

		public BugTrackerImportController(Project project)
		{
			this._project = project;
		}

		/// <summary>
		/// Deserializes the stored XML again on every read.
		/// </summary>
		public bool HasLastCheckResult
		{
			get
			{
				return this.GetLastCheckResult() != null;
			}
		}

		/// <summary>
		/// Each get builds a new object from the settings, so a change to the returned object is
		/// kept only after it is assigned back. Assigning null clears the entry.
		/// </summary>
		private BugTrackerModificationResult lastCheckResult
		{
			get
			{
				string s = this._project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult] as string;
				if (string.IsNullOrEmpty(s))
				{
					return null;
				}

				BugTrackerModificationResult res = new BugTrackerModificationResult();
				res.DeserializeFromString(s);
				return res;
			}
			set
			{
				this._project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult] = value == null ? null : value.SerializeToString();
			}
		}

		protected DateTime lastCheckDateForModifiedBugTrackerIssues
		{
			get
			{
				return ConvertHelper.ToDateTime(this._project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues]);
			}
			set
			{
				this._project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues] = value;
			}
		}

		/// <summary>
		/// The previous check time is read before any work starts. If the work throws, for example
		/// through the cancel check, neither the result nor the new time is stored, and the next
		/// run covers the same period again.
		/// </summary>
		public BugTrackerModificationResult CheckForModifiedBugTrackerIssues(BugTrackerModuleBase bugTrackerModule, IWebProxy proxy, IAsynchronousCancel cancel)
		{
			BugTrackerModificationResult result = new BugTrackerModificationResult();

			DateTime lastCheckDate = this.lastCheckDateForModifiedBugTrackerIssues;
			DateTime checkStartDate = DateTime.Now;
			doCheckForModifiedBugTrackerIssues(bugTrackerModule, proxy, cancel, result, lastCheckDate);

			this.lastCheckResult = result;
			// Stamped with the start of the check, so a note dated while the check ran is taken
			// next time.
			this.lastCheckDateForModifiedBugTrackerIssues = checkStartDate;

			return result;
		}
		
		public BugTrackerModificationResult GetLastCheckResult()
		{
			return this.lastCheckResult;
		}

		/// <summary>
		/// For each tracker item with both a result item and a planned test case, fetches the
		/// issue's notes and imports those dated at or after lastCheckDate. The test case and
		/// result item are only stored when at least one note was taken.
		/// </summary>
		private void doCheckForModifiedBugTrackerIssues(BugTrackerModuleBase bugTrackerModule, IWebProxy proxy, IAsynchronousCancel cancel, BugTrackerModificationResult result, DateTime lastCheckDate)
		{
			BugTrackerItemCollection bugTrackerItems = new BugTrackerItemCollection(
                DBObjectsManagerBase.LoadArrayFromTable<BugTrackerItem>(null, this._project.DataQuerier.ExecuteTable("SELECT * \r\n\t\t\t\t\t\t\tFROM [BugTrackerItems]", new DataCacheInformation("BugTrackerItems")))
			);
			
			// With no tracker items, Items is left unset (null) and the count stays zero.
			if (bugTrackerItems.Count > 0)
			{
				List<BugTrackerModificationResultItem> resultItems = new List<BugTrackerModificationResultItem>();
				
				PlannedTestCaseResultItem resultItem;
				PlannedTestCase plannedTestCase;
				BugTrackerApi.Common.BugTrackerApi api;
				PlannedTestCaseResultItemPropertyGridProvider provider;
				Dictionary<string, string> userLogonHash;
				
				NotesQueryResult notes;
				bool changesMade;
				string description;
				BugTrackerModificationResultItem modificationResultItem;
				foreach (BugTrackerItem bugTrackerItem in bugTrackerItems)
				{
					// Cancellation is checked before each tracker item and before each note, so a
					// long import can be stopped part way through.
					cancel.CheckThrowCancel();

					resultItem = bugTrackerItem.PlannedTestCaseResultItem;
					plannedTestCase = resultItem == null ? null : resultItem.PlannedTestCase;
					// Tracker items whose result item or test case cannot be reached are skipped
					// without error.
					if (resultItem != null && plannedTestCase != null)
					{
						// The API instance and its property provider are obtained from each result
						// item, so different items may reach different tracker projects.
						BugTrackerModuleBase.GetBugTrackerApiInstance(bugTrackerModule, resultItem, null, proxy, out api, out provider, out userLogonHash);
						
						notes = api.GetNotesForIssue(new NotesQueryInformation()
						{
							ProjectID = provider.LookupBugTrackerProjectID(),
							BugID = bugTrackerItem.IssueID
						});
						
						changesMade = false;
						if (notes != null && notes.Notes != null)
						{
							foreach (DorbevanNote note in notes.Notes)
							{
								cancel.CheckThrowCancel();

								if (note.Date >= lastCheckDate)
								{
									// Notes are appended to the existing description in the order
									// the API returns them. Nothing is replaced.
									description = formatOneOneForDescription(note);
									plannedTestCase.Description += description;

									modificationResultItem = new BugTrackerModificationResultItem()
									{
										BugTrackerDate = note.Date,
										BugTrackerReporter = note.ReporterRealName,
										BugTrackerText = note.NoteText,
										PlannedTestCaseResultItemID = resultItem.ID,
										BugID = note.BugID
									};
									resultItems.Add(modificationResultItem);

									changesMade = true;
									// Counts notes, not issues, so one issue with three new notes
									// adds three.
									result.ImportedNoteCount++;
								}
							}
						}
						
						// The appended description is only saved by the Store call inside
						// MarkAsImported, so an issue with no new notes leaves its test case
						// untouched.
						if (changesMade)
						{
							MarkAsImported(plannedTestCase);
							MarkAsImported(resultItem);
						}
					}
				}

				result.Items = resultItems.ToArray();
			}
		}
		
		/// <summary>
		/// Sets the imported flag and the current time, then stores the object straight away.
		/// </summary>
		internal static void MarkAsImported(PlannedTestCaseResultItem ptcri)
		{
			ptcri.DynamicSettings[SettingsKeyImportedFromBugTracker] = true;
			ptcri.DynamicSettings[SettingsKeyBugTrackerImportDate] = DateTime.Now;
			ptcri.Store();
		}

		internal static void MarkAsImported(PlannedTestCase ptc)
		{
			ptc.DynamicSettings[SettingsKeyImportedFromBugTracker] = true;
			ptc.DynamicSettings[SettingsKeyBugTrackerImportDate] = DateTime.Now;
			ptc.Store();
		}
		
		/// <summary>
		/// Builds one HTML block per note: a bold paragraph with the date in the current culture's
		/// short date-and-time pattern and the HTML-encoded reporter name, followed by the text
		/// formatted by HtmlHelper.FormatMultiLine.
		/// </summary>
		private static string formatOneOneForDescription(DorbevanNote note)
		{
			StringBuilder result = new StringBuilder();
			result.AppendLine(String.Format("<p><b>{0:g}, {1}:</b></p>", note.Date, WebUtility.HtmlEncode(note.ReporterRealName)));
			result.AppendLine(HtmlHelper.FormatMultiLine(note.NoteText));
			return result.ToString();
		}
	}
}
