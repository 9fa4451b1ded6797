/*
 * Renders an unsaved preview of a vendor import as HTML from the model's Package and Preview,
 * which are read once at the top and shared by every section. A definition list first summarises
 * the package: Gherkin source details or attachment and relationship counts, then the case count,
 * an optional result destination with result counts, and the omission count. Partial views then
 * show the diagnostics, up to 50 preview items and, for Gherkin packages, a Gherkin preview.
 * Collapsible lists of attachment paths and relationships close the page. All labels pass through
 * the localization lookup held in l.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_VendorImports__Preview), @"mvc.1.0.view", @"/Areas/Project/Views/VendorImports/_Preview.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication;
    using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports;
    using Localization = SybeNix.WebMvcApplication.Localization;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/VendorImports/_Preview.cshtml")]
    internal sealed class Areas_Project_Views_VendorImports__Preview : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<VendorImportViewModel>
    {
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Every visible label is looked up by key through this delegate, including each
            // relationship's Type further down, so those type values act as lookup keys too.
            Func<string, string> l = Localization.VendorImportLocalization.Get;
            var package = Model.Package;
            var preview = Model.Preview;
            // Sums attachments over all cases, for example cases with 2, 0 and 3 attachments give
            // 5. The count is computed even for Gherkin packages, where the summary row is hidden
            // but the attachments list below still depends on it.
            var attachmentCount = package.Cases.Sum(item => item.Attachments.Length);
            // A diagnostic counts as an omission only when its localized status equals the exact
            // text "Omitted", so this count follows whatever DiagnosticStatus returns.
            var omissions = preview.Diagnostics.Count(item => Localization.VendorImportLocalization.DiagnosticStatus(item) == "Omitted");

            WriteLiteral("<p>");
            Write(l("NotSaved"));
            WriteLiteral("</p>\r\n<dl class=\"row\">\r\n");
            // The property pattern both tests for null and binds the non-null value, so the rows
            // below can read its fields without further checks.
            if (package.Gherkin is { } gherkin)
            {
                WriteLiteral("        <dt class=\"col-8 col-md-3\">");
                Write(l("GherkinFile"));
                WriteLiteral("</dt><dd class=\"col-12 col-md-9 text-break\">");
                Write(gherkin.FileName);
                WriteLiteral("</dd>\r\n        <dt class=\"col-8 col-md-3\">");
                Write(l("GherkinCommit"));
                WriteLiteral("</dt><dd class=\"col-12 col-md-9 text-break\"><code>");
                Write(gherkin.Commit);
                WriteLiteral("</code></dd>\r\n        <dt class=\"col-8 col-md-3\">");
                Write(l("GherkinOrigin"));
                WriteLiteral("</dt><dd class=\"col-12 col-md-9 text-break\" data-gherkin-origin>");
                Write(Localization.VendorImportLocalization.GherkinProvenance(gherkin));
                WriteLiteral("</dd>\r\n");
            }
            WriteLiteral("    <dt class=\"col-8 col-md-3\">");
            Write(l("Cases"));
            WriteLiteral("</dt><dd class=\"col-4 col-md-9\">");
            Write(package.Cases.Length);
            WriteLiteral("</dd>\r\n");
            // These rows appear only when there is no Gherkin source, so they never show together
            // with the Gherkin rows above.
            if (package.Gherkin is null)
            {
                WriteLiteral("        <dt class=\"col-8 col-md-3\">");
                Write(l("Attachments"));
                WriteLiteral("</dt><dd class=\"col-4 col-md-9\">");
                Write(attachmentCount);
                WriteLiteral("</dd>\r\n        <dt class=\"col-8 col-md-3\">");
                Write(l("Relationships"));
                WriteLiteral("</dt><dd class=\"col-4 col-md-9\">");
                Write(package.Relationships.Length);
                WriteLiteral("</dd>\r\n");
            }
            if (Model.ResultDestination is not null)
            {
                WriteLiteral("        <dt class=\"col-8 col-md-3\">");
                Write(l("ResultDestination"));
                WriteLiteral("</dt><dd class=\"col-12 col-md-9\">");
                Write(Model.ResultDestination);
                WriteLiteral("</dd>\r\n        <dt class=\"col-8 col-md-3\">");
                // The label key depends on HistoricalRunCount: null selects "LatestResults", any
                // value selects "HistoricalResults". "N0" formats in the current culture, for
                // example 12345 becomes "12,345" under an English culture.
                Write(l(preview.HistoricalRunCount is null ? "LatestResults" : "HistoricalResults"));
                WriteLiteral("</dt><dd class=\"col-4 col-md-9\">");
                Write(preview.ImportedResultCount.ToString("N0"));
                WriteLiteral("</dd>\r\n");
                // The runs row uses the same condition as the label choice above, so it appears
                // exactly when the historical label is shown.
                if (preview.HistoricalRunCount is { } runCount)
                {
                    WriteLiteral("            <dt class=\"col-8 col-md-3\">");
                    Write(l("HistoricalRuns"));
                    WriteLiteral("</dt><dd class=\"col-4 col-md-9\">");
                    Write(runCount.ToString("N0"));
                    WriteLiteral("</dd>\r\n");
                }
            }
            WriteLiteral("    <dt class=\"col-8 col-md-3\">");
            Write(l("OmissionCount"));
            WriteLiteral("</dt><dd class=\"col-4 col-md-9\" data-vendor-omissions>");
            Write(omissions.ToString("N0"));
            WriteLiteral("</dd>\r\n</dl>\r\n");
            // The diagnostics partial receives the full list, not only the omitted entries counted
            // above.
            Write(await Html.PartialAsync("_Diagnostics", preview.Diagnostics));
            WriteLiteral("\r\n");
            // The notice shows only above 50 items and is filled with 50 and the total, for
            // example 50 and 120.
            if (preview.Items.Length > 50)
            {
                WriteLiteral("    <p class=\"text-body-secondary\">");
                Write(string.Format(l("PartialPreview"), 50, preview.Items.Length));
                WriteLiteral("</p>\r\n");
            }
            // Sorting on a boolean in descending order puts items with blockers first, and because
            // LINQ ordering is stable each group keeps its original order. Take(50) must match the
            // 50 in the notice above. The flag is set on a new dictionary built from the current
            // ViewData, so it reaches only this partial.
            Write(await Html.PartialAsync("_Items", preview.Items
                    .OrderByDescending(item => item.Blockers.Length > 0)
                    .Take(50), new ViewDataDictionary(ViewData) { ["VendorItemsPreview"] = true }));
            WriteLiteral("\r\n");
            if (package.Gherkin is not null)
            {
                // This partial gets the whole model rather than just the Gherkin part.
                Write(await Html.PartialAsync("_GherkinPreview", Model));
            }
            if (attachmentCount > 0)
            {
                WriteLiteral("    <details class=\"mb-3\"><summary>");
                Write(l("Attachments"));
                WriteLiteral("</summary>\r\n        <ul>\r\n");
                // The nested loops emit one entry per attachment, each prefixed with its case's
                // ExternalId, so a case with three attachments produces three entries.
                foreach (var item in package.Cases)
                foreach (var attachment in item.Attachments)
                {
                    WriteLiteral("                    <li class=\"text-break\">");
                    Write(item.ExternalId);
                    WriteLiteral(": ");
                    Write(attachment.Path);
                    WriteLiteral("</li>\r\n");
                }
                WriteLiteral("        </ul>\r\n    </details>\r\n");
            }
            // This list is not limited to packages without Gherkin, so it shows whenever any
            // relationship exists, even though its count row appears only in the non-Gherkin case.
            if (package.Relationships.Length > 0)
            {
                WriteLiteral("    <details class=\"mb-3\"><summary>");
                Write(l("Relationships"));
                WriteLiteral("</summary>\r\n        <ul>\r\n");
                foreach (var relationship in package.Relationships)
                {
                    WriteLiteral("                <li class=\"text-break\">");
                    Write(relationship.FromExternalId);
                    WriteLiteral(" → ");
                    Write(relationship.ToExternalId);
                    WriteLiteral(" (");
                    Write(l(relationship.Type));
                    WriteLiteral(")</li>\r\n");
                }
                WriteLiteral("        </ul>\r\n    </details>\r\n");
            }
        }

        /// <summary>
        /// These properties are assigned by the view activator before rendering, and default! only
        /// silences nullability warnings until then. Html is typed to VendorImportViewModel and
        /// provides the PartialAsync calls above.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports.VendorImportViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
