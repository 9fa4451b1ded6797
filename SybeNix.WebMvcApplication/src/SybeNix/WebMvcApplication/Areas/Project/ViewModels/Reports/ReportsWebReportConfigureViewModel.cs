/*
 * Holds the state of the web report configuration dialog: item and report identifiers, titles, the
 * offered formats, the parameter definitions, the chosen values per parameter key and the chosen
 * format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.PlugInConnector.Specific.Reporting.Web;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports
{
    /// <summary>
    /// ViewModel of the modal dialog WebReportConfigure.cshtml 
    /// including naming it by "ViewModel" in the end.
    /// </summary>
    public sealed class ReportsWebReportConfigureViewModel
    {
        #region public members

        public int    ItemId       { get; set; }
        public string ProjectName  { get; set; } = string.Empty;
        public string ReportKey    { get; set; } = string.Empty;
        public string Title        { get; set; } = string.Empty;
        public string ContextTitle { get; set; } = string.Empty;
        public string ItemKind     { get; set; } = string.Empty;

        public string BackUrl { get; set; } = "/project/performed-tests";
        public string ErrorMessage { get; set; }

        public IReadOnlyList<string> Formats { get; set; } = Array.Empty<string>();
        public IReadOnlyList<WebReportParameterDefinition> Parameters { get; set; } = Array.Empty<WebReportParameterDefinition>();
        public IReadOnlyDictionary<string, IReadOnlyList<string>> SelectedValues { get; set; } = new Dictionary<string, IReadOnlyList<string>>();
        /// <summary>
        /// Defaults to "html" unless set.
        /// </summary>
        public string SelectedFormat { get; set; } = "html";

        public bool IsSelected(string key, string value)
        {
            // Explicit selections win, even an empty list. Otherwise the first parameter whose key
            // matches exactly supplies DefaultValues, and an unknown key or null defaults gives an
            // empty list.
            var selected = this.SelectedValues.TryGetValue(key, out var values)
                ? values
                : Parameters.FirstOrDefault(x => x.Key == key)?.DefaultValues ?? Array.Empty<string>();

            // Values are compared without regard to case. For example, with no entry for "fmt" and
            // defaults ["A"], "a" returns true.
            return selected.Contains(value, StringComparer.OrdinalIgnoreCase);
        }

        #endregion
    }

}
