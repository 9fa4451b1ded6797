/*
 * Converts between the tracker-neutral issue objects and MantisBT REST models in both directions.
 * FillAdvancedSettingsForIssue reads "Mantis-*" keys from a settings dictionary into a create
 * request. It resolves users and custom fields by fetching project data through the shared
 * RestClient, so the request's project must be set before it is called. FillIssueFromMantis goes
 * the other way: it copies a fetched MantisIssue into a DorbevanIssue, exposing the Mantis values
 * as named fields under the same "Mantis-*" names. It then downloads each attachment's bytes with
 * one request per file. LimitSummary is a static helper for trimming summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Implementations.MantisBT.Models;
using BugTrackerApi.Internals;
using RestSharp;

namespace BugTrackerApi.Implementations.MantisBT
{
    internal class MantisIssueController
    {
        private RestClient client;
        /// <summary>
        /// Upper bound, in characters, for a summary returned by LimitSummary, counting the
        /// trailing ellipsis.
        /// </summary>
        private const int MaxSummaryLength = 115;

        public MantisIssueController(RestClient client, BugTrackerApiSettings settings)
        {
            this.client = client;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Longer text keeps its first MaxSummaryLength
        /// - 1 characters and gains one ellipsis character, so the result is exactly
        /// MaxSummaryLength long. A 200-character summary becomes 114 characters plus "…", 115 in
        /// all, while a summary of exactly 115 characters passes through untouched.
        /// </summary>
        public static string? LimitSummary(string? summary)
        {
            if (string.IsNullOrEmpty(summary)) return summary;
            if (summary!.Length > MaxSummaryLength)
            {
                return summary.Substring(0, MaxSummaryLength - 1) + "…";
            }
            return summary;
        }

        /// <summary>
        /// Copies optional "Mantis-*" settings onto a create request. Text fields are written only
        /// when their setting is non-empty, so values already on the request survive. The
        /// enumerated fields (priority, severity, status, reproducibility, resolution, projection,
        /// eta, view state) are overwritten on every call that gets past the null check. When their
        /// setting is missing or empty they take a fixed default id. A null dictionary leaves the
        /// request untouched.
        /// </summary>
        internal void FillAdvancedSettingsForIssue(Dictionary<string, string>? advancedSettings, MantisCreateIssueRequest id)
        {
            if (advancedSettings == null) return;

            // The reporter setting may be an email, a numeric user id, a login name or a real
            // name. Each is compared, ignoring case, against the project's users, and the first
            // user matching any of them is used. With no match the request's reporter stays as it
            // was.
            var reporter = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Reporter");
            if (!string.IsNullOrEmpty(reporter))
            {
                // The project id comes from the request itself, so id.project must already be
                // filled in.
                var userRequest = new RestRequest($"projects/{id.project?.id}/users", Method.Get);
                userRequest.AddParameter("access_level", Convert.ToString(10), true);
                var userList = client.IntelliGet<MantisProjectUsersResponse>(userRequest);
                foreach (var user in userList?.users ?? new List<MantisUserRef>())
                {
                    // A user is skipped only when none of its four identifiers equals the setting;
                    // empty identifiers and ids of zero or below never count as a match.
                    if ((string.IsNullOrEmpty(user.email) || string.Compare(reporter, user.email, StringComparison.OrdinalIgnoreCase) != 0)
                        && (user.id <= 0 || string.Compare(reporter, user.id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.name) || string.Compare(reporter, user.name, StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.real_name) || string.Compare(reporter, user.real_name, StringComparison.OrdinalIgnoreCase) != 0))
                        continue;
                    id.reporter = user;
                    break;
                }   // foreach - users
            }

            // Resolved the same way as the reporter, with its own request for the user list.
            var handler = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Handler");
            if (!string.IsNullOrEmpty(handler))
            {
                var userRequest = new RestRequest($"projects/{id.project?.id}/users", Method.Get);
                userRequest.AddParameter("access_level", Convert.ToString(10), true);
                var userList = client.IntelliGet<MantisProjectUsersResponse>(userRequest);
                foreach (var user in userList?.users ?? new List<MantisUserRef>())
                {
                    if ((string.IsNullOrEmpty(user.email) || string.Compare(handler, user.email, StringComparison.OrdinalIgnoreCase) != 0)
                        && (user.id <= 0 || string.Compare(handler, user.id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.name) || string.Compare(handler, user.name, StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.real_name) || string.Compare(handler, user.real_name, StringComparison.OrdinalIgnoreCase) != 0))
                        continue;
                    id.handler = user;
                    break;
                }   // foreach - users
            }

            var category = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Category");
            if (!string.IsNullOrEmpty(category))
            {
                // A setting that parses as a whole number selects the category by id, anything
                // else by name: "7" gives id 7, "General" gives name "General".
                if (ConvertHelper.IsInt32(category))
                    id.category = new MantisCategoryRef() { id = category.ToInt32() };
                else
                    id.category = new MantisCategoryRef() { name = category };
            }

            var priority = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Priority"); ;
            // Missing or empty settings fall back to the defaults written here; present values go
            // through ToInt32, so they are expected to be numeric ids rather than names.
            id.priority = new MantisEntityRef() { id = string.IsNullOrEmpty(priority) ? 10 : priority.ToInt32() };
            var severity = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Severity");
            id.severity = new MantisEntityRef() { id = string.IsNullOrEmpty(severity) ? 60 : severity.ToInt32() };
            var status = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Status");
            id.status = new MantisEntityRef() { id = string.IsNullOrEmpty(status) ? (int)MantisMenuStatus.New : status.ToInt32() };
            var repr = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Reproducibility");
            id.reproducibility = new MantisEntityRef() { id = string.IsNullOrEmpty(repr) ? 100 : repr.ToInt32() };
            var resol = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Resolution");
            id.resolution = new MantisEntityRef() { id = string.IsNullOrEmpty(resol) ? (int)MantisMenuResolution.Open : resol.ToInt32() };
            var proj = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Projection");
            id.projection = new MantisEntityRef() { id = string.IsNullOrEmpty(proj) ? (int)MantisMenuProjection.None : proj.ToInt32() };
            var eta = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Eta");
            id.eta = new MantisEntityRef() { id = string.IsNullOrEmpty(eta) ? (int)MantisMenuEta.None : eta.ToInt32() };
            var sponsorship = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Sponsorship");
            if (!string.IsNullOrEmpty(sponsorship))
            {
                id.sponsorship_total = sponsorship;
            }
            var version = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Version");
            if (!string.IsNullOrEmpty(version))
            {
                id.version = version;
            }
            var build = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Build");
            if (!string.IsNullOrEmpty(build))
            {
                id.build = build;
            }
            var platform = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Platform");
            if (!string.IsNullOrEmpty(platform))
            {
                id.platform = platform;
            }
            var os = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-OS");
            if (!string.IsNullOrEmpty(os))
            {
                id.os = os;
            }
            var osBuild = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-OSBuild");
            if (!string.IsNullOrEmpty(osBuild))
            {
                id.os_build = osBuild;
            }
            var fixedInVersion = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-FixedInVersion");
            if (!string.IsNullOrEmpty(fixedInVersion))
            {
                id.fixed_in_version = fixedInVersion;
            }
            var stepsToRepro = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-StepsToReproduce");
            if (!string.IsNullOrEmpty(stepsToRepro))
            {
                id.steps_to_reproduce = stepsToRepro;
            }
            var addInfo = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-AdditionalInformation");
            if (!string.IsNullOrEmpty(addInfo))
            {
                id.additional_information = addInfo;
            }
            // The project's custom field definitions are needed to turn the keys from the settings
            // into field ids.
            var prjRequest = new RestRequest($"projects/{id.project?.id}", Method.Get);
            var allCustomFields = client.IntelliGet<MantisProject>(prjRequest)?.custom_fields ?? new List<MantisProjectCustomField>();
            var customFList = new List<MantisCustomField>();
            if (advancedSettings != null)
            {
                foreach (var item in advancedSettings)
                {
                    // Every key with this prefix becomes a custom field value, and the rest of the
                    // key names the field by id or name. "Mantis-Custom-12" and
                    // "Mantis-Custom-Team" look up "12" and "Team". An unmatched key still adds an
                    // entry, with a null field reference.
                    if (item.Key.StartsWith("Mantis-Custom-"))
                    {
                        var cFKey = item.Key.Substring("Mantis-Custom-".Length);
                        var findCF = new MantisCustomField()
                        {
                            field = getCustomFieldByKey(allCustomFields, cFKey),
                            value = item.Value
                        };
                        customFList.Add(findCF);
                    }
                }   // foreach
            }
            // The request's custom_fields list is replaced only when at least one such key exists.
            if (customFList.Count > 0)
                id.custom_fields = customFList;
            var viewState = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-ViewState");
            // View state defaults to public when no setting is given.
            id.view_state = !string.IsNullOrEmpty(viewState) ? new MantisEntityRef { id = viewState.ToInt32() } : new MantisEntityRef { id = (int)MantisMenuView.Public };
        }

        /// <summary>
        /// Returns a reference carrying only the id of the first project custom field whose id or
        /// name equals the key, ignoring case, or null when none does. Fields with an id of zero or
        /// below can be found by name only.
        /// </summary>
        private static MantisCustomFieldRef? getCustomFieldByKey(List<MantisProjectCustomField> allCustomFields, string key)
        {
            foreach (var item in allCustomFields)
            {
                if ((item.id <= 0 || string.Compare(key, item.id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                    && (string.IsNullOrEmpty(item.name) || string.Compare(key, item.name, StringComparison.OrdinalIgnoreCase) != 0))
                    continue;
                return new MantisCustomFieldRef() { id = item.id };
            }
            return null;
        }

        /// <summary>
        /// Fills the summary, description and named fields first, then the attachments; each step
        /// writes separate properties of zetaIssue.
        /// </summary>
        public void FillIssueFromMantis(DorbevanIssue zetaIssue, MantisIssue mantisIssue)
        {
            doFillIssue(zetaIssue, mantisIssue);
            doFillAttachments(zetaIssue, mantisIssue);
        }

        private void doFillIssue(DorbevanIssue zetaIssue, MantisIssue mantisIssue)
        {
            // The numeric Mantis id is stored as text.
            zetaIssue.IssueID = mantisIssue.id.ToString();
            zetaIssue.Summary = mantisIssue.summary;
            zetaIssue.Description = mantisIssue.description;

            // Enumerated values keep their display name in Value and their numeric id in ID, and
            // users are shown by email. A null reference object on the Mantis side leaves both
            // Value and ID null. Each name matches a setting key read by
            // FillAdvancedSettingsForIssue.
            var fields = new List<DorbevanIssueField>
            {
                new DorbevanIssueField { Name = "Mantis-Reporter",           Value = mantisIssue.reporter?.email, ID = mantisIssue.reporter?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Handler",            Value = mantisIssue.handler?.email, ID = mantisIssue.handler?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Category",           Value =  mantisIssue.category?.name },
                new DorbevanIssueField { Name = "Mantis-Severity",           Value = mantisIssue.severity?.name, ID = mantisIssue.severity?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Priority",           Value = mantisIssue.priority?.name, ID = mantisIssue.priority?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Build",              Value = mantisIssue.build },
                new DorbevanIssueField { Name = "Mantis-Eta",                Value = mantisIssue.eta?.name,              ID = mantisIssue.eta?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-FixedInVersion",     Value = mantisIssue.fixed_in_version },
                new DorbevanIssueField { Name = "Mantis-OS",                 Value = mantisIssue.os },
                new DorbevanIssueField { Name = "Mantis-OSBuild",            Value = mantisIssue.os_build },
                new DorbevanIssueField { Name = "Mantis-Platform",           Value = mantisIssue.platform },
                new DorbevanIssueField { Name = "Mantis-Projection",         Value = mantisIssue.projection?.name,           ID = mantisIssue.projection?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Reproducibility",    Value = mantisIssue.reproducibility?.name,      ID = mantisIssue.reproducibility?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Resolution",         Value = mantisIssue.resolution?.name,           ID = mantisIssue.resolution?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-Sponsorship",        Value = mantisIssue.sponsorship_total },
                new DorbevanIssueField { Name = "Mantis-Status",             Value = mantisIssue.status?.name,               ID = mantisIssue.status?.id.ToString() },
                new DorbevanIssueField { Name = "Mantis-StepsToReproduce",   Value = mantisIssue.steps_to_reproduce },
                new DorbevanIssueField { Name = "Mantis-Version",            Value = mantisIssue.version },
                new DorbevanIssueField { Name = "Mantis-ViewState",          Value = mantisIssue.view_state?.name,           ID = mantisIssue.view_state?.id.ToString() }
            };
            
            // Replaces any fields the issue already had.
            zetaIssue.Fields = fields.ToArray();
            // State and Type are the display names of the Mantis status and severity, looked up in
            // the list just assigned, so this must come after Fields is set.
            zetaIssue.State = zetaIssue.GetFieldByName("Mantis-Status").SafeGetValue();
            zetaIssue.Type = zetaIssue.GetFieldByName("Mantis-Severity").SafeGetValue();

        }   //  doFillIssue

        private void doFillAttachments(DorbevanIssue zetaIssue, MantisIssue mantisIssue)
        {
            // Attachments are left untouched when the Mantis issue has none.
            if (mantisIssue.attachments != null && mantisIssue.attachments.Count > 0)
            {
                // ToArray runs the projection at once, so one download request is sent per
                // attachment, in list order, before this method returns.
                zetaIssue.Attachments = mantisIssue.attachments.Select(mantisAtt =>
                {
                    var attRequest = new RestRequest($"issues/{mantisIssue.id}/files/{mantisAtt.id}", Method.Get);
                    // Asks for the raw file content; the response's RawBytes become the attachment
                    // body as received.
                    attRequest.AddHeader("Accept", "application/octet-stream");
                    var attResponse = client.IntelliGet(attRequest);
                    return new DorbevanAttachment
                    {
                        FileName = mantisAtt.filename,
                        FileContent = attResponse.RawBytes
                    };
                }).ToArray();
            }
        }   //  doFillAttachments   

    }
}
