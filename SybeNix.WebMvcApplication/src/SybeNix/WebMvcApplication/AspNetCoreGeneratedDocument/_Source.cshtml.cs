/*
 * Renders the source step of the vendor import: a post form to the Source action that carries the
 * upload token in a hidden field, shows the file name, offers a required provider select built
 * from VendorImportWizard.Providers behind an empty placeholder, asks for a source key, and ends
 * with a submit button and a link back to Index. The form, option and anchor tag helpers share one
 * execution context field and one scope manager. Each element follows the same order: Begin pushes
 * a context whose delegate holds the child markup, then the helpers are created and configured,
 * run, and written, and End pops back to the enclosing context. The option and anchor elements are
 * begun and ended inside the form's delegate, so they are built only when the form's child content
 * is requested.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_VendorImports__Source), @"mvc.1.0.view", @"/Areas/Project/Views/VendorImports/_Source.cshtml")]
#pragma warning disable 1998

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using SybeNix.WebMvcApplication;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports;
    using Localization = SybeNix.WebMvcApplication.Localization;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/VendorImports/_Source.cshtml")]
    internal sealed class Areas_Project_Views_VendorImports__Source : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<VendorImportViewModel>
    {
        /// <summary>
        /// Static attribute objects shared by every render of this page. _0 gives the placeholder
        /// option an empty value, _1 and _3 name the Index and Source actions, _2 is the back
        /// link's class and _4 sets the post method.
        /// </summary>
        private static readonly TagHelperAttribute __tagHelperAttribute_0 = new TagHelperAttribute("value", "", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute __tagHelperAttribute_1 = new TagHelperAttribute("asp-action", "Index", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute __tagHelperAttribute_2 = new TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("btn btn-outline-secondary"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute __tagHelperAttribute_3 = new TagHelperAttribute("asp-action", "Source", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute __tagHelperAttribute_4 = new TagHelperAttribute("method", "post", HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// Holds the context of the element now being built. A nested Begin overwrites it, and the
        /// matching End puts the enclosing context back.
        /// </summary>
        private TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Receives the text written between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute. It is reused for each option value, the targetUnitId route
        /// value and the form's marker attribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// One runner per page instance runs the helpers added to whichever context is passed to
        /// it.
        /// </summary>
        private readonly TagHelperRunner __tagHelperRunner = new TagHelperRunner();
        private TagHelperScopeManager __backed__tagHelperScopeManager;
        /// <summary>
        /// These fields keep only the latest instance. CreateTagHelper replaces the option helper
        /// once per option, so after the loop the field holds the last provider's helper.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;

        /// <summary>
        /// Lazy wrapper that hands the page's own writing-scope methods to the manager, so child
        /// content is written into a buffer and not straight into the page output.
        /// </summary>
        private TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Created on first use and then reused for the whole render, so all Begin and End
                // calls share one stack.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }

        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Every visible label is looked up through l, so each key used below needs an entry in
            // VendorImportLocalization.
            Func<string, string> l = Localization.VendorImportLocalization.Get;

            // Opens the form scope. The delegate is the form's body, and it runs only when the
            // form's child content is requested, which happens after the form helpers below have
            // been added and configured.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", TagMode.StartTagAndEndTag, "6c930de94c28855b50c33a38a8af0acba25252f9f3ee69db523e3238d43871a37571", async () => {
                WriteLiteral("\r\n    <input type=\"hidden\" name=\"UploadToken\"");
                // The upload token posts back in a hidden field, so the Source action can find the
                // uploaded file without a new upload.
                BeginWriteAttribute("value", " value=\"", 328, "\"", 354, 1);
                // The token is not a literal, so it is HTML-encoded as it is written. Because it
                // is the attribute's only value, a null token leaves out the whole value
                // attribute.
                WriteAttributeValue("", 336, Model.UploadToken, 336, 18, false);
                EndWriteAttribute();
                WriteLiteral(" />\r\n    <p class=\"text-body-secondary text-break\">");
                // Write HTML-encodes the file name, so markup characters in an uploaded name are
                // shown as text.
                Write(Model.FileName);
                WriteLiteral("</p>\r\n    <div class=\"mb-3\">\r\n        <label class=\"form-label\" for=\"vendor-provider\">");
                Write(l("SourceProvider"));
                WriteLiteral("</label>\r\n        <select class=\"form-select\" id=\"vendor-provider\" name=\"Provider\" required>\r\n            ");
                // A placeholder with an empty value. With required on the select, the browser
                // blocks submission while it is still chosen.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", TagMode.StartTagAndEndTag, "6c930de94c28855b50c33a38a8af0acba25252f9f3ee69db523e3238d43871a39145", async () => {
                    Write(l("ChooseProvider"));
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                // The placeholder's value comes from the static empty attribute, so choosing it
                // posts an empty Provider.
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // Runs the option helper on this context before its output is written.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // The tag helper's own output is kept only if it changed the content; otherwise
                // the child content above is rendered.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Every Begin must be closed by End before this body returns. End restores the
                // enclosing form context into the shared field, and the form's own run and output
                // after the body depend on that.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\r\n");
                // One option per provider, kept in the order VendorImportWizard.Providers yields
                // them. An empty sequence leaves only the placeholder, so the required select can
                // never be submitted.
                foreach (var provider in VendorImportWizard.Providers)
                {
                    WriteLiteral("                ");
                    __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", TagMode.StartTagAndEndTag, "6c930de94c28855b50c33a38a8af0acba25252f9f3ee69db523e3238d43871a310901", async () => {
                        // Each provider needs a "Provider_" localization key; the option's value
                        // stays the raw provider name posted as Provider.
                        Write(l("Provider_" + provider));
                    }
                    );
                    // A new OptionTagHelper is created for each provider, so no state from one
                    // option carries over into the next.
                    __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    BeginWriteTagHelperAttribute();
                    WriteLiteral(provider);
                    // The provider name is captured through the string buffer and becomes both the
                    // helper's Value and the value attribute that is posted.
                    __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                    __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
                    __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, HtmlAttributeValueStyle.DoubleQuotes);
                    // A true value renders selected and false leaves it out, so the provider
                    // already in the model stays chosen when the form is shown again.
                    BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "selected", 1, HtmlAttributeValueStyle.DoubleQuotes);
                    // The == comparison is ordinal and case-sensitive, so a model Provider of
                    // "azure" does not select an option for "Azure". A null Model.Provider matches
                    // no option, and the placeholder then shows first.
                    AddHtmlAttributeValue("", 817, provider == Model.Provider, 817, 29, false);
                    EndAddHtmlAttributeValues(__tagHelperExecutionContext);
                    await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                    if (!__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await __tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Write(__tagHelperExecutionContext.Output);
                    // Ends this option's scope on each pass of the loop, so the next provider's
                    // Begin is again nested directly in the form.
                    __tagHelperExecutionContext = __tagHelperScopeManager.End();
                    WriteLiteral("\r\n");
                }
                WriteLiteral("        </select>\r\n    </div>\r\n    <div class=\"mb-3\">\r\n        <label class=\"form-label\" for=\"source-key\">");
                Write(l("SourceInstance"));
                // maxlength 200 and required are only browser checks; a direct post is not bound
                // by them.
                WriteLiteral("</label>\r\n        <input class=\"form-control\" id=\"source-key\" name=\"SourceKey\" maxlength=\"200\" required");
                // Redisplays the submitted SourceKey. A null key omits the value attribute and
                // leaves the box empty.
                BeginWriteAttribute("value", " value=\"", 1129, "\"", 1153, 1);
                WriteAttributeValue("", 1137, Model.SourceKey, 1137, 16, false);
                EndWriteAttribute();
                WriteLiteral(" aria-describedby=\"source-help\" />\r\n        <div id=\"source-help\" class=\"form-text\">");
                Write(l("SourceInstanceHelp"));
                // The icon is aria-hidden, so screen readers announce only the localized Preview
                // text.
                WriteLiteral("</div>\r\n    </div>\r\n    <div class=\"d-flex flex-wrap gap-2 mt-4\" data-zt-form-actions>\r\n" +
                        "        <button class=\"btn btn-primary\" type=\"submit\"><i class=\"bi bi-eye\"" +
                        " aria-hidden=\"true\"></i> ");
                Write(l("Preview"));
                WriteLiteral("</button>\r\n        ");
                // The back link's delegate writes only the localized label. The href is built by
                // the anchor helper when it runs.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", TagMode.StartTagAndEndTag, "6c930de94c28855b50c33a38a8af0acba25252f9f3ee69db523e3238d43871a315437", async () => {
                    Write(l("BackToUpload"));
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                // Only an action is given, so the link uses the current controller when the URL is
                // generated.
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_1.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
                // asp-route-targetUnitId writes into RouteValues, so a null dictionary fails with
                // a clear message before the indexer is used.
                if (__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues == null)
                {
                    throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-targetUnitId", "Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper", "RouteValues"));
                }
                BeginWriteTagHelperAttribute();
                // Passing TargetUnitId as targetUnitId sends the back link to Index for the same
                // unit.
                WriteLiteral(Model.TargetUnitId);
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                // The route value is stored as a string, so for example a TargetUnitId of "42"
                // puts targetUnitId=42 into the Index URL.
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["targetUnitId"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-targetUnitId", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["targetUnitId"], HtmlAttributeValueStyle.DoubleQuotes);
                // The class is added as a plain HTML attribute that the anchor helper passes
                // through unchanged.
                __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_2);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Closing the anchor scope restores the form context before the form's delegate
                // returns.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\r\n    </div>\r\n");
            }
            );
            // These helpers are added to the form context that Begin restored, not to a nested
            // one, because every inner scope has already been closed.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // With method post, FormTagHelper adds an antiforgery token by default.
            // RenderAtEndOfFormTagHelper emits fields queued for the end of the form before it
            // closes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Source matches the action that reads UploadToken, Provider and SourceKey from this
            // post.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_3.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_3);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_4.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_4);
            // The empty buffer makes data-vendor-import-source render as a bare attribute with no
            // value, usable as a marker on the form.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            // Minimized style writes the attribute name alone. The value is wrapped in Html.Raw so
            // that no encoding is applied to it.
            __tagHelperExecutionContext.AddHtmlAttribute("data-vendor-import-source", Html.Raw(__tagHelperStringValueBuffer), HtmlAttributeValueStyle.Minimized);
            // Runs both form helpers together. The end-of-form helper requests the child content,
            // which causes the body delegate above to run.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper changed the content, the buffered body is set as the content, so the
            // inputs and buttons still appear inside the form.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the outermost scope, which leaves no element open when the page finishes.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
        }

        /// <summary>
        /// These properties are set by the Razor page activator before ExecuteAsync runs. The
        /// default! initializers are in place only until that happens.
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
#pragma warning restore 1998
#pragma warning restore 1591
