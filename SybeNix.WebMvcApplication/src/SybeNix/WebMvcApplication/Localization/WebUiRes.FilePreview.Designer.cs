namespace SybeNix.WebMvcApplication.Localization
{
    public partial class WebUiRes
    {
        public static string AutomationImport_StateRunning { get { return ResourceManager.GetString("AutomationImport_StateRunning", resourceCulture); } }

        public static string AutomationImport_TooManyCases { get { return ResourceManager.GetString("AutomationImport_TooManyCases", resourceCulture); } }

        public static string AutomationImport_ReadOnly { get { return ResourceManager.GetString("AutomationImport_ReadOnly", resourceCulture); } }

        public static string UiOfficePreviewFallback_Manual { get { return ResourceManager.GetString("UiOfficePreviewFallback_Manual", resourceCulture); } }

        public static string UiFilePreviewLoading_Manual { get { return ResourceManager.GetString("UiFilePreviewLoading_Manual", resourceCulture); } }

        public static string UiFilePreviewFailed_Manual { get { return ResourceManager.GetString("UiFilePreviewFailed_Manual", resourceCulture); } }

        public static string UiFilePreviewSearch_Manual { get { return ResourceManager.GetString("UiFilePreviewSearch_Manual", resourceCulture); } }

        public static string UiFilePreviewFilter_Manual { get { return ResourceManager.GetString("UiFilePreviewFilter_Manual", resourceCulture); } }

        public static string UiFilePreviewWrap_Manual { get { return ResourceManager.GetString("UiFilePreviewWrap_Manual", resourceCulture); } }

        public static string UiFilePreviewSource_Manual { get { return ResourceManager.GetString("UiFilePreviewSource_Manual", resourceCulture); } }

        public static string UiFilePreviewTruncated_Manual { get { return ResourceManager.GetString("UiFilePreviewTruncated_Manual", resourceCulture); } }

        public static string UiFilePreviewTail_Manual { get { return ResourceManager.GetString("UiFilePreviewTail_Manual", resourceCulture); } }

        public static string UiFilePreviewTableLimit_Manual { get { return ResourceManager.GetString("UiFilePreviewTableLimit_Manual", resourceCulture); } }

        public static string UiFilePreviewFit_Manual { get { return ResourceManager.GetString("UiFilePreviewFit_Manual", resourceCulture); } }

        public static string UiFilePreviewActual_Manual { get { return ResourceManager.GetString("UiFilePreviewActual_Manual", resourceCulture); } }

        public static string UiFilePreviewSheet_Manual { get { return ResourceManager.GetString("UiFilePreviewSheet_Manual", resourceCulture); } }

        public static string UiFilePreviewNoMatches_Manual { get { return ResourceManager.GetString("UiFilePreviewNoMatches_Manual", resourceCulture); } }

        public static string UiFilePreviewMatches_Manual { get { return ResourceManager.GetString("UiFilePreviewMatches_Manual", resourceCulture); } }

        public static string UiFilePreviewEmpty_Manual { get { return ResourceManager.GetString("UiFilePreviewEmpty_Manual", resourceCulture); } }

        public static string UiFilePreviewImages_Manual { get { return ResourceManager.GetString("UiFilePreviewImages_Manual", resourceCulture); } }

        public static string UiOfficePreviousPage { get { return ResourceManager.GetString("UiOfficePreviousPage", resourceCulture); } }

        public static string UiOfficeNextPage { get { return ResourceManager.GetString("UiOfficeNextPage", resourceCulture); } }

        public static string UiOfficeZoomIn { get { return ResourceManager.GetString("UiOfficeZoomIn", resourceCulture); } }

        public static string UiOfficeZoomOut { get { return ResourceManager.GetString("UiOfficeZoomOut", resourceCulture); } }

        public static string UiContactProjectAdministration_Manual { get { return ResourceManager.GetString("UiContactProjectAdministration_Manual", resourceCulture); } }

        public static string UiBugTrackerItemLinked_31A759B9 { get { return ResourceManager.GetString("UiBugTrackerItemLinked_31A759B9", resourceCulture); } }

        public static string UiErrorWhileLinkingIssue_DB512712 { get { return ResourceManager.GetString("UiErrorWhileLinkingIssue_DB512712", resourceCulture); } }

        public static string UiNoBugTrackerIssuesSelected_6A11FB2D { get { return ResourceManager.GetString("UiNoBugTrackerIssuesSelected_6A11FB2D", resourceCulture); } }
    }
}
