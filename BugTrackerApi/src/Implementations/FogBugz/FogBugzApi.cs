/*
 * Implements the bug tracker interface against the FogBugz XML API over HTTP. Adding an issue,
 * adding a note and checking an issue ID each resolve the API endpoint by fetching api.xml from
 * the configured web service URL, then log on with the configured credentials to get a token. Both
 * values are cached on the instance after the first success, so later calls reuse them. Commands
 * are appended to the endpoint as query text, sent through FogBugzRestHelper, checked with
 * CheckThrowIntelligent, and read with XPath into the result types.
 */
using System;
using System.Globalization;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using System.Text;
using System.Web;

namespace BugTrackerApi.Implementations.FogBugz
{
    class FogBugzApi : IBugTrackerApiImplementation
    {
        #region Ctor
        /// <summary>
        /// Throws ArgumentException naming settings when null; the same settings object is handed
        /// to every FogBugzRestHelper this instance creates.
        /// </summary>
        public FogBugzApi([NotNull] BugTrackerApiSettings settings)
        {
            if (settings == null)
                throw new ArgumentException(Properties.Resources.MissingBugTrackerApiSettings, "settings");
            _settings = settings;
        }
        #endregion // Ctor

        #region Member vars
        readonly BugTrackerApiSettings _settings;
        #endregion // Member vars

        #region Properties
        /// <summary>
        /// _apiUrl and _logInToken start null and are filled lazily by the two private getters;
        /// once set they are not refreshed for the life of the instance.
        /// </summary>
        string _apiUrl;

        string _logInToken;

        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Logs on only when no token is cached, and calls getApiUri to build the logon URL, so the
        /// first call can cost two requests. User name and password are URL-encoded, so characters
        /// such as &amp; or + in them don't split the query parameters.
        /// </summary>
        string getlogInToken()
        {
            if (String.IsNullOrEmpty(_logInToken))
            {
                FogBugzApiResultInfo resultInfo = new FogBugzRestHelper(getApiUri() + String.Format("cmd=logon&email={0}&password={1}", HttpUtility.UrlEncode(_settings.UserName), HttpUtility.UrlEncode(_settings.Password)), _settings).SendGetRequest();
                resultInfo.CheckThrowIntelligent();
                string token = FogBugzRestHelper.SafeGetInnerText(resultInfo.ResultXml.SelectSingleNode("/response/token"));

                // A logon reply that passes the error check but has no token is still treated as a
                // failure, with the reply attached to the exception.
                if (String.IsNullOrEmpty(token))
                    throw new FogBugzApiException(Properties.Resources.FogBugzApi_getlogInToken_Got_empty_token_while_logging_in_) { Result = resultInfo };

                _logInToken = token;
            }

            return _logInToken;
        }

        string getApiUri()
        {
            if (String.IsNullOrEmpty(_apiUrl))
            {
                FogBugzApiResultInfo resultInfo = new FogBugzRestHelper(FogBugzRestHelper.CombineVirtual(_settings.WebServiceUrl, "api.xml"), _settings).SendGetRequest();
                resultInfo.CheckThrowIntelligent();
                // The path from /response/url is joined to WebServiceUrl, and callers append
                // "cmd=..." directly to the result.
                string apiUrl = FogBugzRestHelper.CombineVirtual(_settings.WebServiceUrl, FogBugzRestHelper.SafeGetInnerText(resultInfo.ResultXml.SelectSingleNode("/response/url")));

                // CombineVirtual returns WebServiceUrl when the node is missing or empty, so this
                // check fires only when WebServiceUrl is empty as well.
                if (String.IsNullOrEmpty(apiUrl))
                    throw new FogBugzApiException(String.Format(Properties.Resources.FogBugzApi_getApiUri_No_FogBugz_API_URL_returned_)) { Result = resultInfo };

                _apiUrl = apiUrl;
            }

            return _apiUrl;
        }

        IssueAddResult IBugTrackerApiImplementation.AddIssue(IssueAddInformation information)
        {
            string category = Properties.Resources.TracApi_AddIssue_Standard;

            BugTrackerHelper.CleanupAdvancedSettings(information.Issue.AdvancedSettings);

            string url = getApiUri() + String.Format("cmd=new&token={0}", getlogInToken());
            // The fields go in a form body, so SendPostRequest URL-encodes summary and description
            // text; ProjectID uses the invariant culture so its digits are not localized.
            FogBugzRestHelper.PostPair[] data =
            [
                new() { Name = "ixProject", Value = information.ProjectID.ToString(CultureInfo.InvariantCulture) },
                new() { Name = "sTitle", Value = information.Issue.Summary },
                new() { Name = "sEvent", Value = information.Issue.Description },
                new() { Name = "sCategory", Value = category }
            ];
            var resultInfo = new FogBugzRestHelper(url, _settings).SendPostRequest(data);

            resultInfo.CheckThrowIntelligent();

            // The new case number is read from the ixBug attribute; Convert.ToInt32 gives 0 for a
            // null string and throws FormatException for non-numeric text.
            string noteID = FogBugzRestHelper.SafeGetInnerText(resultInfo.ResultXml.SelectSingleNode("/response/case/@ixBug"));

            return new IssueAddResult
            {
                IssueID = Convert.ToInt32(noteID)
            };
        }

        NoteAddResult IBugTrackerApiImplementation.AddNote(NoteAddInformation information)
        {
            BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

            string url = getApiUri() + String.Format("cmd=edit&token={0}", getlogInToken());
            FogBugzRestHelper.PostPair[] data =
            [
                new() { Name = "ixBug", Value = information.BugID.ToString(CultureInfo.InvariantCulture) },
                new() { Name = "sEvent", Value = information.Note }
            ];
            new FogBugzRestHelper(url, _settings).SendPostRequest(data).CheckThrowIntelligent();

            // NoteID is 0 because the edit reply is only checked for errors, never read.
            return new NoteAddResult
            {
                IssueID = information.BugID,
                NoteID = 0
            };
        }

        IssueIDExistsResult IBugTrackerApiImplementation.IssueIDExists(IssueIDExistsInformation information)
        {
            // Searches with the bug ID as the query and max=1, then accepts only an exact match.
            // For BugID 42, a first hit with ixBug "42" gives true, while no hit or a different
            // case number gives false.
            FogBugzApiResultInfo resultInfo = new FogBugzRestHelper(getApiUri() + String.Format("cmd=search&token={0}&q={1}&max=1", getlogInToken(), information.BugID), _settings).SendGetRequest();
            resultInfo.CheckThrowIntelligent();
            string exists = FogBugzRestHelper.SafeGetInnerText(resultInfo.ResultXml.SelectSingleNode("/response/cases/case/@ixBug"));
            return new IssueIDExistsResult
            {
                Exists = exists != null && information.BugID.ToString(CultureInfo.InvariantCulture) == exists
            };
        }

        static string getAdvancedSettingValuesDescription()
        {
            StringBuilder sb = new();

            return sb.ToString();
        }

        static string[] getSupportedAdvancedSettingsNames()
        {
            return [];
        }

        FieldListValuesResult IBugTrackerApiImplementation.GetListValues(FieldListValuesInformation information)
        {
            return null;
        }

        ProjectResult IBugTrackerApiImplementation.GetProject(ProjectInformation information)
        {
            throw new NotImplementedException();
        }

        ProjectsResult IBugTrackerApiImplementation.GetProjects(ProjectsInformation information)
        {
            return null;
        }

        CustomFieldsResult IBugTrackerApiImplementation.GetCustomFields(CustomFieldsInformation information)
        {
            return null;
        }

        NotesQueryResult IBugTrackerApiImplementation.GetNotesForIssue(NotesQueryInformation information)
        {
            throw new NotImplementedException();
        }

        IssuesForProjectResult IBugTrackerApiImplementation.GetIssuesForProject(IssuesForProjectInformation information)
        {
            throw new NotImplementedException();
        }

        IssueResult IBugTrackerApiImplementation.GetIssue(IssueInformation information)
        {
            BugTrackerHelper.CleanupAdvancedSettings(information.AdvancedSettings);

            return new IssueResult();
        }

        /// <summary>
        /// Reports HTML input as accepted, with no advanced setting names and no description text
        /// for them.
        /// </summary>
        CapabilitiesResult IBugTrackerApiImplementation.GetCapabilities(CapabilitiesInformation information)
        { 
            return new CapabilitiesResult
            {
                AcceptsHtmlInput = true,
                AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription(),
                SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames()
            };
        }
        #endregion Private Methods
    }
}
