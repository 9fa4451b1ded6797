/*
 * Implements the bug tracker interface against the Pivotal Tracker REST service by building XML
 * request bodies, sending them through PivotalTrackerRestHelper and reading ids and lists back out
 * of the XML replies. Each operation that talks to the service joins the configured web service
 * URL with a project- or story-relative path and creates a fresh helper for that URL. It sends one
 * request and calls CheckThrowIntelligent on the reply before reading it, so service errors
 * surface as PivotalTrackerApiException. The only shared state is the settings object taken by the
 * constructor. GetListValues, GetCustomFields, GetIssue and GetCapabilities answer without
 * contacting the service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Internals;
using BugTrackerApi.Properties;

namespace BugTrackerApi.Implementations.PivotalTracker
{
    public partial class PivotalTrackerApi : IBugTrackerApiImplementation
    {
        /// <summary>
        /// Read by every operation for the web service URL and the author name, and handed to each
        /// helper for credentials and proxy.
        /// </summary>
        private readonly BugTrackerApiSettings _settings;

        public PivotalTrackerApi(BugTrackerApiSettings settings)
        {
            // Rejecting null here means no later member has to check _settings before use.
            if (settings == null)
            {
                throw new ArgumentException(Resources.MissingBugTrackerApiSettings, "settings");
            }

            _settings = settings;
        }

        IssueAddResult IBugTrackerApiImplementation.AddIssue(IssueAddInformation information)
        {
            #region Submit the new issue

            // Stories are created under their project, e.g. ProjectID 42 gives the relative path
            // projects/42/stories.
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, "projects/" + information.ProjectID + "/stories");

            XmlDocument doc = new XmlDocument();

            // Story root node
            XmlElement storyNode = doc.CreateElement("story");
            doc.AppendChild(storyNode);

            // Story type comes from the issue's advanced settings and falls back to bug; estimate
            // and labels have no fallback and are passed as null when the setting is absent.
            addChildNode(storyNode, "story_type", BugTrackerHelper.GetAdvancedSettingValue(information.Issue.AdvancedSettings, "PivotalTracker-StoryType", "bug"));
            addChildNode(storyNode, "estimate", BugTrackerHelper.GetAdvancedSettingValue(information.Issue.AdvancedSettings, "PivotalTracker-Estimate", null));
            addChildNode(storyNode, "labels", BugTrackerHelper.GetAdvancedSettingValue(information.Issue.AdvancedSettings, "PivotalTracker-Labels", null));
            addChildNode(storyNode, "name", information.Issue.Summary);
            addChildNode(storyNode, "description", information.Issue.Description);
            // The requesting user is always the configured author, not taken from the issue.
            addChildNode(storyNode, "requested_by", _settings.AuthorUserNameIntelligent);

            PivotalTrackerRestHelper helper = new PivotalTrackerRestHelper(url, _settings);
            PivotalTrackerApiResultInfo uploadResult = helper.SendPostRequest(doc);

            // Must run before the id is read: an error reply has no /story/id, and this call turns
            // it into an exception instead.
            uploadResult.CheckThrowIntelligent();

            // SafeGetInnerText yields null when the reply has no id node, and ConvertHelper
            // decides what number that becomes.
            string id = PivotalTrackerRestHelper.SafeGetInnerText(uploadResult.ResultXml.SelectSingleNode("/story/id"));

            int storyId = ConvertHelper.ToInt32(id);

            #endregion

            #region attachments

            // With null Attachments the lifted comparison null > 0 is false, so the loop is
            // skipped without a null check of its own.
            if (information.Issue.Attachments?.Length > 0)
            {
                foreach (DorbevanAttachment attachment in information.Issue.Attachments)
                {
                    // Attachments are handled only after the story exists, because each one is
                    // tied to the new story id.
                    uploadIssueAttachment(attachment, storyId, information);
                }
            }

            #endregion

            // And return the result
            return new IssueAddResult { IssueID = storyId };
        }

        private void uploadIssueAttachment(DorbevanAttachment attachment, int storyID, IssueAddInformation information)
        {
        }

        NoteAddResult IBugTrackerApiImplementation.AddNote(NoteAddInformation information)
        {
            // Notes go under the story, e.g. project 42 and bug 7 give
            // projects/42/stories/7/notes.
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, "projects/" + information.ProjectID + "/stories/" + information.BugID + "/notes");

            XmlDocument doc = new XmlDocument();

            // Root node
            XmlElement noteNode = doc.CreateElement("note");
            doc.AppendChild(noteNode);

            addChildNode(noteNode, "text", information.Note);
            // The author is the configured user name, the same value used as requested_by for new
            // stories.
            addChildNode(noteNode, "author", _settings.AuthorUserNameIntelligent);

            PivotalTrackerRestHelper helper = new PivotalTrackerRestHelper(url, _settings);
            PivotalTrackerApiResultInfo result = helper.SendPostRequest(doc);

            result.CheckThrowIntelligent();

            // The id read here belongs to the new note, and it is that number that is placed in
            // the result's IssueID.
            string id = PivotalTrackerRestHelper.SafeGetInnerText(result.ResultXml.SelectSingleNode("/note/id"));

            // And return the result
            return new NoteAddResult { IssueID = ConvertHelper.ToInt32(id) };
        }

        IssueIDExistsResult IBugTrackerApiImplementation.IssueIDExists(IssueIDExistsInformation information)
        {
            // %3A is the percent-encoded colon, so the service receives the filter id:{BugID} and
            // answers with a list of matching stories.
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, $"projects/{information.ProjectID}/stories?filter=id%3A{information.BugID}");

            PivotalTrackerRestHelper helper = new PivotalTrackerRestHelper(url, _settings);
            PivotalTrackerApiResultInfo result = helper.SendGetRequest();

            result.CheckThrowIntelligent();

            // The filter URL answers with a story list, read as /stories/story as in
            // GetNotesForIssue; when nothing matches, the null id decides the result through
            // ConvertHelper.
            string id = PivotalTrackerRestHelper.SafeGetInnerText(result.ResultXml.SelectSingleNode("/stories/story/id"));

            // A story counts as existing only when its converted id is greater than zero.
            return new IssueIDExistsResult { Exists = ConvertHelper.ToInt32(id) > 0 };
        }

        /// <summary>
        /// Builds the help text returned through GetCapabilities; {ProjectID} and {BugID} are
        /// placeholders the user replaces, not format arguments of this method.
        /// </summary>
        private static string getAdvancedSettingValuesDescription()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("Use the following formats for the URLs:");
            result.AppendLine();
            result.AppendLine("Web service URL = https://www.pivotaltracker.com/services/v3");
            result.AppendLine("Project URL = https://www.pivotaltracker.com/projects/{ProjectID}");
            result.AppendLine("Root URL = https://www.pivotaltracker.com");
            result.AppendLine("Ticket URL = https://www.pivotaltracker.com/projects/{ProjectID}/stories/{BugID}");

            return result.ToString();
        }

        private static string[] getSupportedAdvancedSettingsNames()
        {
            // These three names are the only advanced settings that AddIssue reads.
            List<string> result = new List<string> { "PivotalTracker-StoryType", "PivotalTracker-Estimate", "PivotalTracker-Labels" };

            // The default string comparer orders the list as PivotalTracker-Estimate,
            // PivotalTracker-Labels, PivotalTracker-StoryType.
            result.Sort();

            return result.ToArray();
        }

        /// <summary>
        /// Callers receive null here rather than an empty result object.
        /// </summary>
        FieldListValuesResult IBugTrackerApiImplementation.GetListValues(FieldListValuesInformation information)
        {
            // Difficult to enumerate, give up
            return null;
        }

        ProjectsResult IBugTrackerApiImplementation.GetProjects(ProjectsInformation information)
        {
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, "projects");

            PivotalTrackerRestHelper helper = new PivotalTrackerRestHelper(url, _settings);
            PivotalTrackerApiResultInfo result = helper.SendGetRequest();

            // A failed reply throws here, so the XPath below only ever runs on a reply that was
            // accepted.
            result.CheckThrowIntelligent();

            List<DorbevanProject> projects = new List<DorbevanProject>();

            // Each project element yields one entry whose name text becomes Name and whose id text
            // becomes Value; a missing child leaves that member null.
            XmlNodeList nodes = result.ResultXml.SelectNodes("/projects/project");
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    DorbevanProject project = new DorbevanProject { Name = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("name")), Value = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("id")) };
                    projects.Add(project);
                }
            }

            return new ProjectsResult { Infos = projects.ToArray() };
        }

        CustomFieldsResult IBugTrackerApiImplementation.GetCustomFields(CustomFieldsInformation information)
        {
            CustomFieldsResult result = new CustomFieldsResult();
            // An empty array is returned, never null, so callers can enumerate Fields directly.
            result.Fields = new DorbevanCustomField[0];

            return result;
        }

        NotesQueryResult IBugTrackerApiImplementation.GetNotesForIssue(NotesQueryInformation information)
        {
            // Uses the same filtered story list as IssueIDExists; the notes come nested inside
            // each story element.
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, $"projects/{information.ProjectID}/stories?filter=id%3A{information.BugID}");

            PivotalTrackerRestHelper helper = new PivotalTrackerRestHelper(url, _settings);
            PivotalTrackerApiResultInfo result = helper.SendGetRequest();

            result.CheckThrowIntelligent();

            List<DorbevanNote> notes = new List<DorbevanNote>();
            // Collects notes from every story the filter matched, in document order.
            XmlNodeList storyNodes = result.ResultXml.SelectNodes("/stories/story/notes/note");

            if (storyNodes != null)
            {
                foreach (XmlNode xml in storyNodes)
                {
                    // The reply carries a single author value, so it fills both the reporter name
                    // and the reporter real name.
                    var note = new DorbevanNote
                    {
                        BugID = information.BugID,
                        NoteID = PivotalTrackerRestHelper.SafeGetInnerText(xml.SelectSingleNode("id")),
                        NoteText = PivotalTrackerRestHelper.SafeGetInnerText(xml.SelectSingleNode("text")),
                        ReporterName = PivotalTrackerRestHelper.SafeGetInnerText(xml.SelectSingleNode("author")),
                        ReporterRealName = PivotalTrackerRestHelper.SafeGetInnerText(xml.SelectSingleNode("author")),
                    };

                    // The ?? keeps dateString non-null, so EndsWith below is safe when a note has
                    // no noted_at element.
                    string dateString = PivotalTrackerRestHelper.SafeGetInnerText(xml.SelectSingleNode("noted_at")) ?? string.Empty;
                    // The exact format below has no time-zone part, so a trailing " UTC" would
                    // make parsing fail; once stripped, DateTimeStyles.None yields a DateTime of
                    // unspecified kind.
                    if (dateString.EndsWith(" UTC"))
                    {
                        // Grr
                        dateString = dateString.Substring(0, dateString.Length - " UTC".Length);
                    }

                    // When the text does not match yyyy/MM/dd HH:mm:ss, Date keeps its default and
                    // the note is still added.
                    if (DateTime.TryParseExact(dateString, new[] { "yyyy/MM/dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        note.Date = date;
                    }

                    notes.Add(note);
                }
            }

            return new NotesQueryResult { Notes = notes.ToArray() };
        }

        private static void addChildNode(XmlNode node, string name, string value)
        {
            // An XmlDocument itself has a null OwnerDocument, so callers must pass an element
            // inside the document, such as the story or note root.
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            XmlElement child = node.OwnerDocument.CreateElement(name);
            // InnerText stores the value as text, so characters such as < and & in summaries or
            // notes are escaped rather than read as markup.
            child.InnerText = value;

            node.AppendChild(child);
        }

        IssueResult IBugTrackerApiImplementation.GetIssue(IssueInformation information)
        {
            // Only the advanced settings are cleaned; no request is sent and an empty IssueResult
            // is returned.
            BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

            // Do nothing

            return new IssueResult();
        }

        CapabilitiesResult IBugTrackerApiImplementation.GetCapabilities(CapabilitiesInformation information)
        {
            // AcceptsHtmlInput is false, so summaries, descriptions and notes are sent as plain
            // text.
            return new CapabilitiesResult
            {
                AcceptsHtmlInput = false,
                AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription(),
                SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames()
            };
        }
    }
}
