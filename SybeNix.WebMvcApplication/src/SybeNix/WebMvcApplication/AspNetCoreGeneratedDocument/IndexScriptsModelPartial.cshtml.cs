/*
 * Renders an inline script that turns the project test-run settings view model into global
 * JavaScript values for the settings page. These values are the permission flag, the save and
 * refresh URLs, the cumulation-mode options, the localized message texts and a normalized snapshot
 * of every setting. ExecuteAsync writes fixed script text with WriteLiteral, and WriteJson inserts
 * each server value between those pieces as a JSON literal. The setup partial's ready handler
 * reads these globals, so this script has to be on the page before that handler runs.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestRunSettings_Partials_IndexScriptsModelPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestRunSettings/Partials/IndexScriptsModelPartial.cshtml")]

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
    using SybeNix.WebMvcApplication.Localization;

    internal sealed class Areas_Project_Views_ProjectTestRunSettings_Partials_IndexScriptsModelPartial : RazorPage<ProjectTestRunSettingsIndexViewModel>
    {
        public override async Task ExecuteAsync()
        {
            // Model is read once, and every value below comes either from this view model or from
            // the localized resource classes.
            var viewModel = Model;

            WriteLiteral("<script>\r\n\tconst projectTestRunSettingsCanManage = ");
            // A bool serializes to a bare true or false, so the script gets a real boolean rather
            // than a string.
            WriteJson(viewModel.CanManageProjectSettings);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsSaveUrl = '");
            // Unlike the refresh URL, the save URL goes through the page's HTML-encoding Write and
            // is enclosed in the single quotes of the surrounding literal. If no route matches,
            // nothing is written and the constant becomes ''.
            Write(Url.Action("Save", "ProjectTestRunSettings", new { area = "Project" }));
            WriteLiteral("';\r\n\tconst projectTestRunSettingsRefreshUrl = ");
            // The refresh URL is emitted as a JSON string literal, including its quotes. If
            // Url.Action finds no route it returns null, and the constant becomes null.
            WriteJson(Url.Action("Refresh", "ProjectTestRunSettings", new { area = "Project" }));
            WriteLiteral(";\r\n\tconst projectTestRunCumulationModeOptions = ");
            // The default serializer options keep the C# property names unchanged, so the client
            // sees each option with exactly the property names the view model's option type
            // declares.
            WriteJson(viewModel.TestRunCumulationModeOptions);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsSavedText = ");
            WriteJson(WebUiRes.UiTestRunSettingsSaved_Manual);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsRefreshedText = ");
            WriteJson(WebUiRes.UiTestRunSettingsRefreshed_Manual);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsLoadErrorText = ");
            WriteJson(WebUiRes.UiTheTestRunSettingsCouldNotBeLoaded_Manual);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsErrorTitle = ");
            WriteJson(WebResources.ErrorTitle);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsOkText = ");
            WriteJson(WebResources.ButtonOK);
            WriteLiteral(";\r\n\tconst projectTestRunSettingsDefaultCumulationMode = ");
            // The cumulation mode is written separately so that
            // normalizeProjectTestRunSettingsModel has a fallback when a model arrives without
            // that property.
            WriteJson(viewModel.TestRunCumulationMode);
            // The normalizer turns any partial or missing model into the full set of properties.
            // Text fields fall back to '' with the || operator. The cumulation mode uses ?? so
            // that a numeric mode of 0 is kept; it only falls back to the server default when the
            // value is null or undefined. Every flag is forced to a boolean with !!, so an
            // undefined flag becomes false.
            WriteLiteral(";\r\n\r\n\tfunction normalizeProjectTestRunSettingsModel(model) {\r\n\t\tmodel = model || {};\r\n\t\treturn {\r\n" +
                "\t\t\tNewTestRunDefaultName: model.NewTestRunDefaultName || '',\r\n" +
                "\t\t\tTestRunCumulationMode: model.TestRunCumulationMode ?? projectTestRunSettingsDefaultCumulationMode,\r\n" +
                "\t\t\tAllowFilteringDuringTestRun: !!model.AllowFilteringDuringTestRun,\r\n" +
                "\t\t\tAskFullTestRunsToClose: !!model.AskFullTestRunsToClose,\r\n" +
                "\t\t\tUseFlatTestRunJumpSelectorMenu: !!model.UseFlatTestRunJumpSelectorMenu,\r\n" +
                "\t\t\tAllowStateIconsInTestRunWizardJumpSelectorMenu: !!model.AllowStateIconsInTestRunWizardJumpSelectorMenu,\r\n" +
                "\t\t\tShowTestRunJumpSelectorMenu: !!model.ShowTestRunJumpSelectorMenu,\r\n" +
                "\t\t\tTestRunAllowEmptyResults: !!model.TestRunAllowEmptyResults,\r\n" +
                "\t\t\tAllowReopenTestRun: !!model.AllowReopenTestRun,\r\n" +
                "\t\t\tUseTestingTimer: !!model.UseTestingTimer,\r\n" +
                "\t\t\tCreateTestRunsWithWizard: !!model.CreateTestRunsWithWizard,\r\n" +
                "\t\t\tShowTestRunPromotedAttributesOnSeparateTab: !!model.ShowTestRunPromotedAttributesOnSeparateTab,\r\n" +
                "\t\t\tTestRunPromotedAttributesSeparateTabName: model.TestRunPromotedAttributesSeparateTabName || '',\r\n" +
                "\t\t\tCanEditFinishedTestRuns: !!model.CanEditFinishedTestRuns,\r\n" +
                "\t\t\tEnableExternalToolCallingDuringTestRuns: !!model.EnableExternalToolCallingDuringTestRuns,\r\n" +
                "\t\t\tTestRunStoreOnlyWhenTestResultChanged: !!model.TestRunStoreOnlyWhenTestResultChanged,\r\n" +
                "\t\t\tAllowLateAddRemoveTestSuitsAndTestCasesToTestPlans: !!model.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans,\r\n" +
                "\t\t\tCanDeletePoolElementsThatHaveTestPlanReferences: !!model.CanDeletePoolElementsThatHaveTestPlanReferences\r\n" +
                "\t\t};\r\n\t}\r\n\r\n\tlet projectTestRunSettingsSavedModel = normalizeProjectTestRunSettingsModel({\r\n\t\tNewTestRunDefaultName: ");
            // The snapshot is built from the same view model values and passed through the
            // normalizer. A null default name therefore ends up as '', not null.
            WriteJson(viewModel.NewTestRunDefaultName);
            WriteLiteral(",\r\n\t\tTestRunCumulationMode: ");
            WriteJson(viewModel.TestRunCumulationMode);
            WriteLiteral(",\r\n\t\tAllowFilteringDuringTestRun: ");
            WriteJson(viewModel.AllowFilteringDuringTestRun);
            WriteLiteral(",\r\n\t\tAskFullTestRunsToClose: ");
            WriteJson(viewModel.AskFullTestRunsToClose);
            WriteLiteral(",\r\n\t\tUseFlatTestRunJumpSelectorMenu: ");
            WriteJson(viewModel.UseFlatTestRunJumpSelectorMenu);
            WriteLiteral(",\r\n\t\tAllowStateIconsInTestRunWizardJumpSelectorMenu: ");
            WriteJson(viewModel.AllowStateIconsInTestRunWizardJumpSelectorMenu);
            WriteLiteral(",\r\n\t\tShowTestRunJumpSelectorMenu: ");
            WriteJson(viewModel.ShowTestRunJumpSelectorMenu);
            WriteLiteral(",\r\n\t\tTestRunAllowEmptyResults: ");
            WriteJson(viewModel.TestRunAllowEmptyResults);
            WriteLiteral(",\r\n\t\tAllowReopenTestRun: ");
            WriteJson(viewModel.AllowReopenTestRun);
            WriteLiteral(",\r\n\t\tUseTestingTimer: ");
            WriteJson(viewModel.UseTestingTimer);
            WriteLiteral(",\r\n\t\tCreateTestRunsWithWizard: ");
            WriteJson(viewModel.CreateTestRunsWithWizard);
            WriteLiteral(",\r\n\t\tShowTestRunPromotedAttributesOnSeparateTab: ");
            WriteJson(viewModel.ShowTestRunPromotedAttributesOnSeparateTab);
            WriteLiteral(",\r\n\t\tTestRunPromotedAttributesSeparateTabName: ");
            WriteJson(viewModel.TestRunPromotedAttributesSeparateTabName);
            WriteLiteral(",\r\n\t\tCanEditFinishedTestRuns: ");
            WriteJson(viewModel.CanEditFinishedTestRuns);
            WriteLiteral(",\r\n\t\tEnableExternalToolCallingDuringTestRuns: ");
            WriteJson(viewModel.EnableExternalToolCallingDuringTestRuns);
            WriteLiteral(",\r\n\t\tTestRunStoreOnlyWhenTestResultChanged: ");
            WriteJson(viewModel.TestRunStoreOnlyWhenTestResultChanged);
            WriteLiteral(",\r\n\t\tAllowLateAddRemoveTestSuitsAndTestCasesToTestPlans: ");
            WriteJson(viewModel.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans);
            WriteLiteral(",\r\n\t\tCanDeletePoolElementsThatHaveTestPlanReferences: ");
            WriteJson(viewModel.CanDeletePoolElementsThatHaveTestPlanReferences);
            // The snapshot is declared with let, so it can be reassigned. The busy flag starts as
            // false.
            WriteLiteral("\r\n\t});\r\n\tlet projectTestRunSettingsIsBusy = false;\r\n</script>\r\n");
        }

        /// <summary>
        /// The value is serialized with default System.Text.Json options and wrapped in Html.Raw,
        /// so the JSON text is written without HTML encoding. For example, "Run 1" is written with
        /// its double quotes, and null is written as null.
        /// </summary>
        private void WriteJson<T>(T value)
        {
            Write(Html.Raw(JsonSerializer.Serialize(value)));
        }

        /// <summary>
        /// The properties marked RazorInject are filled by the view activation before ExecuteAsync
        /// runs. This page itself uses Url to build the action links and Html to write the raw
        /// JSON.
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
