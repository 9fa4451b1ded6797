namespace BugTrackerApi.Properties
{
    // Strongly typed access to Resources.resx (only the entries the code names).
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("BugTrackerApi.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string FogBugzApiResultInfo_CheckThrowIntelligent_Error__0__communicating_with_FogBugz___1_ => ResourceManager.GetString("FogBugzApiResultInfo_CheckThrowIntelligent_Error__0__communicating_with_FogBugz___1_", Culture);
        internal static string FogBugzApiResultInfo_CheckThrowIntelligent_Error_communicating_with_FogBugz___0_____1_____2_ => ResourceManager.GetString("FogBugzApiResultInfo_CheckThrowIntelligent_Error_communicating_with_FogBugz___0_____1_____2_", Culture);
        internal static string FogBugzApi_getApiUri_No_FogBugz_API_URL_returned_ => ResourceManager.GetString("FogBugzApi_getApiUri_No_FogBugz_API_URL_returned_", Culture);
        internal static string FogBugzApi_getlogInToken_Got_empty_token_while_logging_in_ => ResourceManager.GetString("FogBugzApi_getlogInToken_Got_empty_token_while_logging_in_", Culture);
        internal static string JsonEmpty => ResourceManager.GetString("JsonEmpty", Culture);
        internal static string JsonNoStartEnd => ResourceManager.GetString("JsonNoStartEnd", Culture);
        internal static string MissingBugTrackerApiSettings => ResourceManager.GetString("MissingBugTrackerApiSettings", Culture);
        internal static string NoTokenStringUserNamePassword => ResourceManager.GetString("NoTokenStringUserNamePassword", Culture);
        internal static string NoUserName => ResourceManager.GetString("NoUserName", Culture);
        internal static string NoWebServiceUrl => ResourceManager.GetString("NoWebServiceUrl", Culture);
        internal static string SR_BooleanLocalizedConverter_False => ResourceManager.GetString("SR_BooleanLocalizedConverter_False", Culture);
        internal static string SR_BooleanLocalizedConverter_True => ResourceManager.GetString("SR_BooleanLocalizedConverter_True", Culture);
        internal static string SR_Redmine_EmptyXmlResponseWhenAddingIssue => ResourceManager.GetString("SR_Redmine_EmptyXmlResponseWhenAddingIssue", Culture);
        internal static string SR_Redmine_Error500 => ResourceManager.GetString("SR_Redmine_Error500", Culture);
        internal static string SR_Redmine_ErrorReturnedInXml => ResourceManager.GetString("SR_Redmine_ErrorReturnedInXml", Culture);
        internal static string SR_Redmine_ErrorUploading => ResourceManager.GetString("SR_Redmine_ErrorUploading", Culture);
        internal static string SR_Redmine_UnexpectedStatusCode => ResourceManager.GetString("SR_Redmine_UnexpectedStatusCode", Culture);
        internal static string Severity => ResourceManager.GetString("Severity", Culture);
        internal static string TracApi_AddIssue_Standard => ResourceManager.GetString("TracApi_AddIssue_Standard", Culture);
    }
}
