[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsUrlsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsUrlsPartial.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication.Code.Helper;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"61dccae6dd661ccd83b1f9503928527ec05e56f3bd5a8534bdbc37803c1faa74", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsUrlsPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/PerformedTests/Partials/IndexScriptsUrlsPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsUrlsPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel>
    {
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n\t\tconst performedTestsRunDetailsUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "Details", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsRunTestCasesUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "TestCases", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsRunUrlTemplate = \'");
            Write(Url.Content("~/project/TestRun/run/__id__"));
            WriteLiteral("\';\r\n\t\tconst performedTestsRunCaseUrlTemplate = \'");
            Write(Url.Content("~/project/TestRun/run/__id__?testCaseId=__testCaseId__"));
            WriteLiteral("\';\r\n\t\tconst performedTestsNewRunUrlTemplate = \'");
            Write(Url.Action("New", "TestRun", new { area = "Project", Project = "__hash__" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsFinishRunUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "FinishTestRun", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsReopenRunUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "ReopenTestRun", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsCloneRunInfoUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "CloneTestRunInfo", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsCloneRunUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "CloneTestRun", "TestRun", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsRunProgressExportUrlTemplate = \'");
            Write(Url.Action("ExportTestUnitProgressExcel", "TestRun", new { area = "Project", id = int.MaxValue }));
            WriteLiteral("\'.replace(\'");
            Write(int.MaxValue);
            WriteLiteral("\', \'__id__\');\r\n\t\tconst performedTestsEditRunInfoUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/test-run/__id__/edit-info"));
            WriteLiteral("\';\r\n\t\tconst performedTestsEditRunUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/test-run/__id__/edit"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPlannedUnitDetailInfoUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/planned-unit/__id__/detail-info"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPlannedUnitDetailUpdateUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/planned-unit/__id__/detail"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPlannedCaseDetailInfoUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/planned-case/__id__/detail-info"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPlannedCaseDetailUpdateUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/planned-case/__id__/detail"));
            WriteLiteral("\';\r\n\t\tconst performedTestsDeleteRunUrlTemplate = \'");
            Write(Url.Action("Delete", "TestRun", new { area = "Project", id = "__id__" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsExportAttachmentsUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "ExportAttachments", "TestRun", new { area = "Project", id = int.MaxValue, createChildFoldersForTestUnits = "__createChildFoldersForTestUnits__" }))));
            WriteLiteral(";\r\n\t\tconst performedTestsAttachmentExportCreateFoldersStorageKey = \'sybenix.testRunAttachmentExport.createChildFoldersForTestUnits\';\r\n\t\tconst performedTestsDeleteLinkedItemUrl = \'");
            Write(Url.Content("~/project/performed-tests/planned-case/linked-items/delete"));
            WriteLiteral("\';\r\n\t\tconst performedTestsCaseDetailsUrlTemplate = ");
            Write(Html.Raw(global::System.Text.Json.JsonSerializer.Serialize((string)SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.ActionWithIntegerRoutePlaceholder(Url, "Details", "TestCase", new { area = "Project", id = int.MaxValue }))));
            WriteLiteral(";\r\n\t\tconst performedTestsDashboardUrl = \'");
            Write(Url.Action("Dashboard", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDashboardExportUrl = \'");
            Write(Url.Action("ExportDashboardWorkbook", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDashboardExcelExportUrl = \'");
            Write(Url.Action("ExportDashboardExcel", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsTreeExportUrl = \'");
            Write(Url.Action("ExportTreeExcel", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsProgressExportUrl = \'");
            Write(Url.Action("ExportProgress", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsReportDataExportUrl = \'");
            Write(Url.Action("ExportReportData", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsHtmlTemplatePreviewUrl = \'");
            Write(Url.Action("PreviewHtmlTemplateReport", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsMailMergeReportUrl = \'");
            Write(Url.Action("GenerateMailMergeReport", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsRuntimeReportViewerUrl = \'");
            Write(Url.Action("ViewRuntimeReport", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsCreateUrl = \'");
            Write(Url.Action("Create", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsUpdateBasicsUrl = \'");
            Write(Url.Action("UpdateBasics", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsSavePermissionUrl = \'");
            Write(Url.Action("SavePermission", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDeletePermissionUrl = \'");
            Write(Url.Action("DeletePermission", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsPermissionMembersUrl = \'");
            Write(Url.Action("LoadPermissionMembers", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsPastePermissionsUrl = \'");
            Write(Url.Action("PastePermissions", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsRemoveChildPermissionsPreviewUrl = \'");
            Write(Url.Action("PreviewRemoveChildPermissions", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsRemoveChildPermissionsUrl = \'");
            Write(Url.Action("RemoveChildPermissions", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsSaveEditorHeightUrl = \'");
            Write(Url.Action("SaveEditorHeight", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsTreeFilterUrl = \'");
            Write(Url.Action("UpdateTreeFilter", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsTreeSignalsUrl = \'");
            Write(Url.Action("LoadTreeSignals", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsItemDetailInfoUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/item/__kind__/__id__/detail-info"));
            WriteLiteral("\';\r\n\t\tconst performedTestsLoadBugTrackerConfigurationProjectsUrl = \'");
            Write(Url.Action("LoadBugTrackerConfigurationProjects", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsLoadBugTrackerConfigurationListValuesUrl = \'");
            Write(Url.Action("LoadBugTrackerConfigurationListValues", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsMoveUrl = \'");
            Write(Url.Action("Move", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDragDropUrl = \'");
            Write(Url.Action("DragDrop", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDeleteUrl = \'");
            Write(Url.Action("Delete", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDeleteManyUrl = \'");
            Write(Url.Action("DeleteMany", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsPasteUrl = \'");
            Write(Url.Action("Paste", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsPasteManyUrl = \'");
            Write(Url.Action("PasteMany", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsSortChildrenUrl = \'");
            Write(Url.Action("SortChildren", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDuplicateUrl = \'");
            Write(Url.Action("Duplicate", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDuplicateTargetsUrl = \'");
            Write(Url.Action("DuplicateTargets", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsDuplicateToUrl = \'");
            Write(Url.Action("DuplicateTo", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsArchiveTargetsUrl = \'");
            Write(Url.Action("ArchiveTargets", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsArchiveUrl = \'");
            Write(Url.Action("Archive", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsPackageCopyTargetsUrlTemplate = \'");
            Write(Url.Content("~/project/packages/copy-targets/__id__"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPackageCopyUrl = \'");
            Write(Url.Content("~/project/packages/copy"));
            WriteLiteral("\';\r\n\t\tconst performedTestsPlannedCaseLinkedItemsUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/planned-case/__id__/linked-items"));
            WriteLiteral("\';\r\n\t\tconst performedTestsAttachmentsUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__"));
            WriteLiteral("\';\r\n\t\tconst performedTestsUploadAttachmentsUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__/upload"));
            WriteLiteral("\';\r\n\t\tconst performedTestsUploadAttachmentImageUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__/upload-image"));
            WriteLiteral("\';\r\n\t\tconst performedTestsDownloadSelectedAttachmentsUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__/download-selected"));
            WriteLiteral("\';\r\n\t\tconst performedTestsDeleteSelectedAttachmentsUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__/delete-selected"));
            WriteLiteral("\';\r\n\t\tconst performedTestsUpdateAttachmentUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/attachments/__kind__/__id__/__attachmentId__/update"));
            WriteLiteral("\';\r\n\t\tconst performedTestsLibraryItemsUrl = \'");
            Write(Url.Action("LibraryItems", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsAddLibraryItemsUrl = \'");
            Write(Url.Action("AddLibraryItems", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsSynchronizableTestCasesUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/test-plan/__id__/synchronizable-test-cases"));
            WriteLiteral("\';\r\n\t\tconst performedTestsSynchronizeTestCasesUrl = \'");
            Write(Url.Action("SynchronizeTestCases", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsRecalculateTestPlanValuesUrlTemplate = \'");
            Write(Url.Content("~/project/performed-tests/test-plan/__id__/recalculate-values"));
            WriteLiteral("\';\r\n\t\tconst performedTestsRefreshBugTrackerStatusUrl = \'");
            Write(Url.Action("RefreshBugTrackerStatus", Cnh.Cn("TestRunsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsRefreshItemBugTrackerStatusUrlTemplate = \'");
            Write(Html.Raw(Url.Action("RefreshBugTrackerStatus", "TestRun", new { area = "Project", testRunId = "__testRunId__", TestCaseId = "__testCaseId__" })));
            WriteLiteral("\';\r\n\t\tconst performedTestsImportBugTrackerCommentsUrl = \'");
            Write(Url.Action("ImportBugTrackerComments", Cnh.Cn("TestRunsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsLastBugTrackerCommentImportResultUrl = \'");
            Write(Url.Action("GetLastBugTrackerCommentImportResult", Cnh.Cn("TestRunsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsImportItemBugTrackerCommentsUrl = \'");
            Write(Url.Action("ImportBugTrackerCommentsForItem", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsLastItemBugTrackerCommentImportResultUrl = \'");
            Write(Url.Action("GetLastBugTrackerCommentImportResultForItem", Cnh.Cn("PerformedTestsController"), new { area = "Project" }));
            WriteLiteral("\';\r\n\t\tconst performedTestsSearchUrl = \'");
            Write(Url.Action("Index", Cnh.Cn("SearchController"), new { area = "Project" }));
            WriteLiteral("\';\r\n");
        }

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
