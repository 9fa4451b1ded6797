/*
 * Writes a page fragment containing one script block that defines
 * updateProjectTestResultEditableWidgetsBusyState, which sets the project test result editing and
 * creation controls to read-only or disabled. The function is only defined here, not run, so
 * callers must invoke it after the widgets exist and whenever the permission or busy flags change.
 * It reads page-scope globals projectTestResultsCanManage, projectTestResultsIsBusy and
 * getProjectTestResultWidgetInstance, which must already exist when it is called.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestResults_Partials_IndexEditableWidgetStateScriptsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexEditableWidgetStateScriptsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    /// <summary>
    /// Takes no model and emits only fixed text, so the output is the same for every request.
    /// </summary>
    internal sealed class Areas_Project_Views_ProjectTestResults_Partials_IndexEditableWidgetStateScriptsPartial : RazorPage<object>
    {
        /// <summary>
        /// Emits the script as one verbatim literal, with nothing encoded or substituted from
        /// server values.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // readOnly is true unless the user may manage and nothing is busy: canManage true with
            // busy false gives false, and canManage true with busy true gives true. Each listed
            // widget is skipped when its lookup returns nothing or lacks an option function, so
            // missing widgets cause no error. The grid is set through 'disabled', not 'readOnly'.
            // The plain file inputs and buttons are set through the jQuery disabled property. This
            // keeps all three kinds of control in step.
            WriteLiteral("<script>\r\n\tfunction updateProjectTestResultEditableWidgetsBusyState() {\r\n\t\tconst readOnly = !projectTestResultsCanManage || projectTestResultsIsBusy;\r\n\t\t[\r\n\t\t\t['#ProjectTestResultNameTextBox', 'dxTextBox'],\r\n\t\t\t['#ProjectTestResultShortNameTextBox', 'dxTextBox'],\r\n\t\t\t['#ProjectTestResultModeSelectBox', 'dxSelectBox'],\r\n\t\t\t['#ProjectTestResultOrderPositionNumberBox', 'dxNumberBox'],\r\n\t\t\t['#ProjectTestResultSelectableCheckBox', 'dxCheckBox'],\r\n\t\t\t['#ProjectTestResultDescriptionHtmlEditor', 'dxHtmlEditor'],\r\n\t\t\t['#ProjectTestResultTextColorBox', 'dxColorBox'],\r\n\t\t\t['#ProjectTestResultChartColorBox', 'dxColorBox'],\r\n\t\t\t['#ProjectTestResultCreateNameTextBox', 'dxTextBox'],\r\n\t\t\t['#ProjectTestResultCreateShortNameTextBox', 'dxTextBox'],\r\n\t\t\t['#ProjectTestResultCreateModeSelectBox', 'dxSelectBox'],\r\n\t\t\t['#ProjectTestResultCreateOrderPositionNumberBox', 'dxNumberBox'],\r\n\t\t\t['#ProjectTestResultCreateSelectableCheckBox', 'dxCheckBox'],\r\n\t\t\t['#ProjectTestResultCreateDescriptionHtmlEditor', 'dxHtmlEditor'],\r\n\t\t\t['#ProjectTestResultCreateTextColorBox', 'dxColorBox'],\r\n\t\t\t['#ProjectTestResultCreateChartColorBox', 'dxColorBox'],\r\n\t\t\t['#ProjectTestResultAddToBugTrackingByDefaultCheckBox', 'dxCheckBox'],\r\n\t\t\t['#ProjectTestResultBugTrackerProjectIdNumberBox', 'dxNumberBox'],\r\n\t\t\t['#ProjectTestResultBugTrackerProjectIdSelectBox', 'dxSelectBox']\r\n\t\t].forEach(function (entry) {\r\n\t\t\tconst instance = getProjectTestResultWidgetInstance(entry[0], entry[1]);\r\n\t\t\tif (instance && typeof instance.option === 'function') {\r\n\t\t\t\tinstance.option('readOnly', readOnly);\r\n\t\t\t}\r\n\t\t});\r\n\r\n\t\tconst directGrid = getProjectTestResultWidgetInstance('#ProjectTestResultBugTrackerAdvancedSettingsGrid', 'dxDataGrid');\r\n\t\tif (directGrid && typeof directGrid.option === 'function') {\r\n\t\t\tdirectGrid.option('disabled', readOnly);\r\n\t\t}\r\n\r\n\t\t$(\r\n\t\t\t'#ProjectTestResultImageFileInput, ' +\r\n\t\t\t'#ProjectTestResultCreateImageFileInput, ' +\r\n\t\t\t'#ProjectTestResultBasicsPopup .project-test-result-image-actions button, ' +\r\n\t\t\t'#ProjectTestResultCreatePopup .project-test-result-image-actions button, ' +\r\n\t\t\t'#ProjectTestResultBasicsPopup .project-test-result-color-presets button, ' +\r\n\t\t\t'#ProjectTestResultCreatePopup .project-test-result-color-presets button, ' +\r\n\t\t\t'#ProjectTestResultTextColorOnlineToolButton, ' +\r\n\t\t\t'#ProjectTestResultChartColorOnlineToolButton, ' +\r\n\t\t\t'#ProjectTestResultCreateTextColorOnlineToolButton, ' +\r\n\t\t\t'#ProjectTestResultCreateChartColorOnlineToolButton, ' +\r\n\t\t\t'#ProjectTestResultTextColorTransparentButton, ' +\r\n\t\t\t'#ProjectTestResultChartColorTransparentButton, ' +\r\n\t\t\t'#ProjectTestResultCreateTextColorTransparentButton, ' +\r\n\t\t\t'#ProjectTestResultCreateChartColorTransparentButton, ' +\r\n\t\t\t'#ProjectTestResultBugTrackerLoadProjectsButton, ' +\r\n\t\t\t'#ProjectTestResultBugTrackerClearDirectSettingsButton'\r\n\t\t).prop('disabled', readOnly);\r\n\t}\r\n</script>\r\n");
        }

        /// <summary>
        /// Razor fills each RazorInject property from the request services when it activates the
        /// page. The private setters keep this fragment from replacing them.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        /// <summary>
        /// Injected the same way as AuthorizationService above.
        /// </summary>
        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        /// <summary>
        /// Injected like the other RazorInject properties.
        /// </summary>
        [RazorInject]
        public IUrlHelper Url { get; private set; }

        /// <summary>
        /// Injected like the other RazorInject properties.
        /// </summary>
        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        /// <summary>
        /// Injected like the other RazorInject properties.
        /// </summary>
        [RazorInject]
        public IJsonHelper Json { get; private set; }

        /// <summary>
        /// Typed to object to match the page's RazorPage&lt;object&gt; base.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<object> Html { get; private set; }
    }
}
