/*
 * Holds the Project area's _ViewImports as a Razor page typed on dynamic, with an ExecuteAsync
 * that writes nothing. Its content is therefore only the set of namespace imports placed above the
 * class. Those imports cover the area's view models and controllers, release-overview and
 * assumption-catalog business logic, several DevExpress office, spreadsheet, printing and PDF
 * namespaces, Newtonsoft.Json.Linq, and the MVC tag-helper and model-binding namespaces. Views in
 * the area record this file's hash next to their own, as the risk panel does, which ties a change
 * to these imports to those views.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    #line 1 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project;

    #line default
    #line 2 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication;

    #line default
    #line 3 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Project;

    #line default
    #line 4 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;

    #line default
    #line 5 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.OverviewDerived;

    #line default
    #line 6 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

    #line default
    #line 7 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Issue;

    #line default
    #line 8 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.KanbanBoard;

    #line default
    #line 9 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Scrum;

    #line default
    #line 10 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.Controllers;

    #line default
    #line 11 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Controllers;

    #line default
    #line 12 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Code.BusinessLogic.Controllers;

    #line default
    #line 13 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.Controllers.OverviewDerived;

    #line default
    #line 14 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Controllers;

    #line default
    #line 15 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.WebMvcApplication.Localization;

    #line default
    #line 16 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

    #line default
    #line 17 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.AssumptionCatalog;

    #line default
    #line 18 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.Office;

    #line default
    #line 19 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.Spreadsheet;

    #line default
    #line 20 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.XtraRichEdit;

    #line default
    #line 21 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.XtraRichEdit.Mail;

    #line default
    #line 22 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.XtraPrinting;

    #line default
    #line 23 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.XtraSpreadsheet;

    #line default
    #line 24 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.XtraSpreadsheet.Layout;

    #line default
    #line 25 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using Newtonsoft.Json.Linq;

    #line default
    #line 26 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using DevExpress.Pdf.Native;

    #line default
    #line 27 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line 28 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.ModelBinding;

    #line default

    #line hidden
    // Records the SHA-256 hash and identifier path of the imports file. The risk panel lists this
    // same hash for this same path, which is how that view records its dependency on these
    // imports.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/_ViewImports.cshtml")]
    #nullable restore
    internal sealed class Areas_Project_Views__ViewImports : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
