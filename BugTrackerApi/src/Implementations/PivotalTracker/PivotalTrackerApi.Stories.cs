/*
 * Reads a project and its stories from Pivotal Tracker's XML REST service. Each method builds a
 * URL under the configured base with PivotalTrackerRestHelper.CombineVirtual and sends a GET. It
 * checks the reply with CheckThrowIntelligent before reading ResultXml, then maps XML elements
 * into result objects through SafeGetInnerText.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;

namespace BugTrackerApi.Implementations.PivotalTracker
{
    public partial class PivotalTrackerApi
    {
        ProjectResult IBugTrackerApiImplementation.GetProject(ProjectInformation information)
        {
            string url = PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, "projects/" + information.ProjectID);

            PivotalTrackerApiResultInfo result = new PivotalTrackerRestHelper(url, _settings).SendGetRequest();
            result.CheckThrowIntelligent();

            // When the reply has no /project root, node is null and the ?. calls pass null to
            // SafeGetInnerText for both the name and the id.
            XmlNode node = result.ResultXml.SelectSingleNode("/project");
            return new ProjectResult { Info = new DorbevanProject { Name = PivotalTrackerRestHelper.SafeGetInnerText(node?.SelectSingleNode("name")), Value = PivotalTrackerRestHelper.SafeGetInnerText(node?.SelectSingleNode("id")) } };
        }

        /// <summary>
        /// The wanted IDs, the story type and the search text go into the service's filter
        /// ("id:1,2 type:bug text"); a manual query is added to it as it stands.
        /// </summary>
        IssuesForProjectResult IBugTrackerApiImplementation.GetIssuesForProject(IssuesForProjectInformation information)
        {
            var filter = new List<string>();
            // A null or empty IssueIDs adds no id clause, because the null-conditional Length
            // comparison is then false.
            if (information.IssueIDs?.Length > 0) filter.Add("id:" + string.Join(",", information.IssueIDs));
            if (!string.IsNullOrEmpty(information.IssueType)) filter.Add("type:" + information.IssueType);
            if (!string.IsNullOrEmpty(information.SearchText)) filter.Add(information.SearchText);
            if (!string.IsNullOrEmpty(information.ManualQuery)) filter.Add(information.ManualQuery);

            string path = "projects/" + information.ProjectID + "/stories";
            // The whole filter is escaped as one query value, so "id:1,2 type:bug" is sent as
            // "id%3A1%2C2%20type%3Abug"; with no clauses the URL has no query string.
            if (filter.Count > 0) path += "?filter=" + Uri.EscapeDataString(string.Join(" ", filter));

            PivotalTrackerApiResultInfo result = new PivotalTrackerRestHelper(PivotalTrackerRestHelper.CombineVirtual(_settings.WebServiceUrl, path), _settings).SendGetRequest();
            result.CheckThrowIntelligent();

            var issues = new List<DorbevanIssue>();
            XmlNodeList nodes = result.ResultXml.SelectNodes("/stories/story");
            // A null node list leaves the result empty instead of failing.
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Each field is read from a story child element by name, and an absent element
                    // goes through SafeGetInnerText like the project fields.
                    issues.Add(new DorbevanIssue
                    {
                        IssueID = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("id")),
                        Summary = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("name")),
                        Description = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("description")),
                        Type = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("story_type")),
                        State = PivotalTrackerRestHelper.SafeGetInnerText(node.SelectSingleNode("current_state")),
                    });
                }
            }

            return new IssuesForProjectResult { Issues = issues.ToArray() };
        }
    }
}
