#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectQuickStyles_Partials_IndexStylePopupPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectQuickStyles/Partials/IndexStylePopupPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Antiforgery;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.Extensions.Options;
    using Microsoft.AspNetCore.Authorization;
    using SybeNix.WebMvcApplication;
    using SybeNix.WebMvcApplication.Localization;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
    using DevExtreme;
    using DevExtreme.AspNet.Mvc;

    internal sealed class Areas_Project_Views_ProjectQuickStyles_Partials_IndexStylePopupPartial : RazorPage<ProjectQuickStylesIndexViewModel>
    {
        public override async Task ExecuteAsync()
        {
            Write(Html.DevExtreme().Popup()
                .ID("ProjectQuickStylePopup")
                .Title(WebUiRes.UiEditQuickStyle_Manual)
                .Visible(false)
                .Width(820d)
                .MaxWidth("95vw")
                .DeferRendering(false)
                .ContentTemplate(new RazorBlock(item => new HelperResult(async writer =>
                {
                    PushWriter(writer);
                    WriteLiteral("\r\n\t\t\t<div class=\"p-1\">\r\n\t\t\t\t<div id=\"ProjectQuickStylePopupError\" class=\"alert alert-danger py-2 d-none\" role=\"alert\"></div>\r\n\t\t\t\t<div class=\"row g-3\">\r\n\t\t\t\t\t<div class=\"col-12 col-md-7\">\r\n\t\t\t\t\t\t<div class=\"form-label no-select\">");
                    Write(WebUiRes.UiName_0B8FEC79);
                    WriteLiteral("</div>\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleNameTextBox\"></div>\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleValidationMessage\" class=\"form-text text-danger d-none\"></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"col-12 col-md-5\">\r\n\t\t\t\t\t\t<div class=\"form-label no-select\">");
                    Write(WebUiRes.UiCategory_5DA02B97);
                    WriteLiteral("</div>\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleCategoryTextBox\"></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"col-12\">\r\n\t\t\t\t\t\t<div class=\"form-label no-select\">");
                    Write(WebUiRes.UiDescription_076F651B);
                    WriteLiteral("</div>\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleDescriptionHtmlEditor\"></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"col-12 col-lg-6\">\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleResultColumnsFirstCheckBox\"></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"col-12 col-lg-6\">\r\n\t\t\t\t\t\t<div id=\"ProjectQuickStyleHtmlPreviewCheckBox\"></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t");
                    PopWriter();
                })))
                .ToolbarItems(barItems =>
                {
                    barItems.Add()
                        .Toolbar(Toolbar.Bottom)
                        .Location(ToolbarItemLocation.After)
                        .Template(new RazorBlock(item => new HelperResult(async writer =>
                        {
                            PushWriter(writer);
                            WriteLiteral("\r\n\t\t\t\t\t<button type=\"button\" id=\"ProjectQuickStyleSaveButton\" class=\"btn btn-primary\" disabled=\"disabled\" onclick=\"saveProjectQuickStyle()\">\r\n\t\t\t\t\t\t<i class=\"bi bi-floppy\" aria-hidden=\"true\"></i> ");
                            Write(WebUiRes.UiSave_054D1003);
                            WriteLiteral("\r\n\t\t\t\t\t</button>\r\n\t\t\t\t");
                            PopWriter();
                        })));

                    barItems.Add()
                        .Toolbar(Toolbar.Bottom)
                        .Location(ToolbarItemLocation.After)
                        .Template(new RazorBlock(item => new HelperResult(async writer =>
                        {
                            PushWriter(writer);
                            WriteLiteral("\r\n\t\t\t\t\t<button type=\"button\" id=\"ProjectQuickStyleCancelButton\" class=\"btn btn-outline-secondary\" onclick=\"closeProjectQuickStylePopup(\'#ProjectQuickStylePopup\')\">\r\n\t\t\t\t\t\t");
                            Write(WebResources.ButtonCancel);
                            WriteLiteral("\r\n\t\t\t\t\t</button>\r\n\t\t\t\t");
                            PopWriter();
                        })));
                }));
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

        [RazorInject]
        public IHtmlHelper<ProjectQuickStylesIndexViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
