using System;
using System.Collections.Generic;
using BugTrackerApi.Implementations.GitHub;
using BugTrackerApi.Implementations.GitLab;
using BugTrackerApi.Properties;

namespace BugTrackerApi.Common
{
    public sealed class BugTrackerApiSettings
    {
        /// <summary>
        /// Mantis is the type until a caller sets another, and both the usability rules and
        /// CheckIsUseable switch on this field.
        /// </summary>
        private BugTrackerType _type = BugTrackerType.MantisBugTracker;

        public Dictionary<string, string> AdvancedSettings { get; set; } = null;

        public IBugTrackerApiSettingsBackendStorage BackendStorage { get; set; } = null;

        public LoggingDelegate Logging { get; set; } = null;

        public BugTrackerType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Sets the login, URL and type in one call, while the author credentials and the token
        /// keep their current values.
        /// </summary>
        public void Init(string username, string password, string url, BugTrackerType bttype)
        {
            UserName = username;
            Password = password;
            WebServiceUrl = url;
            Type = bttype;
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string AuthorUserName { get; set; }

        public string AuthorPassword { get; set; }

        /// <summary>
        /// Falls back to the login user when no separate author is set, so AuthorUserName "" with
        /// UserName "bot" gives "bot"; the password below falls back on its own by the same rule.
        /// </summary>
        internal string AuthorUserNameIntelligent => !string.IsNullOrEmpty(AuthorUserName) ? AuthorUserName : UserName;

        internal string AuthorPasswordIntelligent => !string.IsNullOrEmpty(AuthorPassword) ? AuthorPassword : Password;

        public string WebServiceUrl { get; set; }

        public bool IsUseAble
        {
            get
            {
                return this.coreCheckIsUseAble(true);
            }
        }

        public bool IsReallyUseAble
        {
            get
            {
                return this.coreCheckIsUseAble(false);
            }
        }

        private bool coreCheckIsUseAble(bool allowDummy)
        {
            Func<string, bool> check = allowDummy ? String.IsNullOrEmpty : (s => String.IsNullOrEmpty(s) || s == "dummy" || s == "http://dummy");

            switch (_type)
            {
                // Token trackers need a token and a URL, and both are trimmed first so a
                // whitespace-only value counts as missing; the other cases test the raw strings.
                case BugTrackerType.AzureDevOps:
                case BugTrackerType.GitLab:
                case BugTrackerType.GitHub:
                    return !check(TokenString?.Trim()) && !check(WebServiceUrl?.Trim());
                case BugTrackerType.MantisBugTracker:
                case BugTrackerType.FogBugz:
                case BugTrackerType.RequestTracker:
                case BugTrackerType.PivotalTracker:
                    return !(
                        check(UserName)
                        || check(Password)
                        || check(WebServiceUrl)
                        );
                // JIRA needs a URL plus either a token or both a user name and a password.
                case BugTrackerType.JiraRest:
                    return !(
                        check(WebServiceUrl)
                        || (
                            (check(UserName) || check(Password))
                            && check(TokenString)
                            )
                        );
                // Redmine is usable when a URL is present with either a token or a user name and
                // password; the URL appears in both groups, so without it the result is always
                // false.
                case BugTrackerType.Redmine:
                    return !(
                        (
                            check(TokenString)
                            || check(WebServiceUrl)
                        )
                        && (
                            check(UserName)
                            || check(Password)
                            || check(WebServiceUrl)
                        )
                    );
            }

            // Types with no case here, such as Bugla through OpenProject or an undefined number,
            // throw; the enum aliases share values with listed members and so match their cases.
            throw new ArgumentOutOfRangeException(nameof(_type), _type, null);
        }

        /// <summary>
        /// Does nothing when IsUseAble holds; otherwise it throws for the first missing setting in
        /// the order checked below, and placeholder values count as set, as they do in IsUseAble.
        /// </summary>
        public void CheckIsUseable()
        {
            if (!IsUseAble)
            {
                if (_type == BugTrackerType.GitHub)
                {
                    // GitHub is settled before the URL check: a URL that GitHubSettings accepts
                    // means the token is the missing part, otherwise the URL itself is reported.
                    throw GitHubApiException.ForConfiguration(GitHubSettings.IsValidBaseUrl(WebServiceUrl) ? nameof(GitHubResources.MissingToken) : nameof(GitHubResources.InvalidUrl));
                }

                // This test does not trim, so a whitespace-only URL for a token tracker passes
                // here and reaches the switch.
                if (string.IsNullOrEmpty(WebServiceUrl))
                {
                    throw new Exception(string.Format(Resources.NoWebServiceUrl, nameof(WebServiceUrl)));
                }

                switch (_type)
                {
                    // With a non-empty URL, a token tracker fails IsUseAble only through its token
                    // or a blank trimmed URL, and both cases report the missing token.
                    case BugTrackerType.AzureDevOps:
                        throw Common.AzureDevOpsApiException.ForConfiguration(nameof(Implementations.AzureDevOps.AzureDevOpsResources.MissingToken));
                    case BugTrackerType.GitLab:
                        throw GitLabApiException.ForConfiguration(nameof(GitLabResources.MissingToken));
                    case BugTrackerType.MantisBugTracker:
                    case BugTrackerType.FogBugz:
                    case BugTrackerType.RequestTracker:
                    case BugTrackerType.PivotalTracker:
                        if (string.IsNullOrEmpty(UserName))
                        {
                            throw new Exception(string.Format(Resources.NoUserName, nameof(UserName)));
                        }

                        if (string.IsNullOrEmpty(Password))
                        {
                            // The NoUserName format is reused for every single missing field, with
                            // the property name as its argument.
                            throw new Exception(string.Format(Resources.NoUserName, nameof(Password)));
                        }
                        break;
                    case BugTrackerType.JiraRest:
                        // A token alone satisfies JIRA, so the user name and password are demanded
                        // only when it is empty.
                        if (string.IsNullOrEmpty(TokenString))
                        {
                            if (string.IsNullOrEmpty(UserName))
                            {
                                throw new Exception(string.Format(Resources.NoTokenStringUserNamePassword, nameof(TokenString),
                                    nameof(UserName), nameof(Password)));
                            }

                            if (string.IsNullOrEmpty(Password))
                            {
                                throw new Exception(string.Format(Resources.NoUserName, nameof(Password)));
                            }
                        }
                        break;
                    case BugTrackerType.Redmine:
                        // Reaching here with a URL means the token is empty, so the user name and
                        // password become required; the combined message covers having neither a
                        // token nor a user name.
                        if (string.IsNullOrEmpty(TokenString) && string.IsNullOrEmpty(UserName))
                        {
                            throw new Exception(string.Format(Resources.NoTokenStringUserNamePassword, nameof(TokenString),
                                nameof(UserName), nameof(Password)));

                        }

                        if (string.IsNullOrEmpty(UserName))
                        {
                            throw new Exception(string.Format(Resources.NoUserName, nameof(UserName)));
                        }

                        if (string.IsNullOrEmpty(Password))
                        {
                            throw new Exception(string.Format(Resources.NoUserName, nameof(Password)));
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_type), _type, null);
                }
            }
        }

        public string TokenString { get; set; }

        /// <summary>
        /// Each settings object starts with its own proxy helper unless a caller replaces it.
        /// </summary>
        public BugTrackerHttpProxyProtector BugTrackerHttpProxyProtector { get; set; } = new BugTrackerHttpProxyProtector();

        public double BugZillaUpdateCacheEveryXMinutes { get; set; } = 5;

        /// <summary>
        /// Bugzilla columns listing can be a little bit confused by the part appended on .../setting/setCurl.cgi?value=..., and not work.
        /// An example is a base URL ending in .../bug_nosuffix
        /// If a suffix is applied, it will look like .../bug_nosuffix/setting/setCurl.cgi?value=query_format$query_format=report-table&amp;x_axis_field=bug_status&amp;y_axis_field=component which won't work.
        /// </summary>
        public bool WebServiceUrlNeedsSuffix { get; set; } = true;
    }
}
