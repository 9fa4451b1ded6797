/*
 * Implements the bug tracker interface against a Redmine server's XML REST API. Each operation
 * builds a URL under the configured web service URL, sends it through a new RedmineRestHelper, and
 * maps the returned XML into the library's Dorbevan objects. Issue creation runs in a fixed order:
 * attachments are uploaded first to obtain tokens, then an issue document is built from subject,
 * project, description, advanced settings and those tokens, and then it is posted. Listing calls
 * walk Redmine's paged results through getAllPages, and issue lookups fetch each issue in full
 * through doGetIssue. The only shared state is the settings object given to the constructor, which
 * every request uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Internals;
using BugTrackerApi.Properties;

namespace BugTrackerApi.Implementations.Redmine
{
  /// <summary>
  /// Every interface member is implemented explicitly, so callers reach them only through an
  /// IBugTrackerApiImplementation reference.
  /// </summary>
  public class RedmineApi : IBugTrackerApiImplementation
  {
    /// <summary>
    /// Set once by the constructor and never null after it. It supplies WebServiceUrl as the base
    /// of every request URL and is passed to each RedmineRestHelper.
    /// </summary>
    private readonly BugTrackerApiSettings _settings;

    #region Interface: IBugTrackerApiImplementation

    IssueAddResult IBugTrackerApiImplementation.AddIssue(IssueAddInformation information)
    {
      // Runs before fillAdvancedSettings reads the same dictionary, so that method sees the
      // cleaned settings.
      BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

      // Uploads must finish before the issue XML is built, because the issue refers to each file
      // only by the token Redmine returns. A failed upload throws here, and no issue is posted.
      UploadInfo[] uploadInfos = checkDoUploadAttachments(information);

      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, "issues.xml");

      XmlDocument doc = RedmineRestHelper.CreateXmlDocument();

      // Root element of the create body; every field below is added as a child of it.
      XmlElement issueNode = doc.CreateElement("issue"); // leading

      doc.AppendChild(issueNode);

      XmlElement node = doc.CreateElement("subject");

      issueNode.AppendChild(node);
      node.InnerText = information.Issue.Summary;

      node = doc.CreateElement("project_id");

      issueNode.AppendChild(node);
      // The invariant culture keeps the ID text free of culture-specific formatting.
      node.InnerText = information.ProjectID.ToString(CultureInfo.InvariantCulture);

      node = doc.CreateElement("description");

      issueNode.AppendChild(node);
      node.InnerText = information.Issue.Description;

      // Appends the optional tracker, status, priority, category, version, assignee, parent,
      // watcher and custom field elements after the fixed fields.
      fillAdvancedSettings(information.Issue.AdvancedSettings, issueNode);

      checkDoConnectAttachments(uploadInfos, issueNode, doc);

      // Caller hook that runs after all uploads have succeeded and just before the POST is sent.
      information.BeforeCreateRequest?.Invoke();

      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);

      RedmineApiResultInfo resultInfo = restHelper.SendPostRequest(doc);

      // Redmine answers a successful create with 201 Created, so any other code, including 200, is
      // treated as a failure.
      if (resultInfo.StatusCode != HttpStatusCode.Created)
      {
        throw new RedmineApiException(string.Format(Resources.SR_Redmine_UnexpectedStatusCode,
          resultInfo.StatusCode));
      }
      if (resultInfo.ResultXml == null)
      {
        throw new RedmineApiException(string.Format(Resources.SR_Redmine_EmptyXmlResponseWhenAddingIssue,
          resultInfo.StatusCode));
      }

      // Reads the new issue number from the issue echoed back in the reply. Convert.ToInt32 throws
      // FormatException for text that is not an integer.
      string newId = RedmineRestHelper.SafeGetInnerText(resultInfo.ResultXml.SelectSingleNode("/issue/id"));
      IssueAddResult result = new IssueAddResult()
      {
        IssueID = Convert.ToInt32(newId),
      };

      // The caller is notified with the same object that is returned.
      information.IssueCreated?.Invoke(result);

      return result;
    }

    /// <summary>
    /// Sends a PUT to the issue with only a notes element, which Redmine stores among the journals
    /// that GetNotesForIssue reads back. The reply is not read, so the result carries the given bug
    /// ID and a NoteID of 0.
    /// </summary>
    NoteAddResult IBugTrackerApiImplementation.AddNote(NoteAddInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, $"issues/{information.BugID}.xml");

      XmlDocument doc = RedmineRestHelper.CreateXmlDocument();

      XmlElement issueNode = doc.CreateElement("issue"); // leading

      doc.AppendChild(issueNode);

      XmlElement node = doc.CreateElement("notes");
      issueNode.AppendChild(node);
      node.InnerText = information.Note;

      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
      restHelper.SendPutRequest(doc);

      NoteAddResult result = new NoteAddResult()
      {
        IssueID = information.BugID,
        NoteID = 0,
      };

      return result;
    }

    /// <summary>
    /// Existence is judged only from the status code: 200 OK means true, and every other status
    /// means false.
    /// </summary>
    IssueIDExistsResult IBugTrackerApiImplementation.IssueIDExists(IssueIDExistsInformation information)
    {
      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, $"issues/{information.BugID}.xml");

      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);

      RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

      IssueIDExistsResult result = new IssueIDExistsResult()
      {
        Exists = resultInfo.StatusCode == HttpStatusCode.OK,
      };

      return result;
    }

    /// <summary>
    /// include=journals makes Redmine embed the issue history. Each journal element becomes one
    /// note, and a reply without XML gives an empty array.
    /// </summary>
    NotesQueryResult IBugTrackerApiImplementation.GetNotesForIssue(NotesQueryInformation information)
    {
      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, $"issues/{information.BugID}.xml?include=journals");

      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);

      RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

      List<DorbevanNote> notes = new List<DorbevanNote>();

      XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/issue/journals/journal");
      if (nodes != null)
      {
        foreach (XmlNode node in nodes)
        {
          // The XPaths are relative to the journal node. NoteID comes from the journal's id
          // attribute, and ReporterName comes from the name attribute of the user element.
          DorbevanNote note = new DorbevanNote()
          {
            BugID = information.BugID,
            Date = RedmineXmlHelper.ReadXPath(node, "created_on").ToDateTime(),
            NoteID = RedmineXmlHelper.ReadXPath(node, "./@id"),
            NoteText = RedmineXmlHelper.ReadXPath(node, "notes"),
            ReporterName = RedmineXmlHelper.ReadXPath(node, "user/@name"),
          };

          notes.Add(note);
        }
      }

      NotesQueryResult result = new NotesQueryResult()
      {
        Notes = notes.ToArray(),
      };

      return result;
    }

    /// <summary>
    /// Lists the project's issues across all pages and filters them, then fetches each kept issue
    /// again in full. N matches therefore cost N extra GET requests.
    /// </summary>
    IssuesForProjectResult IBugTrackerApiImplementation.GetIssuesForProject(IssuesForProjectInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      // status_id=* asks for closed issues as well as open ones. The trailing & lets getAllPages
      // append offset and limit.
      List<XmlNode> nodes = getAllPages($"issues.xml?project_id={information.ProjectID}&status_id=*&", "issues", "issue");

      List<DorbevanIssue> issues = new List<DorbevanIssue>();

      if (nodes != null)
      {
        // ReSharper disable PossibleNullReferenceException
        foreach (XmlNode node in nodes)
        {
          bool add;

          if (information.IssueIDs is { Length: > 0 })
          {
            // Using this filter has priority over the text search if both are used.
            string id = RedmineXmlHelper.ReadXPath(node, "id");

            // IDs are compared as exact strings, so "042" does not match "42".
            add = !string.IsNullOrEmpty(id) && information.IssueIDs.Contains(id);
          }
          else if (!string.IsNullOrWhiteSpace(information.SearchText)) // Text search only used when no ID filter used.
          {
            // Both sides are lower-cased with the invariant culture, which makes the match
            // case-insensitive; for example, "Crash" finds the subject "App crashes on start".
            string searchText = information.SearchText.ToLowerInvariant();

            string subject = RedmineXmlHelper.ReadXPath(node, "subject");

            if (!string.IsNullOrEmpty(subject) && subject.ToLowerInvariant().Contains(searchText))
            {
              add = true;
            }
            else
            {
              // The description is read only when the subject does not match.
              string description = RedmineXmlHelper.ReadXPath(node, "description");

              if (!string.IsNullOrEmpty(description) && description.ToLowerInvariant().Contains(searchText))
              {
                add = true;
              }
              else
              {
                add = false;
              }
            }
          }
          else
          {
            // With neither filter set, every listed issue is kept.
            add = true;
          }

          if (add)
          {
            // A second request per issue fetches its attachments and journals. An issue whose
            // reply has no XML is skipped.
            DorbevanIssue? issue = doGetIssue(RedmineXmlHelper.ReadXPath(node, "id"), information.IncludeAttachments);
            if (issue != null)
            {
              issues.Add(issue);
            }
          }
        }
        // ReSharper restore PossibleNullReferenceException
      }

      IssuesForProjectResult result = new IssuesForProjectResult()
      {
        Issues = issues.ToArray(),
      };

      return result;
    }

    /// <summary>
    /// Returns null when the issue reply carries no XML.
    /// </summary>
    IssueResult? IBugTrackerApiImplementation.GetIssue(IssueInformation information)
    {
      DorbevanIssue? issue = doGetIssue(information.IssueID, information.IncludeAttachments);
      if (issue != null)
      {
        IssueResult result = new IssueResult()
        {
          Issue = issue,
        };
        return result;
      }

      return null;
    }

    /// <summary>
    /// Maps an advanced setting key to the choices the server offers for it. List-backed keys fetch
    /// id/name pairs, the assignee, parent, watcher and custom keys return null, and any other key
    /// throws.
    /// </summary>
    FieldListValuesResult? IBugTrackerApiImplementation.GetListValues(FieldListValuesInformation information)
    {
      BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

      switch (information.SettingKey)
      {
        case "Redmine-AssignedTo":
          return null;

        case "Redmine-Category":
          {
            // Categories belong to a project, so the project ID is part of the path.
            string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
              $"projects/{information.ProjectID}/issue_categories.xml");
            RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
            RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();
            List<DorbevanListItem> listItems = new List<DorbevanListItem>();
            XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/issue_categories/issue_category");
            if (nodes != null)
            {
              foreach (XmlNode node in nodes)
              {
                XmlNode? idNode = node.SelectSingleNode("id");
                XmlNode? nameNode = node.SelectSingleNode("name");
                // Value carries the server id, the form fillAdvancedSettings writes as
                // category_id, and Name carries the label. A missing id or name element becomes an
                // empty string.
                DorbevanListItem listItem = new DorbevanListItem()
                {
                  Name = nameNode?.InnerText ?? string.Empty,
                  Value = idNode?.InnerText ?? string.Empty,
                };
                listItems.Add(listItem);
              }
            }
            FieldListValuesResult result = new FieldListValuesResult()
            {
              Values = listItems.ToArray(),
            };
            return result;
          }
        case "Redmine-FixedVersion":
          {
            // Versions also belong to a project, so the project ID is in the path.
            string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
              $"projects/{information.ProjectID}/versions.xml");
            RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
            RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();
            List<DorbevanListItem> listItems = new List<DorbevanListItem>();
            XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/versions/version");
            if (nodes != null)
            {
              foreach (XmlNode node in nodes)
              {
                XmlNode? idNode = node.SelectSingleNode("id");
                XmlNode? nameNode = node.SelectSingleNode("name");
                DorbevanListItem listItem = new DorbevanListItem()
                {
                  Name = nameNode?.InnerText ?? string.Empty,
                  Value = idNode?.InnerText ?? string.Empty,
                };
                listItems.Add(listItem);
              }
            }
            FieldListValuesResult result = new FieldListValuesResult()
            {
              Values = listItems.ToArray(),
            };
            return result;
          }

        case "Redmine-ParentIssue":
          return null;

        case "Redmine-Priority":
          {
            // Priorities, statuses and trackers are server-wide, so these URLs carry no project
            // ID.
            string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
              "enumerations/issue_priorities.xml");
            RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
            RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();
            List<DorbevanListItem> listItems = new List<DorbevanListItem>();
            XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/issue_priorities/issue_priority");
            if (nodes != null)
            {
              foreach (XmlNode node in nodes)
              {
                XmlNode? idNode = node.SelectSingleNode("id");
                XmlNode? nameNode = node.SelectSingleNode("name");
                DorbevanListItem listItem = new DorbevanListItem()
                {
                  Name = nameNode?.InnerText ?? string.Empty,
                  Value = idNode?.InnerText ?? string.Empty,
                };
                listItems.Add(listItem);
              }
            }
            FieldListValuesResult result = new FieldListValuesResult()
            {
              Values = listItems.ToArray(),
            };
            return result;
          }
        case "Redmine-Status":
          {
            string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
              "issue_statuses.xml");
            RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
            RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();
            List<DorbevanListItem> listItems = new List<DorbevanListItem>();
            XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/issue_statuses/issue_status");
            if (nodes != null)
            {
              foreach (XmlNode node in nodes)
              {
                XmlNode? idNode = node.SelectSingleNode("id");
                XmlNode? nameNode = node.SelectSingleNode("name");
                DorbevanListItem listItem = new DorbevanListItem()
                {
                  Name = nameNode?.InnerText ?? string.Empty,
                  Value = idNode?.InnerText ?? string.Empty,
                };
                listItems.Add(listItem);
              }
            }
            FieldListValuesResult result = new FieldListValuesResult()
            {
              Values = listItems.ToArray(),
            };
            return result;
          }
        case "Redmine-Tracker":
          {
            string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
              "trackers.xml");
            RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
            RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();
            List<DorbevanListItem> listItems = new List<DorbevanListItem>();
            XmlNodeList? nodes = resultInfo.ResultXml?.SelectNodes("/trackers/tracker");
            if (nodes != null)
            {
              foreach (XmlNode node in nodes)
              {
                XmlNode? idNode = node.SelectSingleNode("id");
                XmlNode? nameNode = node.SelectSingleNode("name");
                DorbevanListItem listItem = new DorbevanListItem()
                {
                  Name = nameNode?.InnerText ?? string.Empty,
                  Value = idNode?.InnerText ?? string.Empty,
                };
                listItems.Add(listItem);
              }
            }
            FieldListValuesResult result = new FieldListValuesResult()
            {
              Values = listItems.ToArray(),
            };
            return result;
          }
        case "Redmine-WatcherUsers":
          return null;

        default:
          // Custom field keys carry the field id after the prefix, for example Redmine-Custom-5.
          // No list is fetched for them.
          if (information.SettingKey.StartsWith("Redmine-Custom-"))
          {
            return null;
          }

          throw new ArgumentOutOfRangeException("SettingKey");
      }
    }

    /// <summary>
    /// Returns null when the reply has no XML or no project root. Value echoes the requested
    /// ProjectID rather than an id read from the reply.
    /// </summary>
    ProjectResult? IBugTrackerApiImplementation.GetProject(ProjectInformation information)
    {
      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
        "projects/" + information.ProjectID + ".xml");
      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
      RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

      if (resultInfo.ResultXml != null)
      {
        XmlNode? projectNode = resultInfo.ResultXml.SelectSingleNode("/project");
        if (projectNode != null)
        {
          XmlNode? nameNode = projectNode.SelectSingleNode("name");
          DorbevanProject project = new DorbevanProject()
          {
            Name = nameNode?.InnerText ?? string.Empty,
            Value = information.ProjectID,
          };
          ProjectResult result = new ProjectResult()
          {
            Info = project,
          };
          return result;
        }
        return null;
      }
      return null;
    }

    /// <summary>
    /// Redmine answers a list in pages, so the offset walks through them until total_count items
    /// are read. The query ends with "?" or "&amp;", to which the paging arguments are appended.
    /// </summary>
    private List<XmlNode> getAllPages(string query, string listName, string itemName)
    {
      List<XmlNode> nodes = new List<XmlNode>();
      int totalCount;
      do
      {
        // The offset is the number of items already collected, and each page asks for 100. With a
        // total_count of 250, the loop requests offsets 0, 100 and 200 and stops once 250 nodes
        // are held.
        string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, $"{query}offset={nodes.Count}&limit=100");
        RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
        RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

        XmlNodeList? page = resultInfo.ResultXml?.SelectNodes($"/{listName}/{itemName}");
        // An empty page, or a reply without XML, ends the walk early and keeps whatever was
        // collected so far.
        if (page == null || page.Count == 0)
        {
          break;
        }

        nodes.AddRange(page.Cast<XmlNode>());
        // total_count is read again on every page, so the loop bound follows the latest count from
        // the server.
        totalCount = RedmineXmlHelper.ReadXPath(resultInfo.ResultXml, $"/{listName}/@total_count").ToInt32();
      }
      while (nodes.Count < totalCount);

      return nodes;
    }

    /// <summary>
    /// Projects come from every page of projects.xml. Each becomes a DorbevanProject with the id as
    /// Value and the name as Name, using empty strings when these are absent.
    /// </summary>
    ProjectsResult IBugTrackerApiImplementation.GetProjects(ProjectsInformation information)
    {
      List<XmlNode> nodes = getAllPages("projects.xml?", "projects", "project");

      List<DorbevanProject> projects = new List<DorbevanProject>();

      if (nodes != null)
      {
        foreach (XmlNode node in nodes)
        {
          XmlNode? idNode = node.SelectSingleNode("id");
          XmlNode? nameNode = node.SelectSingleNode("name");
          DorbevanProject project = new DorbevanProject()
          {
            Name = nameNode?.InnerText ?? string.Empty,
            Value = idNode?.InnerText ?? string.Empty,
          };
          projects.Add(project);
        }
      }

      ProjectsResult result = new ProjectsResult()
      {
        Infos = projects.ToArray(),
      };

      return result;
    }

    CustomFieldsResult IBugTrackerApiImplementation.GetCustomFields(CustomFieldsInformation information)
    {
      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl, $"custom_fields.xml");

      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);

      RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

      List<DorbevanCustomField> list = new List<DorbevanCustomField>();

      if (resultInfo.ResultXml != null)
      {
        // Parsing of the custom field definitions is left to
        // RedminIssueController.GetCustomFields. A reply without XML gives an empty array.
        DorbevanCustomField[] fields = RedminIssueController.GetCustomFields(resultInfo.ResultXml.
          SelectNodes("/custom_fields/custom_field"));

        list.AddRange(fields);
      }

      CustomFieldsResult result = new CustomFieldsResult()
      {
        Fields = list.ToArray(),
      };

      return result;
    }

    /// <summary>
    /// Reports what this implementation supports: filtering by ID and by search text, as
    /// GetIssuesForProject does, but no free, stored or type queries.
    /// </summary>
    CapabilitiesResult IBugTrackerApiImplementation.GetCapabilities(CapabilitiesInformation information)
    {
      CapabilitiesResult result = new CapabilitiesResult()
      {
        AcceptsHtmlInput = true,
        AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription(),
        SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames(),
        CanGetIssuesByFreeQuery = false,
        CanGetIssuesByIDs = true,
        CanGetIssuesByStoredQuery = false,
        CanGetIssuesByType = false,
        CanGetIssuesSearchString = true,
        CustomSettingsPropertyGridProvider = new RedmineCustomSettingsPropertyGridProvider(_settings),
      };

      return result;
    }

    #endregion

    /// <summary>
    /// Null settings are rejected here, so _settings is non-null in every other member.
    /// </summary>
    public RedmineApi(BugTrackerApiSettings? settings)
    {
      if (settings == null)
      {
        throw new ArgumentException(Resources.MissingBugTrackerApiSettings,
          nameof(settings));
      }
      _settings = settings;
    }

    /// <summary>
    /// Always asks for attachments and journals and passes includeAttachments on to
    /// RedminIssueController.FillIssueFromRedmine, which fills the issue from the reply XML.
    /// Returns null when the reply has no XML.
    /// </summary>
    private DorbevanIssue? doGetIssue(string issueID, bool includeAttachments)
    {
      string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
        "issues/" + issueID + ".xml?include=attachments,journals");
      RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);
      RedmineApiResultInfo resultInfo = restHelper.SendGetRequest();

      if (resultInfo.ResultXml != null)
      {
        DorbevanIssue issue = new DorbevanIssue();
        RedminIssueController.FillIssueFromRedmine(_settings, issue, resultInfo.ResultXml, includeAttachments);
        return issue;
      }
      return null;
    }

    /// <summary>
    /// Uploads each attachment's bytes to uploads.xml, one request per file, and collects the
    /// returned tokens in attachment order. With no attachments, it sends no request and returns an
    /// empty array.
    /// </summary>
    private UploadInfo[] checkDoUploadAttachments(IssueAddInformation information)
    {
      List<UploadInfo> uploadInfos = new List<UploadInfo>();

      if (information.Issue.Attachments is { Length: > 0 })
      {
        string innerUrl = RedmineRestHelper.CombineVirtual(_settings.WebServiceUrl,
          "uploads.xml");

        foreach (DorbevanAttachment att in information.Issue.Attachments)
        {
          RedmineRestHelper restHelper = new RedmineRestHelper(innerUrl, _settings);

          RedmineApiResultInfo resultInfo = restHelper.SendUploadRequest(att.FileContent);

          if (resultInfo.StatusCode == HttpStatusCode.Created && resultInfo.ResultXml != null)
          {
            XmlNode? tokenNode = resultInfo.ResultXml.SelectSingleNode("/upload/token");
            // A 201 reply that lacks /upload/token stops the whole add with an exception.
            if (tokenNode == null)
            {
              throw new NullReferenceException();
            }

            // The MIME type is chosen from the file extension, and only the file name without
            // directories is sent; for example, logs/app.txt becomes app.txt.
            UploadInfo uploadInfo = new UploadInfo()
            {
              ContentType = MimeHelper.MapFileExtensionToMimeType(new FileInfo(att.FileName).Extension),
              FileName = Path.GetFileName(att.FileName),
              Token = tokenNode.InnerText,
            };
            uploadInfos.Add(uploadInfo);
          }
          else
          {
            // Any status other than 201, or a reply without XML, aborts the add. The reply text,
            // status code and description are stored in Exception.Data for the caller.
            Exception exception = new Exception(Resources.SR_Redmine_ErrorUploading);
            exception.Data["xml"] = resultInfo.ResultXml?.InnerText ?? String.Empty;
            exception.Data["status-code"] = resultInfo.StatusCode;
            exception.Data["status-description"] = resultInfo.StatusDescription;
            throw exception;
          }
        }
      }

      return uploadInfos.ToArray();
    }

    /// <summary>
    /// Links uploaded files to the new issue by adding an uploads array of token, filename and
    /// content_type entries. Nothing is added when there are no uploads.
    /// </summary>
    private static void checkDoConnectAttachments(ICollection<UploadInfo> infos, XmlElement issueNode, XmlDocument doc)
    {
      if (infos is { Count: > 0 })
      {
        XmlElement node = doc.CreateElement("uploads"); // array of upload

        issueNode.AppendChild(node);

        XmlAttribute attr = doc.CreateAttribute("type");

        // type="array" marks the element as a list in Redmine's XML format.
        attr.InnerText = "array";

        node.Attributes.Append(attr);

        foreach (UploadInfo info in infos)
        {
          XmlElement up1 = doc.CreateElement("upload");

          node.AppendChild(up1);

          XmlElement up2 = doc.CreateElement("token");

          up1.AppendChild(up2);
          up2.InnerText = info.Token;

          up2 = doc.CreateElement("filename");

          up1.AppendChild(up2);
          up2.InnerText = info.FileName;

          up2 = doc.CreateElement("content_type");

          up1.AppendChild(up2);
          up2.InnerText = info.ContentType;
        }
      }
    }

    /// <summary>
    /// Writes each known advanced setting as the matching Redmine id element and skips values that
    /// are missing, empty or whitespace-only. It then writes every Redmine-Custom- key as a custom
    /// field.
    /// </summary>
    private static void fillAdvancedSettings(Dictionary<string, string>? advancedSettings, XmlElement issueNode)
    {
      // All new elements must be created by the issue's own document, so that document is taken
      // from issueNode.
      XmlDocument? doc = issueNode.OwnerDocument;
      if (doc == null)
      {
        throw new NullReferenceException();
      }

      string? value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-Tracker");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("tracker_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-Status");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("status_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-Priority");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("priority_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-Category");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("category_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-FixedVersion");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("fixed_version_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-AssignedTo");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("assigned_to_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-ParentIssue");
      if (!String.IsNullOrWhiteSpace(value))
      {
        XmlElement node = doc.CreateElement("parent_issue_id");
        issueNode.AppendChild(node);
        node.InnerText = value;
      }

      value = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Redmine-WatcherUsers");
      if (!String.IsNullOrWhiteSpace(value))
      {
        // Watcher ids may be separated by semicolons, commas or whitespace. For example, "3; 7,9"
        // yields 3, 7 and 9, and RemoveEmptyEntries drops the gaps between adjacent separators.
        string[] ids = value.Trim().Split(new[] { ';', ',', ' ', '\t', '\r', '\n' },
          StringSplitOptions.RemoveEmptyEntries);

        if (value.Length > 0)
        {
          XmlElement node = doc.CreateElement("watcher_user_ids"); // array of watcher_user_id

          issueNode.AppendChild(node);

          XmlAttribute attr = doc.CreateAttribute("type");

          attr.InnerText = "array";

          node.Attributes.Append(attr);

          foreach (string id in ids)
          {
            XmlElement user = doc.CreateElement("watcher_user_id");

            node.AppendChild(user);
            user.InnerText = id;
          }
        }
      }

      // Created only when the first custom key is found, so no empty custom_fields element is
      // sent.
      XmlElement? customFieldsNode = null;

      if (advancedSettings != null)
      {
        // ReSharper disable PossibleNullReferenceException
        foreach (var kvp in advancedSettings)
        {
          if (kvp.Key.StartsWith("Redmine-Custom-"))
          {
            if (customFieldsNode == null)
            {
              customFieldsNode = doc.CreateElement("custom_fields");
              issueNode.AppendChild(customFieldsNode);
              XmlAttribute attr = doc.CreateAttribute("type");
              attr.InnerText = "array";
              customFieldsNode.Attributes.Append(attr);
            }
            // The text after the prefix becomes the field id: Redmine-Custom-12 = "High" produces
            // custom_field id="12" with the value High. Values are written as given, even empty
            // ones, and a key that is just the prefix gives an empty id.
            string customFieldId = kvp.Key.Substring("Redmine-Custom-".Length);

            XmlElement customField = doc.CreateElement("custom_field");

            customFieldsNode.AppendChild(customField);

            XmlAttribute node = doc.CreateAttribute("id");
            node.InnerText = customFieldId;
            customField.Attributes.Append(node);

            XmlElement child = doc.CreateElement("value");
            customField.AppendChild(child);
            child.InnerText = kvp.Value;
          }
        }
        // ReSharper restore PossibleNullReferenceException
      }
    }

    private static string getAdvancedSettingValuesDescription()
    {
      StringBuilder sb = new StringBuilder();

      return sb.ToString();
    }

    private static string[] getSupportedAdvancedSettingsNames()
    {
      // "Redmine-Custom-" stands for the prefix shared by all custom field keys rather than for a
      // single setting.
      List<string> s = new List<string>()
      {
        "Redmine-AssignedTo",
        "Redmine-Category",
        "Redmine-FixedVersion",
        "Redmine-ParentIssue",
        "Redmine-Priority",
        "Redmine-Status",
        "Redmine-Tracker",
        "Redmine-WatcherUsers",
        "Redmine-Custom-",
      };

      s.Sort();

      return s.ToArray();
    }

    /// <summary>
    /// Data from one successful upload, kept until the issue XML is built: the server token plus
    /// the file name and MIME type sent with it.
    /// </summary>
    private class UploadInfo
    {
      public string Token { get; set; }
      public string FileName { get; set; }
      public string ContentType { get; set; }
    }
  }
}
