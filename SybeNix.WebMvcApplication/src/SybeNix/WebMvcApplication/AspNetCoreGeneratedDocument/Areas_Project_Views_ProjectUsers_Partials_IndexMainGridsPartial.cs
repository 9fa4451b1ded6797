/*
 * Lays out the main area of the project users index by rendering three partials in a fixed order:
 * the user grid, the group grid and the LDAP import grid. Each partial is passed the same
 * ProjectUsersIndexViewModel, and each is followed by a line break. No permission check is made
 * here, so all three partials are always requested, whatever the model's flags.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectUsers_Partials_IndexMainGridsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectUsers/Partials/IndexMainGridsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

    internal sealed class Areas_Project_Views_ProjectUsers_Partials_IndexMainGridsPartial : RazorPage<ProjectUsersIndexViewModel>
    {
        public override async Task ExecuteAsync()
        {
            // Each partial is awaited before it is written, which keeps the output order the same
            // as the order of these calls.
            IHtmlContent userGridPartial = await Html.PartialAsync("Partials/IndexMainUserGridPartial", Model);
            Write(userGridPartial);
            WriteLiteral("\r\n");

            IHtmlContent groupGridPartial = await Html.PartialAsync("Partials/IndexMainGroupGridPartial", Model);
            Write(groupGridPartial);
            WriteLiteral("\r\n");

            IHtmlContent ldapImportGridPartial = await Html.PartialAsync("Partials/IndexMainLdapImportGridPartial", Model);
            Write(ldapImportGridPartial);
            WriteLiteral("\r\n");
        }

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

        /// <summary>
        /// PartialAsync above relies on this helper, which is assigned by injection before
        /// ExecuteAsync is called.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<ProjectUsersIndexViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
