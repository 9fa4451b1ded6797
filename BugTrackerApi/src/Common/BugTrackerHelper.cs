/*
 * Defines the advanced-setting key strings for each tracker and the helpers that read, write and
 * convert those settings as plain strings. Values follow three text forms. The first is a display
 * pair "name <value>", built by CombineAdvancedSettingValue and taken apart by SplitValue and
 * CleanupValue. The second is a semicolon list written by PutStringArray and read by
 * GetStringArray. The third is a semicolon list of "key:=value" pairs written by
 * PutStringPairArray and read by GetStringPairArray. The two Is checks tell the list forms apart,
 * and most helpers answer null for null or blank input instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BugTrackerApi.Internals;

namespace BugTrackerApi.Common
{
    public static class BugTrackerHelper
    {
        /// <summary>
        /// The string values here, not the constant names, are what appear as keys in the advanced
        /// settings dictionaries, so changing a value changes which entry is read.
        /// </summary>
        public const string SettingKeyBugzillaOperatingSystem = "Bugzilla-OperatingSystem";
        public const string SettingKeyBugzillaStatus = "Bugzilla-Status";
        public const string SettingKeyBugzillaResolution = "Bugzilla-Resolution";
        public const string SettingKeyBugzillaSeverity = "Bugzilla-Severity";
        public const string SettingKeyBugzillaPriority = "Bugzilla-Priority";
        public const string SettingKeyBugzillaPlatform = "Bugzilla-Platform";
        public const string SettingKeyBugzillaAlias = "Bugzilla-Alias";
        public const string SettingKeyBugzillaProduct = "Bugzilla-Product";
        public const string SettingKeyBugzillaComponent = "Bugzilla-Component";
        public const string SettingKeyBugzillaVersion = "Bugzilla-Version";
        public const string SettingKeyBugzillaTargetMilestone = "Bugzilla-TargetMilestone";
        public const string SettingKeyBugzillaAssignedTo = "Bugzilla-AssignedTo";

        public const string SettingKeyTracType = "Trac-Type";
        public const string SettingKeyTracMilestone = "Trac-Milestone";
        public const string SettingKeyTracVersion = "Trac-Version";
        public const string SettingKeyTracCc = "Trac-CC";
        public const string SettingKeyTracOwner = "Trac-Owner";
        public const string SettingKeyTracPriority = "Trac-Priority";
        public const string SettingKeyTracComponent = "Trac-Component";
        public const string SettingKeyTracKeywords = "Trac-Keywords";

        public const string SettingKeyJiraIssueType = "Jira-IssueType";
        public const string SettingKeyJiraPriority = "Jira-Priority";
        public const string SettingKeyJiraDueDate = "Jira-DueDate";
        public const string SettingKeyJiraComponents = "Jira-Components";
        public const string SettingKeyJiraAffectedVersions = "Jira-AffectedVersions";
        public const string SettingKeyJiraAssignee = "Jira-Assignee";
        public const string SettingKeyJiraReporter = "Jira-Reporter";
        public const string SettingKeyJiraEnvironment = "Jira-Environment";
        public const string SettingKeyJiraStatus = "Jira-Status";
        public const string SettingKeyJiraFixVersions = "Jira-FixVersions";
        public const string SettingKeyJiraResolution = "Jira-Resolution";
        public const string SettingKeyJiraVotes = "Jira-Votes";
        public const string SettingKeyJiraCustomValuePrefix = "Jira-Custom-";
        public const string SettingKeyJiraIsCloudJira = "Jira-IsCloudJira";
        public const string SettingKeyJiraAuthMode = "Jira-AuthMode";
        public const string SettingKeyJiraAuthHeaderName = "Jira-AuthHeaderName";
        public const string SettingKeyJiraAuthHeaderPrefix = "Jira-AuthHeaderPrefix";

        public const string SettingKeyRedmineTracker = "Redmine-Tracker";
        public const string SettingKeyRedmineStatus = "Redmine-Status";
        public const string SettingKeyRedminePriority = "Redmine-Priority";
        public const string SettingKeyRedmineCategory = "Redmine-Category";
        public const string SettingKeyRedmineFixedVersion = "Redmine-FixedVersion";
        public const string SettingKeyRedmineAssignedTo = "Redmine-AssignedTo";
        public const string SettingKeyRedmineParentIssue = "Redmine-ParentIssue";
        public const string SettingKeyRedmineWatcherUsers = "Redmine-WatcherUsers";
        public const string SettingKeyRedmineCustomValuePrefix = "Redmine-Custom-";

        public const string SettingKeyRequestTrackerRequestor = "RequestTracker-Requestor";
        public const string SettingKeyRequestTrackerCc = "RequestTracker-Cc";
        public const string SettingKeyRequestTrackerAdminCc = "RequestTracker-AdminCc";
        public const string SettingKeyRequestTrackerOwner = "RequestTracker-Owner";
        public const string SettingKeyRequestTrackerStatus = "RequestTracker-Status";
        public const string SettingKeyRequestTrackerInitialPriority = "RequestTracker-InitialPriority";
        public const string SettingKeyRequestTrackerFinalPriority = "RequestTracker-FinalPriority";
        public const string SettingKeyRequestTrackerTimeEstimated = "RequestTracker-TimeEstimated";
        public const string SettingKeyRequestTrackerStarts = "RequestTracker-Starts";
        public const string SettingKeyRequestTrackerDue = "RequestTracker-Due";
        public const string SettingKeyRequestTrackerCustomValuePrefix = "RequestTracker-Custom-";

        public const string SettingKeyMantisCategory = "Mantis-Category";
        public const string SettingKeyMantisPriority = "Mantis-Priority";
        public const string SettingKeyMantisSeverity = "Mantis-Severity";
        public const string SettingKeyMantisStatus = "Mantis-Status";
        public const string SettingKeyMantisReporter = "Mantis-Reporter";
        public const string SettingKeyMantisHandler = "Mantis-Handler";
        public const string SettingKeyMantisVersion = "Mantis-Version";
        public const string SettingKeyMantisViewState = "Mantis-ViewState";
        public const string SettingKeyMantisBuild = "Mantis-Build";
        public const string SettingKeyMantisPlatform = "Mantis-Platform";
        public const string SettingKeyMantisOS = "Mantis-OS";
        public const string SettingKeyMantisOSBuild = "Mantis-OSBuild";
        public const string SettingKeyMantisReproducibility = "Mantis-Reproducibility";
        public const string SettingKeyMantisProjection = "Mantis-Projection";
        public const string SettingKeyMantisEta = "Mantis-Eta";
        public const string SettingKeyMantisSponsorship = "Mantis-Sponsorship";
        public const string SettingKeyMantisResolution = "Mantis-Resolution";
        public const string SettingKeyMantisFixedInVersion = "Mantis-FixedInVersion";
        public const string SettingKeyMantisStepsToReproduce = "Mantis-StepsToReproduce";
        public const string SettingKeyMantisAdditionalInformation = "Mantis-AdditionalInformation";
        public const string SettingKeyMantisCustomValuePrefix = "Mantis-Custom-";

        public const string SettingsKeyOtrsQueueName = "Otrs-QueueName";
        public const string SettingsKeyOtrsLockStatus = "Otrs-LockStatus";
        public const string SettingsKeyOtrsPriorityID = "Otrs-PriorityID";
        public const string SettingsKeyOtrsTicketState = "Otrs-TicketState";
        public const string SettingsKeyOtrsCustomerID = "Otrs-CustomerID";
        public const string SettingsKeyOtrsCustomerUser = "Otrs-CustomerUser";
        public const string SettingsKeyOtrsArticleType = "Otrs-ArticleType";

        public const string SettingsKeyPivotalTrackerStoryType = "PivotalTracker-StoryType";
        public const string SettingsKeyPivotalTrackerEstimate = "PivotalTracker-Estimate";
        public const string SettingsKeyPivotalTrackerLabels = "PivotalTracker-Labels";

        public const string SettingKeyTfsDomainName = "Tfs-DomainName";
        public const string SettingKeyTfsUseImpersonation = "Tfs-UseImpersonation";
        public const string SettingKeyTfsWorkItemType = "Tfs-WorkItemType";
        public const string SettingKeyTfsCustomValuePrefix = "Tfs-Custom-";

        /// <summary>
        /// A null dictionary and a missing key both return defaultValue. A key that is present with
        /// a null value returns that null, not the default.
        /// </summary>
        public static string GetAdvancedSettingValue(Dictionary<string, string> advancedSettings, string key, string defaultValue = null)
        {
            return advancedSettings != null ? advancedSettings.GetValueOrDefault(key, defaultValue) : defaultValue;
        }

        /// <summary>
        /// With a null dictionary the write is silently dropped. An existing key is overwritten,
        /// not duplicated.
        /// </summary>
        public static void SetAdvancedSettingValue(Dictionary<string, string> advancedSettings, string key, string value)
        {
            if (advancedSettings != null)
                advancedSettings[key] = value;
        }

        /// <summary>
        /// Null, empty and whitespace-only input give null. Anything else is trimmed and handed to
        /// ConvertHelper.ToInt64, and its result is returned as is.
        /// </summary>
        public static long? GetLongOrNull(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
            {
                return ConvertHelper.ToInt64(value.Trim());
            }
            return null;
        }

        /// <summary>
        /// Rewrites every value in place through CleanupValue, so "Jane Doe &lt;jdoe&gt;" becomes
        /// "jdoe" and " Bug " becomes "Bug". The keys are copied into a list first so the
        /// dictionary is not modified while its own key collection is being enumerated.
        /// </summary>
        public static void CleanupAdvancedSettings(Dictionary<string, string> advancedSettings)
        {
            if (advancedSettings != null && advancedSettings.Count > 0)
            {
                foreach (string key in new List<string>(advancedSettings.Keys))
                {
                    advancedSettings[key] = CleanupValue(advancedSettings[key]);
                }
            }
        }

        /// <summary>
        /// Both parts are trimmed, and null is treated as empty. Example: " Jane " and "jdoe" give
        /// "Jane &lt;jdoe&gt;". An empty name gives just "jdoe", an empty value gives just "Jane",
        /// and both empty give an empty string, never null.
        /// </summary>
        public static string CombineAdvancedSettingValue(string name, string value)
        {
            name = string.IsNullOrEmpty(name) ? string.Empty : name.Trim();
            value = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();

            if (string.IsNullOrEmpty(name))
                return value;

            if (string.IsNullOrEmpty(value))
                return name;

            return name + " <" + value + ">";
        }

        /// <summary>
        /// The constructor is internal, so outside this assembly a SplitPair only comes from
        /// SplitValue.
        /// </summary>
        public sealed class SplitPair
        {
            public string Key { get; }
            public string Value { get; }

            internal SplitPair(string key, string value)
            {
                this.Key = key;
                this.Value = value;
            }
        }

        /// <summary>
        /// Only the first '&lt;' and the first '&gt;' count. "Jane &lt;jdoe&gt;" gives Key "Jane"
        /// and Value "jdoe", and "&lt;jdoe&gt;" gives an empty Key. Without brackets, or with
        /// '&gt;' before '&lt;' as in "a&gt;b&lt;c", Key and Value are both the whole untrimmed
        /// input. Null or empty input comes back in both as well.
        /// </summary>
        public static SplitPair SplitValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new SplitPair(value, value);

            int start = value.IndexOf('<');
            int end = value.IndexOf('>');

            if (start >= 0 && end > start)
            {
                // Anything after the first '>' is discarded.
                string name = value.Substring(0, start).Trim();
                string part = value.Substring(start + 1, end - start - 1).Trim();
                return new SplitPair(name, part);
            }
            else
            {
                return new SplitPair(value, value);
            }
        }

        /// <summary>
        /// Returns what SplitValue would put in Value, but trims in the no-bracket case too. "Jane
        /// &lt;jdoe&gt; x" gives "jdoe", and " Bug " gives "Bug".
        /// </summary>
        public static string CleanupValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            int start = value.IndexOf('<');
            int end = value.IndexOf('>');

            if (start >= 0 && end > start)
                return value.Substring(start + 1, end - start - 1).Trim();

            return value.Trim();
        }

        /// <summary>
        /// Null whenever GetDateOrNull gives null. Otherwise it returns the date as four-digit
        /// year, month and day joined by hyphens, with the time of day dropped.
        /// </summary>
        public static string GetDateOrNullAsYyyymmddString(string value)
        {
            DateTime? result = GetDateOrNull(value);
            return result?.ToString("yyyy-MM-dd");
        }

        public static DateTime? GetDateOrNull(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
            {
                DateTime result = ConvertHelper.ToDateTime(value.Trim());
                // DateTime.MinValue is treated as no date, so a conversion that yields it maps to
                // null, just like blank input.
                if (result > DateTime.MinValue)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Items are joined with ';' without escaping, so an item containing ';' splits into
        /// several when read back by GetStringArray. A null or empty array gives null, not an empty
        /// string.
        /// </summary>
        public static string PutStringArray(string[] values)
        {
            if (values != null && values.Length > 0)
            {
                return string.Join(";", values);
            }
            return null;
        }

        /// <summary>
        /// Each pair is written as "key:=value", and pairs are joined with ';'. So ("x","1") and
        /// ("y","2") give "x:=1;y:=2". A null or empty array gives null.
        /// </summary>
        public static string PutStringPairArray(Tuple<string, string>[] values)
        {
            if (values != null && values.Length > 0)
            {
                return string.Join(";", values.Select(v => v.Item1 + ":=" + v.Item2));
            }
            return null;
        }

        /// <summary>
        /// Parts are trimmed and blanks are dropped, so "b; a;;" gives ["a", "b"]. The result is
        /// sorted with the default string comparer, so reading back does not keep the written
        /// order, and duplicates are kept. Null comes back when no part survives.
        /// </summary>
        public static string[] GetStringArray(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
            {
                value = value.Trim();

                List<string> filtered = value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(t => t.Length > 0).ToList();
                filtered.Sort(); // Always sorted!

                if (filtered.Count > 0)
                    return filtered.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Each trimmed part must split on ":=" into exactly two pieces, and parts such as "x" or
        /// "a:=b:=c" are dropped without error. The key and value inside a part are not trimmed, so
        /// "x := 1" gives ("x ", " 1"). Order is kept, unlike in GetStringArray, and null comes
        /// back when no pair survives.
        /// </summary>
        public static Tuple<string, string>[] GetStringPairArray(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
            {
                value = value.Trim();

                var array = value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(t => t.Length > 0).Select(
                        v =>
                        {
                            var splits = v.Split(new string[] { ":=" }, StringSplitOptions.None);
                            if (splits.Length != 2)
                                return null;
                            return new Tuple<string, string>(splits[0], splits[1]);
                        }
                    )
                    .Where(t => t != null)
                    .ToArray(); ;

                if (array.Count() > 0)
                    return array.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Needs at least one ';', so a single item such as "a" is not recognized as a list even
        /// though GetStringArray reads it. Any ":=" anywhere makes the value a pair list instead.
        /// </summary>
        public static bool IsStringArray(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && value.Contains(';') && !value.Contains(":=");
        }

        /// <summary>
        /// The same ';' rule applies, so a lone "x:=1" is not reported as a pair list even though
        /// GetStringPairArray parses it.
        /// </summary>
        public static bool IsStringPairArray(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && value.Contains(';') && value.Contains(":=");
        }
    }
}
