using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace SybeNix.WebMvcApplication.Code.Helper;

/// <summary>The element IDs of the search result grids, which also key their saved layouts.</summary>
public static class DataGridConfigKeys
{
    public static string GetDataGridConfigProjectSearchGeneralResultsKey(this ViewDataDictionary viewData) => "ProjectSearchGeneralResultsGrid";

    public static string GetDataGridConfigProjectSearchTestRunResultsKey(this ViewDataDictionary viewData) => "ProjectSearchTestRunResultsGrid";
}
