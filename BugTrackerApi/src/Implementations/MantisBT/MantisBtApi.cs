/*
 * Adapts a generic bug-tracker interface to the MantisBT REST API. It creates issues and notes,
 * checks whether an issue exists, lists projects, custom fields, notes and issues, and supplies
 * value lists for advanced settings. Each request goes through a new RestClient from getClient,
 * which reads the base URL, proxy and Authorization token from the settings given to the
 * constructor; that settings object is the only state the class keeps. Mapping between Mantis
 * fields and the common objects is handed to MantisIssueController and MantisNoteController.
 * Enumerated value lists come from Mantis "config" options, which are parsed from "code:label"
 * strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Implementations.Jira;
using BugTrackerApi.Implementations.MantisBT.Models;
using BugTrackerApi.Internals;
using BugTrackerApi.Properties;
using RestSharp;

namespace BugTrackerApi.Implementations.MantisBT
{
	internal class MantisBtApi : IBugTrackerApiImplementation
	{
		private readonly BugTrackerApiSettings _settings;

		public MantisBtApi(BugTrackerApiSettings settings)
		{
			// A null settings object fails construction at once, so the rest of the class can
			// dereference _settings without checks.
			_settings = settings ?? throw new ArgumentException(Resources.MissingBugTrackerApiSettings, nameof(settings));
		}

		private RestClient getClient()
		{
			// A missing WebServiceUrl or token is only detected here, so it surfaces on the first
			// request of a call rather than at construction. The proxy delegate is invoked for
			// every new client, and a null anywhere in that chain means no proxy. Both
			// deserialization flags make malformed JSON raise an exception instead of yielding a
			// default object.
			RestClient client = new RestClient(new RestClientOptions(_settings.WebServiceUrl ?? throw new Exception(JiraRestResources.NoServerUrlSpecified))
			{
				Proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke(),
				ThrowOnDeserializationError = true,
				FailOnDeserializationError = true
			});

			// TokenString is sent verbatim as the Authorization header on every request made by
			// this client.
			client.AddDefaultHeader("Authorization", _settings.TokenString ?? throw new Exception(JiraRestResources.InvalidAuthorizationToken));
			client.AddDefaultHeader("Content-Type", "application/json");
			client.AddDefaultHeader("Accept", "application/json");

			return client;
		}

		public IssueAddResult AddIssue(IssueAddInformation information)
		{
			var defaultIssueType = Resources.TracApi_AddIssue_Standard;

			BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

			using (var client = getClient())
			{
				// create Mantis issue to be added

				// 1) add issue to Mantis with attachment(s)
				List<MantisFileData> files = null;
				// With no attachments, files stays null, so the create request carries no file
				// list.
				if (information.Issue.Attachments != null && information.Issue.Attachments.Length > 0)
				{
					files = new List<MantisFileData>();
					foreach (var attachment in information.Issue.Attachments)
					{
						files.Add(new MantisFileData
						{
							// include file NAME only (!! bc it keeps only file name, disregards the rest of path)
							name = Path.GetFileName(attachment.FileName),
							content = Convert.ToBase64String(attachment.FileContent)
						});
					}
				}

				var issueToAdd = new MantisCreateIssueRequest
				{
					project = new MantisProjectRef { id = information.ProjectID },
					summary = MantisIssueController.LimitSummary(information.Issue.Summary),
					description = information.Issue.Description,
					category = new MantisCategoryRef { name = defaultIssueType },
					files = files
				};

				MantisIssueController issueController = new MantisIssueController(client, _settings);
				// Advanced settings are applied to the same request object after the defaults
				// above are set, including the resource-named default category.
				issueController.FillAdvancedSettingsForIssue(information.Issue.AdvancedSettings, issueToAdd);

				var postRequest = new RestRequest("issues", Method.Post);
				postRequest.AddJsonBody(issueToAdd);
				// If the response has no issue or no id, the returned IssueID is 0.
				var addedIssueResponse = client.IntelliPost<MantisGetIssueResponse>(postRequest);

				return new IssueAddResult
				{
					IssueID = addedIssueResponse?.issue?.id ?? 0
				};
			}
		}

		public NoteAddResult AddNote(NoteAddInformation information)
		{
			BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

			using (var client = getClient())
			{
				// The existing issue is loaded first, so attachments already stored on it can be
				// skipped and the note controller gets the issue as context.
				var getRequest = new RestRequest($"issues/{information.BugID}", Method.Get);
				var addedIssue = client.IntelliGet<MantisIssue>(getRequest);

				MantisAddNoteRequest postData = new MantisAddNoteRequest
				{
					note = new MantisNotePostData { text = information.Note }
				};

				// Storing attachments as notes is possible too.
				if (information.Attachments != null && information.Attachments.Length > 0)
				{
					List<MantisNoteFile> noteFiles = new List<MantisNoteFile>();
					foreach (var attachment in information.Attachments)
					{
						// add only NEW attachments (unknown at Mantis so far)
						if (addedIssue?.attachments == null ||
						    addedIssue.attachments.All(x => x.filename != attachment.FileName || x.size != attachment.FileContent.Length))
						{
							noteFiles.Add(new MantisNoteFile
							{
								// include file NAME only (!! bc it keeps only file name, disregards the rest of path)
								name = Path.GetFileName(attachment.FileName), content = Convert.ToBase64String(attachment.FileContent)
							});
						}
					}

					// The list is attached even when every attachment was filtered out, so the
					// note then carries an empty files list.
					postData.note.files = noteFiles;
				}

				var noteController = new MantisNoteController(client, _settings);
				noteController.FillAdvancedSettingsForNote(information.AdvancedSettings, postData.note, addedIssue);

				var postRequest = new RestRequest($"issues/{information.BugID}/notes", Method.Post);
				postRequest.AddJsonBody(postData);
				// The response body is not read, so no note id is known; NoteID is returned as -1.
				client.IntelliPost(postRequest);

				return new NoteAddResult
				{
					IssueID = information.BugID,
					NoteID = -1
				};
			}
		}

		public IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information)
		{
			using (var client = getClient())
			{
				var getRequest = new RestRequest($"issues/{information.BugID}");
				// Execute returns the raw response, so its status code can be inspected. Only 200
				// counts as existing. A 404 and every other status, including server errors,
				// report false.
				var response = client.Execute(getRequest);
				switch (response.StatusCode)
				{
					case HttpStatusCode.OK:
						return new IssueIDExistsResult
						{
							Exists = true
						};
					case HttpStatusCode.NotFound:
						return new IssueIDExistsResult
						{
							Exists = false
						};
					default:
						return new IssueIDExistsResult
						{
							Exists = false
						};
				}
			}
		}

		/// <summary>
		/// This is the help text shown to users for configuring URLs and advanced-setting values;
		/// the prefix in it is taken from MantisCustomFieldController, so it stays consistent with
		/// the custom-field handling.
		/// </summary>
		private static string getAdvancedSettingValuesDescription()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Use the following formats for the URLs:");
			sb.AppendLine();
			sb.AppendLine("Web service URL = https://bugs.my-domain.com/api/rest/");
			sb.AppendLine("Project URL = https://bugs.my-domain.com/project_page.php?project_id={ProjectID}");
			sb.AppendLine("Root URL = http://bugs.my-domain.com");
			sb.AppendLine("Ticket URL = https://bugs.my-domain.com/view.php?id={BugID}");
			sb.AppendLine();

			sb.AppendLine(String.Format("Pass custom values with a prefix '{0}', followed by the custom field name, e.g. '{0}MyFieldA'."
				, MantisCustomFieldController.CustomAdvancedSettingPrefix));
			sb.AppendLine();
			sb.AppendLine("Place cryptic values with description in angle brackets like 'Some value <5>' or 'Some other value <6>'.");
			sb.AppendLine();
			sb.AppendLine("Separator character for a multi-select field is the semicolon (';').");
			sb.AppendLine();

			return sb.ToString();
		}

		private static String[] getSupportedAdvancedSettingsNames()
		{
			var result = new List<String>
			{
				"Mantis-Category",
				"Mantis-Priority",
				"Mantis-Severity",
				"Mantis-Status",
				"Mantis-Reporter",
				"Mantis-Handler",
				"Mantis-Version",
				"Mantis-ViewState",
				"Mantis-Build",
				"Mantis-Platform",
				"Mantis-OS",
				"Mantis-OSBuild",
				"Mantis-Reproducibility",
				"Mantis-Projection",
				"Mantis-Eta",
				"Mantis-Sponsorship",
				"Mantis-Resolution",
				"Mantis-FixedInVersion",
				"Mantis-StepsToReproduce",
				"Mantis-AdditionalInformation",
				"Mantis-Custom-"
			};

			// The names are sorted before they are returned, so callers get them in sorted order
			// rather than in declaration order.
			result.Sort();

			return result.ToArray();
		}

		public FieldListValuesResult GetListValues(FieldListValuesInformation information)
		{
			BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

			// Free-text fields such as Reporter, Build or StepsToReproduce return null, meaning
			// there are no predefined values. Version and FixedInVersion both list the project's
			// versions.
			switch (information.SettingKey)
			{
				case var s when s == "Mantis-Category":
					return new FieldListValuesResult() { Values = getMantisCategories(information.ProjectID).ToArray() };
				case var s when s == "Mantis-Priority":
					return new FieldListValuesResult() { Values = getPriorities().ToArray() };
				case var s when s == "Mantis-Severity":
					return new FieldListValuesResult() { Values = getSeverities().ToArray() };
				case var s when s == "Mantis-Status":
					return new FieldListValuesResult() { Values = getProjectStatuses().ToArray() };
				case var s when s == "Mantis-Reporter":
					return null;
				case var s when s == "Mantis-Handler":
					return null;
				case var s when s == "Mantis-Version":
					return new FieldListValuesResult() { Values = getMantisProjectVersions(information.ProjectID).ToArray() };
				case var s when s == "Mantis-ViewState":
					return new FieldListValuesResult() { Values = getViewStates().ToArray() };
				case var s when s == "Mantis-Build":
					return null;
				case var s when s == "Mantis-Platform":
					return null;
				case var s when s == "Mantis-OS":
					return null;
				case var s when s == "Mantis-OSBuild":
					return null;
				case var s when s == "Mantis-Reproducibility":
					return new FieldListValuesResult() { Values = getReproducibilities().ToArray() };
				case var s when s == "Mantis-Projection":
					return new FieldListValuesResult() { Values = getProjections().ToArray() };
				case var s when s == "Mantis-Eta":
					return new FieldListValuesResult() { Values = getEtas().ToArray() };
				case var s when s == "Mantis-Sponsorship":
					return null;
				case var s when s == "Mantis-Resolution":
					return new FieldListValuesResult() { Values = getResolutions().ToArray() };
				case var s when s == "Mantis-FixedInVersion":
					return new FieldListValuesResult() { Values = getMantisProjectVersions(information.ProjectID).ToArray() };
				case var s when s == "Mantis-StepsToReproduce":
					return null;
				case var s when s == "Mantis-AdditionalInformation":
					return null;
			}

			// For a custom key, the prefix is stripped and the rest is matched, ignoring case,
			// against each custom field's numeric id or its name. A key that matches neither a
			// known name nor the prefix ends in ArgumentOutOfRangeException.
			if (information.SettingKey.StartsWith(MantisCustomFieldController.CustomAdvancedSettingPrefix))
			{
				var result = new List<DorbevanListItem>();

				using (var client = getClient())
				{
					var getRequest = new RestRequest($"projects/{information.ProjectID}", Method.Get);
					var project = client.IntelliGet<MantisProject>(getRequest);

					if (project?.custom_fields != null)
					{
						var customFieldName = information.SettingKey.Substring(MantisCustomFieldController.CustomAdvancedSettingPrefix.Length);

						foreach (var customField in project.custom_fields)
						{
							// If several fields match, such as one by id and another by name,
							// their values are concatenated into one list.
							if (string.Compare(customField.id.ToString(), customFieldName, StringComparison.OrdinalIgnoreCase) == 0 ||
								string.Compare(customField.name, customFieldName, StringComparison.OrdinalIgnoreCase) == 0)
							{
								if (!String.IsNullOrEmpty(customField.possible_values))
								{
									// possible_values is split on '|' with empty parts dropped.
									// For example, "Low|Medium||High" yields three items, each
									// with the same text as Name and Value.
									var values = customField.possible_values.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
									result.AddRange(values.Select(split => new DorbevanListItem() { Name = split, Value = split }));
								}
							}
						}
					}

					return new FieldListValuesResult() { Values = result.ToArray() };
				}
			}

			throw new ArgumentOutOfRangeException(nameof(information));
		}

		private DorbevanListItem[] getMantisProjectVersions(int projectId)
		{
			using (var client = getClient())
			{
				var getRequest = new RestRequest($"projects/{projectId}/versions", Method.Get);
				var projectVersionsResponse = client.IntelliGet<MantisProjectVersionsResponse>(getRequest);

				// A missing response or version list gives an empty array; Value holds the version
				// id as a string.
				return
					projectVersionsResponse?.versions
						?.Select(cat => new DorbevanListItem()
						{
							Name = cat.name,
							Value = cat.id.ToString()
						})
						.ToArray()
					?? Array.Empty<DorbevanListItem>();
			}
		}

		private DorbevanListItem[] getMantisCategories(int projectId)
		{
			using (var client = getClient())
			{
				var getRequest = new RestRequest($"projects/{projectId}/categories", Method.Get);
				var categoryResult = client.IntelliGet<MantisProjectCategoriesResponse>(getRequest);

				return
					categoryResult?.categories
						?.Select(cat => new DorbevanListItem
						{
							Name = cat.name,
							Value = cat.id.ToString()
						})
						.ToArray()
					?? Array.Empty<DorbevanListItem>();
			}
		}

		public ProjectResult GetProject(ProjectInformation information)
		{
			using (var client = getClient())
			{
				// If the project cannot be read, Info is still returned, with a null Name and
				// Value.
				var getRequest = new RestRequest("projects/" + information.ProjectID, Method.Get);
				var project = client.IntelliGet<MantisProject>(getRequest);

				return new ProjectResult
				{
					Info = new DorbevanProject
					{
						Name = project?.name,
						Value = project?.id.ToString()
					}
				};
			}
		}

		public ProjectsResult GetProjects(ProjectsInformation information)
		{
			var projects = new List<DorbevanProject>();

			using (var client = getClient())
			{
				var getRequest = new RestRequest("projects");
				var projectsResponse = client.IntelliGet<MantisProjectsResponse>(getRequest);

				if (projectsResponse?.projects != null)
				{
					foreach (var project in projectsResponse.projects)
						doAddProject(projects, project);
				}

				return new ProjectsResult
				{
					Infos = projects.ToArray()
				};
			}
		}

		/// <summary>
		/// Projects are added depth-first, each parent before its subprojects. A subproject
		/// reference only supplies an id, so each one is fetched separately. A subproject that
		/// loads as null is skipped together with all its descendants.
		/// </summary>
		private void doAddProject(ICollection<DorbevanProject> result, MantisProject project)
		{
			result.Add(new DorbevanProject
			{
				Name = project.name,
				Value = project.id.ToString()
			});

			if (project.subprojects != null)
			{
				foreach (var subProjectRef in project.subprojects)
				{
					using (var client = getClient())
					{
						var getRequest = new RestRequest($"projects/{subProjectRef.id}");
						var subProject = client.IntelliGet<MantisProject>(getRequest);
						if (subProject != null)
							doAddProject(result, subProject);
					}
				}
			}
		}

		public CustomFieldsResult GetCustomFields(CustomFieldsInformation information)
		{
			var fields = new List<DorbevanCustomField>();

			using (var client = getClient())
			{
				var getRequest = new RestRequest($"projects/{information.ProjectID}");
				var project = client.IntelliGet<MantisProject>(getRequest);

				if (project?.custom_fields != null)
				{
					fields.AddRange(project.custom_fields.Select(field => new DorbevanCustomField
					{
						Name = field.name,
						Value = field.id.ToString(),
						Type = field.type
					}));
				}

				return new CustomFieldsResult
				{
					Fields = fields.ToArray()
				};
			}
		}

		public NotesQueryResult GetNotesForIssue(NotesQueryInformation information)
		{
			var notes = new List<DorbevanNote>();

			using (var client = getClient())
			{
				var getRequest = new RestRequest($"issues/{information.BugID}/notes");
				var notesResult = client.IntelliGet<MantisIssueNotesResponse>(getRequest);

				if (notesResult?.notes != null)
				{
					foreach (var note in notesResult.notes)
					{
						var noteDorbevan = new DorbevanNote
						{
							BugID = information.BugID,
							NoteID = note.id.ToString(),
							NoteText = note.text,

							NoteType = null,

							ReporterName = note.reporter?.name,
							ReporterRealName = note.reporter?.real_name,
							ReporterEMail = note.reporter?.email
						};

						// The note date prefers last_modified and falls back to date_submitted.
						// DateTime.MinValue counts as absent, so if both are missing, Date keeps
						// its default.
						DateTime dateSubmitted = ConvertHelper.ToDateTime(note.date_submitted);
						DateTime lastModified = ConvertHelper.ToDateTime(note.last_modified);
						if (lastModified > DateTime.MinValue)
							noteDorbevan.Date = lastModified;
						else if (dateSubmitted > DateTime.MinValue)
							noteDorbevan.Date = dateSubmitted;

						notes.Add(noteDorbevan);
					}
				}

				return new NotesQueryResult
				{
					Notes = notes.ToArray()
				};
			}
		}

		public IssueResult GetIssue(IssueInformation information)
		{
			BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

			var result = new IssueResult();
			var getRequest = new RestRequest("issues/" + information.IssueID, Method.Get);
			using (var client = getClient())
			{
				var issueData = client.IntelliGet<MantisIssue>(getRequest);
				if (issueData != null)
				{
					result.Issue = doGetIssue(issueData);
				}
			}

			return result;
		}

		public IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information)
		{
			BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

			var issues = new List<DorbevanIssue>();
			// Issues are read in pages of 50 starting at page 1, until a page comes back empty or
			// missing. Filtering happens here in wantIssue after download, so every issue of the
			// project is fetched.
			const int pageSize = 50;
			int page = 1;

			while (true)
			{
				// Declaring the client with a using var inside the loop disposes it at the end of
				// each page.
				using var client = getClient();
				var getRequest = new RestRequest("issues");

				getRequest.AddParameter("project_id", information.ProjectID, true);
				getRequest.AddParameter("page", page, true);
				getRequest.AddParameter("per_page", pageSize, true);

				var response = client.IntelliGet<MantisIssuesResponse>(getRequest);

				var issuesPaged = response?.issues;
				if (issuesPaged == null || issuesPaged.Count <= 0)
					break;

				issues.AddRange(response.issues
					.Where(i => wantIssue(i, information))
					.Select(doGetIssue));

				// The check runs after a page has been added. Page 1001 is still processed before
				// the throw, so up to 1000 full pages (50,000 issues at 50 per page) pass, and a
				// 1001st non-empty page aborts the whole call.
				if (page > 1000) /* PARACHUTE */
					throw new Exception("Too many issue items while reading Mantis project.");
				page++;
			}

			return new IssuesForProjectResult
			{
				Issues = issues.ToArray()
			};
		}

		/// <summary>
		/// Filters apply in order, and each runs only if the previous ones passed. IssueType is
		/// compared with the severity id as a string, so "50" keeps only issues with severity id
		/// 50. IssueIDs must contain the issue id, and SearchText must occur in the summary,
		/// ignoring case. An empty filter accepts everything.
		/// </summary>
		private bool wantIssue(MantisIssue issueData, IssuesForProjectInformation information)
		{
			var result = true;

			// caller wants only some types:
			if (!String.IsNullOrEmpty(information.IssueType))
				result = issueData.severity?.id.ToString() == information.IssueType;

			if (result)
			{
				// caller wants only requested issue IDs (only requested bugs)
				if (information.IssueIDs != null && information.IssueIDs.Length > 0)
					result = information.IssueIDs.Any(i => i == issueData.id.ToString());
			}

			if (result && !String.IsNullOrEmpty(information.SearchText))
			{
				// caller wants only issues matching text search
				result = !String.IsNullOrEmpty(issueData.summary) &&
				         issueData.summary.IndexOf(information.SearchText, StringComparison.InvariantCultureIgnoreCase) >= 0;
			}

			return result;
		}

		/// <summary>
		/// Each converted issue gets its own client and controller, so listing many issues creates
		/// one client per issue.
		/// </summary>
		private DorbevanIssue doGetIssue(MantisIssue mantisIssue)
		{
			using (var client = getClient())
			{
				var result = new DorbevanIssue();

				var issueController = new MantisIssueController(client, _settings);
				issueController.FillIssueFromMantis(result, mantisIssue);

				return result;
			}
		}

		public CapabilitiesResult GetCapabilities(CapabilitiesInformation information)
		{
			BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

			// Issue types are the Mantis severities, matching the severity comparison that
			// wantIssue applies for IssueType. They are only fetched when the caller asks for
			// them.
			var capabilities = new CapabilitiesResult
			{
				CanGetIssuesByFreeQuery = false,
				CanGetIssuesSearchString = true,
				CanGetIssuesByIDs = true,
				CanGetIssuesByType = true,

				IssueTypesLabel = Resources.Severity,
				IssueTypes = information.WantIssueTypes ? getSeverities() : null,

				AcceptsHtmlInput = false,
				AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription(),
				SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames()
			};

			return capabilities;
		}

		private DorbevanListItem[] getPriorities()
		{
			return getConfigOptionItems("priority_enum_string");
		}

		private DorbevanListItem[] getProjectStatuses()
		{
			return getConfigOptionItems("project_status_enum_string");
		}
		private DorbevanListItem[] getProjections()
		{
			return getConfigOptionItems("projection_enum_string");
		}
		private DorbevanListItem[] getResolutions()
		{
			return getConfigOptionItems("resolution_enum_string");
		}
		private DorbevanListItem[] getEtas()
		{
			return getConfigOptionItems("eta_enum_string");
		}
		private DorbevanListItem[] getSeverities()
		{
			return getConfigOptionItems("severity_enum_string");
		}

		private DorbevanListItem[] getViewStates()
		{
			return getConfigOptionItems("view_state_enum_string");
		}

		private DorbevanListItem[] getReproducibilities()
		{
			return getConfigOptionItems("reproducibility_enum_string");
		}

		private DorbevanListItem[] getConfigOptionItems(string configKey)
		{
			var result = new List<DorbevanListItem>();
			using var client = getClient();

			var getRequest = new RestRequest($"config");
			// The option key is sent as an encoded query parameter, giving a request like
			// config?option=severity_enum_string.
			getRequest.AddParameter("option", configKey, true);

			var response = client.IntelliGet<MantisConfigResponse>(getRequest);
			if (!String.IsNullOrEmpty(response?.value))
			{
				// Parse the enum string (e.g., "10:new,20:feedback,30:acknowledged,...")
				var pairs = response.value.Split(',', StringSplitOptions.RemoveEmptyEntries);
				// Entries that don't split into exactly two parts, or whose code isn't an integer,
				// are dropped, including labels that themselves contain ':'. A repeated code keeps
				// the last label seen.
				var statusDictionary = new Dictionary<int, string>();
				foreach (var pair in pairs)
				{
					var parts = pair.Split(':', StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2 && int.TryParse(parts[0], out var code))
						statusDictionary[code] = parts[1];
				}

				// Items are sorted by numeric code. For example, "20:feedback,10:new" yields (new,
				// "10") then (feedback, "20"). An empty or missing config value gives an empty
				// array.
				foreach (var kv in statusDictionary.OrderBy(p => p.Key))
				{
					result.Add(new DorbevanListItem
					{
						Name = kv.Value,
						Value = kv.Key.ToString(),
					});
				}
			}
			return result.ToArray();
		}
	}
}
