/*
 * Renders the script that wires up the project test-run settings controls once the DOM is ready.
 * It starts with the view model's values for the two text boxes, the fourteen switches and the
 * cumulation-mode select box. Two of the switches get a callback that updates the controls that
 * depend on them. The handler reads globals written by the model partial, such as the permission
 * flag and the cumulation-mode options. The model partial's script must therefore already be on
 * the page.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestRunSettings_Partials_IndexScriptsSetupPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestRunSettings/Partials/IndexScriptsSetupPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System.Text.Json;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

    internal sealed class Areas_Project_Views_ProjectTestRunSettings_Partials_IndexScriptsSetupPartial : RazorPage<ProjectTestRunSettingsIndexViewModel>
    {
        public override async Task ExecuteAsync()
        {
            var viewModel = Model;

            // The keydown handler is bound under the projectTestRunSettingsShortcuts jQuery
            // namespace, so it can be removed by that namespace without affecting other keydown
            // handlers on the document.
            WriteLiteral("<script>\r\n\t$(function () {\r\n\t\t$(document).on('keydown.projectTestRunSettingsShortcuts', projectTestRunSettingsDocumentKeyDown);\r\n\t\tinitializeProjectTestRunTextBox('ProjectTestRunDefaultNameTextBox', ");
            // Each initializer gets its element id and the JSON-serialized starting value. A null
            // text value is passed through as null.
            WriteJson(viewModel.NewTestRunDefaultName);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunTextBox('ProjectTestRunPromotedAttributesTabNameTextBox', ");
            WriteJson(viewModel.TestRunPromotedAttributesSeparateTabName);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAllowFilteringSwitch', ");
            WriteJson(viewModel.AllowFilteringDuringTestRun);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAskFullCloseSwitch', ");
            WriteJson(viewModel.AskFullTestRunsToClose);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunUseFlatJumpMenuSwitch', ");
            WriteJson(viewModel.UseFlatTestRunJumpSelectorMenu);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAllowStateIconsJumpMenuSwitch', ");
            WriteJson(viewModel.AllowStateIconsInTestRunWizardJumpSelectorMenu);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunShowJumpMenuSwitch', ");
            WriteJson(viewModel.ShowTestRunJumpSelectorMenu);
            // The show-jump-menu switch gets updateProjectTestRunJumpMenuDependentState as a third
            // argument, which ties the dependent controls to this switch.
            WriteLiteral(", updateProjectTestRunJumpMenuDependentState);\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAllowEmptyResultsSwitch', ");
            WriteJson(viewModel.TestRunAllowEmptyResults);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAllowReopenSwitch', ");
            WriteJson(viewModel.AllowReopenTestRun);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunUseTestingTimerSwitch', ");
            WriteJson(viewModel.UseTestingTimer);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunCreateWithWizardSwitch', ");
            WriteJson(viewModel.CreateTestRunsWithWizard);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunShowPromotedAttributesTabSwitch', ");
            WriteJson(viewModel.ShowTestRunPromotedAttributesOnSeparateTab);
            // The promoted-attributes tab switch gets
            // updateProjectTestRunPromotedAttributesTabNameState in the same way, so the tab-name
            // text box follows the switch.
            WriteLiteral(", updateProjectTestRunPromotedAttributesTabNameState);\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunCanEditFinishedSwitch', ");
            WriteJson(viewModel.CanEditFinishedTestRuns);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunEnableExternalToolsSwitch', ");
            WriteJson(viewModel.EnableExternalToolCallingDuringTestRuns);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunStoreOnlyChangedSwitch', ");
            WriteJson(viewModel.TestRunStoreOnlyWhenTestResultChanged);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunAllowLatePlanChangesSwitch', ");
            WriteJson(viewModel.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans);
            WriteLiteral(");\r\n\t\tinitializeProjectTestRunSwitch('ProjectTestRunCanDeleteReferencedPoolElementsSwitch', ");
            WriteJson(viewModel.CanDeletePoolElementsThatHaveTestPlanReferences);
            // The DevExtreme select box shows each option's Text and stores its Id. This requires
            // the serialized option objects to carry the properties Id and Text exactly as spelled
            // here.
            WriteLiteral(");\r\n\r\n\t\t$('#ProjectTestRunCumulationModeSelectBox').dxSelectBox({\r\n\t\t\tdataSource: projectTestRunCumulationModeOptions,\r\n\t\t\tdisplayExpr: 'Text',\r\n\t\t\tvalueExpr: 'Id',\r\n\t\t\tvalue: ");
            WriteJson(viewModel.TestRunCumulationMode);
            // The select box is disabled when the user cannot manage project settings. A value
            // change updates the button state, and Enter runs the same handler as the save button.
            WriteLiteral(",\r\n\t\t\tdisabled: !projectTestRunSettingsCanManage,\r\n\t\t\tsearchEnabled: false,\r\n\t\t\tonValueChanged: updateProjectTestRunSettingsButtonState,\r\n\t\t\tonEnterKey: ProjectTestRunSettingsSaveButton_Click,\r\n\t\t\tinputAttr: { id: 'ProjectTestRunCumulationModeInput', 'aria-label': ");
            // The accessible label comes from the runtime resource display name for the cumulation
            // mode and is written as a JSON string.
            WriteJson(SybeNix.Runtime.Properties.Resources.SR_TestRunCumulationMode_DisplayName);
            // The three update calls run after every control is created. This way, the dependent
            // controls and the button state match the starting values before the user changes
            // anything.
            WriteLiteral(" }\r\n\t\t});\r\n\r\n\t\tupdateProjectTestRunPromotedAttributesTabNameState();\r\n\t\tupdateProjectTestRunJumpMenuDependentState();\r\n\t\tupdateProjectTestRunSettingsButtonState();\r\n\t});\r\n</script>\r\n");
        }

        /// <summary>
        /// Serializes with default System.Text.Json options and writes the result unencoded through
        /// Html.Raw. For example, false becomes false, and a string keeps its double quotes.
        /// </summary>
        private void WriteJson<T>(T value)
        {
            Write(Html.Raw(JsonSerializer.Serialize(value)));
        }

        /// <summary>
        /// The RazorInject properties are set before ExecuteAsync runs. This page uses only Html,
        /// to write the raw JSON values.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<ProjectTestRunSettingsIndexViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
