/*
 * Builds the LDAP import popup for the project users page, but only when the model's
 * CanManageUsers flag is true. The popup starts hidden, and its body is filled at page load. The
 * body holds an empty validation message area and three partial views (general settings,
 * behavior/browse, attribute mapping), each given the same model. Two bottom toolbar templates add
 * Save and Cancel buttons that call page script functions by name. The element IDs written here
 * are what that script and the partials' markup can look up.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectUsers_Partials_IndexLdapImportPopupPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectUsers/Partials/IndexLdapImportPopupPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using DevExtreme.AspNet.Mvc;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

    internal sealed class Areas_Project_Views_ProjectUsers_Partials_IndexLdapImportPopupPartial : RazorPage<ProjectUsersIndexViewModel>
    {
        public override async Task ExecuteAsync()
        {
            // If the user cannot manage users, nothing is written, so the popup and all its
            // element IDs are absent from the page.
            if (Model.CanManageUsers)
            {
                // Width is 1120 px, capped at 95% of the viewport, and height grows with content
                // up to 90% of it. DeferRendering(false) makes DevExtreme render the content
                // template immediately rather than on first show, so the hidden popup's inner
                // elements exist in the page before it opens.
                Write(Html.DevExtreme().Popup().ID("ProjectUserLdapImportPopup")
                    .Title(SybeNix.WebMvcApplication.Localization.WebUiRes.UiEditActiveDirectoryImportConfiguration_Manual)
                    .Visible(false)
                    .Width(1120)
                    .MaxWidth("95vw")
                    .Height("auto")
                    .MaxHeight("90vh")
                    .DeferRendering(false)
                    .ContentTemplate(new RazorBlock(item => new HelperResult(async writer =>
                    {
                        // PushWriter sends the following Write and WriteLiteral output into the
                        // template's writer instead of the page. It must be paired with the
                        // PopWriter at the end of this block.
                        PushWriter(writer);
                        // The validation message div is empty and hidden by the d-none class.
                        WriteLiteral("\r\n\t\t\t\t<div class=\"p-1\">\r\n\t\t\t\t\t<div id=\"ProjectUserLdapImportValidationMessage\"\r\n\t\t\t\t\t     class=\"small text-danger mb-3 d-none\"\r\n\t\t\t\t\t     role=\"status\"></div>\r\n\r\n\t\t\t\t");
                        // The three partials are awaited in turn, so their markup appears in this
                        // order, each rendered with the page's model.
                        IHtmlContent generalPartial = await Html.PartialAsync("Partials/IndexLdapImportPopupGeneralPartial", Model);
                        Write(generalPartial);
                        WriteLiteral("\r\n\t\t\t\t");
                        IHtmlContent behaviorBrowsePartial = await Html.PartialAsync("Partials/IndexLdapImportPopupBehaviorBrowsePartial", Model);
                        Write(behaviorBrowsePartial);
                        WriteLiteral("\r\n\t\t\t\t");
                        IHtmlContent attributeMappingPartial = await Html.PartialAsync("Partials/IndexLdapImportPopupAttributeMappingPartial", Model);
                        Write(attributeMappingPartial);
                        WriteLiteral("\r\n\t\t\t\t</div>\r\n\t\t\t");
                        // Restores the page writer; without it, later output would keep going into
                        // the template's writer.
                        PopWriter();
                    })))
                    .ToolbarItems(barItems =>
                    {
                        // Both buttons use the bottom toolbar and the After location, and are
                        // added in this order: Save, then Cancel.
                        barItems.Add()
                            .Toolbar(Toolbar.Bottom)
                            .Location(ToolbarItemLocation.After)
                            .Template(new RazorBlock(item => new HelperResult(async writer =>
                            {
                                PushWriter(writer);
                                // The Save button is written with the disabled attribute, and its
                                // click calls ProjectUserLdapImportSaveButton_Click.
                                WriteLiteral("\r\n\t\t\t\t\t\t<button type=\"button\"\r\n\t\t\t\t\t\t        id=\"ProjectUserLdapImportSaveButton\"\r\n\t\t\t\t\t\t        class=\"btn btn-primary\"\r\n\t\t\t\t\t\t        onclick=\"ProjectUserLdapImportSaveButton_Click()\"\r\n\t\t\t\t\t\t        disabled=\"disabled\">\r\n\t\t\t\t\t\t\t<i class=\"bi bi-floppy\" aria-hidden=\"true\"></i> ");
                                Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiSave_054D1003);
                                WriteLiteral("\r\n\t\t\t\t\t\t</button>\r\n\t\t\t\t\t");
                                PopWriter();
                                // Nothing in this template awaits, so this await only completes
                                // the async lambda.
                                await Task.CompletedTask;
                            })));
                        barItems.Add()
                            .Toolbar(Toolbar.Bottom)
                            .Location(ToolbarItemLocation.After)
                            .Template(new RazorBlock(item => new HelperResult(async writer =>
                            {
                                PushWriter(writer);
                                // Cancel calls closeProjectUserLdapImportPopup.
                                WriteLiteral("\r\n\t\t\t\t\t\t<button type=\"button\"\r\n\t\t\t\t\t\t        class=\"btn btn-outline-secondary\"\r\n\t\t\t\t\t\t        onclick=\"closeProjectUserLdapImportPopup()\">\r\n\t\t\t\t\t\t\t");
                                Write(SybeNix.WebMvcApplication.Localization.WebResources.ButtonCancel);
                                WriteLiteral("\r\n\t\t\t\t\t\t</button>\r\n\t\t\t\t\t");
                                PopWriter();
                                await Task.CompletedTask;
                            })));
                    }));
            }

            // Reached in both branches, so the method completes even when nothing was rendered.
            await Task.CompletedTask;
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
        /// Set by injection before ExecuteAsync runs. It supplies both the DevExtreme builder and
        /// PartialAsync.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<ProjectUsersIndexViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
