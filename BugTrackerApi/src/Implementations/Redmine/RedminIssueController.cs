/*
 * Maps a Redmine issue XML document onto a DorbevanIssue, and maps custom field definition nodes
 * onto DorbevanCustomField objects. FillIssueFromRedmine fills the issue's text properties first.
 * It then builds a field list of four fixed Redmine-prefixed fields followed by the custom fields,
 * and looks up State and Type by name in that list, so Fields must be assigned before those
 * lookups. Attachment metadata is always read, but content is downloaded through RedmineRestHelper
 * only when requested.
 */
using System.Xml;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;

namespace BugTrackerApi.Implementations.Redmine;

internal static class RedminIssueController
{
    /// <summary>
    /// Overwrites the issue's properties in place. Each XPath is relative to the document node, so
    /// it matches only when the root element is issue. A missing node yields null rather than an
    /// error: an issue without a description leaves Description null.
    /// </summary>
    public static void FillIssueFromRedmine(BugTrackerApiSettings settings, DorbevanIssue zetaIssue, XmlDocument xml, bool includeAttachments)
    {
        zetaIssue.IssueID = RedmineXmlHelper.ReadXPath(xml, "issue/id");
        zetaIssue.Summary = RedmineXmlHelper.ReadXPath(xml, "issue/subject");
        zetaIssue.Description = RedmineXmlHelper.ReadXPath(xml, "issue/description");

        // The four fixed fields are always non-null objects even when their nodes are absent, in
        // which case Value and ID are null. So Redmine-Status and Redmine-Tracker are always in
        // the list for the name lookups below.
        var fields = new List<DorbevanIssueField>(5)
            {
                getIssueFieldTracker(xml),
                getIssueFieldStatus(xml),
                getIssueFieldPriority(xml),
                getIssueFieldAssignedTo(xml)
            };
        fields.AddRange(getIssueFieldCustomFields(xml));
        zetaIssue.Fields = [.. fields.Where(f => f is not null)];
        // Установить Состояние из поля Redmine-Status
        zetaIssue.State = zetaIssue.GetFieldByName("Redmine-Status")!.SafeGetValue();
        // Установить Тип из поля Redmine-Tracker
        zetaIssue.Type = zetaIssue.GetFieldByName("Redmine-Tracker")!.SafeGetValue();

        // Получить данные прикреплённых к задаче файлов
        zetaIssue.Attachments = getIssueAttachments(settings, xml, includeAttachments);
    }

    /// <summary>
    /// Reads the tracker element's name and id attributes; for &lt;tracker id="1" name="Bug"/&gt;
    /// this gives Value "Bug" and ID "1".
    /// </summary>
    private static DorbevanIssueField getIssueFieldTracker(XmlDocument xml)
    {
        return new DorbevanIssueField
        {
            Name = "Redmine-Tracker",
            Value = RedmineXmlHelper.ReadXPath(xml, "issue/tracker/@name"),
            ID = RedmineXmlHelper.ReadXPath(xml, "issue/tracker/@id")
        };
    }

    private static DorbevanIssueField getIssueFieldStatus(XmlDocument xml)
    {
        return new DorbevanIssueField
        {
            Name = "Redmine-Status",
            Value = RedmineXmlHelper.ReadXPath(xml, "issue/status/@name"),
            ID = RedmineXmlHelper.ReadXPath(xml, "issue/status/@id")
        };
    }

    private static DorbevanIssueField getIssueFieldPriority(XmlDocument xml)
    {
        return new DorbevanIssueField
        {
            Name = "Redmine-Priority",
            Value = RedmineXmlHelper.ReadXPath(xml, "issue/priority/@name"),
            ID = RedmineXmlHelper.ReadXPath(xml, "issue/priority/@id")
        };
    }

    private static DorbevanIssueField getIssueFieldAssignedTo(XmlDocument xml)
    {
        return new DorbevanIssueField
        {
            Name = "Redmine-AssignedTo",
            Value = RedmineXmlHelper.ReadXPath(xml, "issue/assigned_to/@name"),
            ID = RedmineXmlHelper.ReadXPath(xml, "issue/assigned_to/@id")
        };
    }

    /// <summary>
    /// Builds one DorbevanAttachment per attachment element, in document order, keeping content_url
    /// and filesize as raw strings in AdvancedSettings. It returns an empty array when there are
    /// none.
    /// </summary>
    private static DorbevanAttachment[] getIssueAttachments(BugTrackerApiSettings settings, XmlDocument xml, bool includeAttachments)
    {
        var attachments = new List<DorbevanAttachment>();
        var xNodeList = xml.SelectNodes("issue/attachments/attachment");
        if (xNodeList is not null)
        {
            foreach (XmlNode xNode in xNodeList)
            {
                var contentUrl = RedmineXmlHelper.ReadXPath(xNode, "content_url");
                var advancedSettings = new Dictionary<string, string?>(2)
                {
                    ["content_url"] = contentUrl,
                    ["filesize"] = RedmineXmlHelper.ReadXPath(xNode, "filesize")
                };
                var attachment = new DorbevanAttachment
                {
                    FileName = RedmineXmlHelper.ReadXPath(xNode, "filename"),
                    AdvancedSettings = advancedSettings
                };

                // Content is fetched only when the caller asked for it and a URL exists; otherwise
                // FileContent stays unset and no extra request is made.
                if (includeAttachments && !string.IsNullOrEmpty(contentUrl))
                {
                    attachment.FileContent = doGetAttachment(settings, contentUrl);
                }

                attachments.Add(attachment);
            }
        }
        return attachments.ToArray();
    }

    /// <summary>
    /// Issues a GET to the attachment's own URL using the same settings, so the same credentials
    /// and impersonation apply. On an HTTP error other than 407, the returned bytes are the error
    /// response body.
    /// </summary>
    private static byte[]? doGetAttachment(BugTrackerApiSettings settings, string url)
    {
        return new RedmineRestHelper(url, settings).SendGetRequestBytes();
    }

    /// <summary>
    /// Each custom_field element contributes its name and id attributes and the text of its value
    /// child, in document order.
    /// </summary>
    private static DorbevanIssueField[] getIssueFieldCustomFields(XmlDocument xml)
    {
        var fields = new List<DorbevanIssueField>();
        var xNodeList = xml.SelectNodes("issue/custom_fields/custom_field");
        if (xNodeList is not null)
        {
            foreach (XmlNode xNode in xNodeList)
            {
                var field = new DorbevanIssueField
                {
                    Name = RedmineXmlHelper.ReadXPath(xNode, "@name"),
                    ID = RedmineXmlHelper.ReadXPath(xNode, "@id"),
                    Value = RedmineXmlHelper.ReadXPath(xNode, "value")
                };
                fields.Add(field);
            }
        }
        return fields.ToArray();
    }

    /// <summary>
    /// Reads definitions rather than issue values: name and default_value are child elements, while
    /// the id child and the node's own type attribute go into AdvancedSettings. A null list gives
    /// an empty array.
    /// </summary>
    public static DorbevanCustomField[] GetCustomFields(XmlNodeList? fieldNodes)
    {
        var customFields = new List<DorbevanCustomField>();

        if (fieldNodes is not null)
        {
            foreach (XmlNode node in fieldNodes)
            {
                var advancedSettings = new Dictionary<string, string?>(2)
                {
                    ["id"] = RedmineXmlHelper.ReadXPath(node, "id"),
                    ["type"] = RedmineXmlHelper.ReadXPath(node, "./@type")
                };

                var customFiled = new DorbevanCustomField
                {
                    Name = RedmineXmlHelper.ReadXPath(node, "name"),
                    Value = RedmineXmlHelper.ReadXPath(node, "default_value"),
                    AdvancedSettings = advancedSettings
                };

                customFields.Add(customFiled);
            }
        }

        return customFields.ToArray();
    }
}
