using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using RuntimeWebMain.BusinessLogic.Internationalization;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.ViewModels;

[assembly: Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Shared__CommandPalettePartial), @"mvc.1.0.view", @"/Views/Shared/_CommandPalettePartial.cshtml")]
[assembly: Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Shared__DevExtremeLocalization), @"mvc.1.0.view", @"/Views/Shared/_DevExtremeLocalization.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using global::System;

    [RazorSourceChecksum(@"Sha256", @"92c79bead6e4bc5f5d765302f87ce54e8b56f28522049bd30038fb010e966751", @"/Views/Shared/_CommandPalettePartial.cshtml")]
    [RazorSourceChecksum(@"Sha256", @"bb080dd797e0ac09cd326c44357c7df6d8724acee6cd8cf6d99c899e13548a19", @"/Views/_ViewImports.cshtml")]
    [RazorCompiledItemMetadata("Identifier", "/Views/Shared/_CommandPalettePartial.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    internal sealed class Views_Shared__CommandPalettePartial : RazorPage<WebCommandPaletteViewModel>
    {
        public override Task ExecuteAsync()
        {
            var model = Model;

            WriteLiteral("\r\n<div class=\"garravio-command-palette-host\"\r\n\t data-command-palette=\"true\"\r\n\t data-command-source-selector=\"");
            Write(model.SourceSelector);
            WriteLiteral("\"\r\n\t data-command-storage-key=\"");
            Write(model.StorageKey);

            var labels = new[]
            {
                ("favorites", WebUiRes.UiFavoriteCommands_Manual),
                ("recents", WebUiRes.UiRecentCommands_Manual),
                ("all", WebUiRes.UiAllCommands_Manual),
                ("results", WebUiRes.UiSearchResults_Manual),
                ("empty", WebUiRes.UiNoCommandsFound_Manual),
                ("add-favorite", WebUiRes.UiAddCommandFavorite_Manual),
                ("remove-favorite", WebUiRes.UiRemoveCommandFavorite_Manual)
            };

            foreach (var (name, text) in labels)
            {
                WriteLiteral("\"\r\n\t data-label-" + name + "=\"");
                Write(text);
            }

            WriteLiteral("\">\r\n\t<button class=\"btn btn-outline-secondary garravio-command-palette-trigger\"\r\n\t\t\ttype=\"button\"\r\n\t\t\tdata-command-palette-open=\"true\"\r\n\t\t\taria-haspopup=\"dialog\"\r\n\t\t\taria-controls=\"garravioCommandPaletteDialog\"");
            WriteSingleValueAttribute("title", "\r\n\t\t\ttitle=\"", 945, 994, WebUiRes.UiOpenCommandPalette_Manual);
            WriteLiteral(">\r\n\t\t<i class=\"bi bi-command\" aria-hidden=\"true\"></i>\r\n\t\t<span class=\"garravio-command-palette-trigger__label\">");
            Write(WebUiRes.UiQuickAccess_Manual);
            WriteLiteral("</span>\r\n\t\t<kbd class=\"garravio-command-palette-trigger__shortcut\" aria-hidden=\"true\">");
            Write(WebUiRes.UiShortcutControlKey_Manual);
            WriteLiteral(" ");
            Write(WebUiRes.UiShortcutKKey_Manual);
            WriteLiteral("</kbd>\r\n\t</button>\r\n\r\n\t<dialog class=\"garravio-command-palette-dialog\"\r\n\t\t\tid=\"garravioCommandPaletteDialog\"\r\n\t\t\tdata-command-palette-dialog=\"true\"\r\n\t\t\taria-labelledby=\"garravioCommandPaletteTitle\"\r\n\t\t\taria-describedby=\"garravioCommandPaletteDescription\">\r\n\t\t<div class=\"garravio-command-palette-panel\">\r\n\t\t\t<header class=\"garravio-command-palette-header\">\r\n\t\t\t\t<div>\r\n\t\t\t\t\t<h2 class=\"h5 mb-3\" id=\"garravioCommandPaletteTitle\">");
            Write(WebUiRes.UiCommandPalette_Manual);
            WriteLiteral("</h2>\r\n\t\t\t\t\t<p class=\"small text-body-secondary mb-0\" id=\"garravioCommandPaletteDescription\">");
            Write(WebUiRes.UiCommandPaletteDescription_Manual);
            WriteLiteral("</p>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"garravio-command-palette-header__actions\">\r\n\t\t\t\t\t<button class=\"btn btn-sm btn-outline-secondary\"\r\n\t\t\t\t\t\t\ttype=\"button\"\r\n\t\t\t\t\t\t\tdata-command-palette-help=\"true\"\r\n\t\t\t\t\t\t\taria-pressed=\"false\"");
            WriteSingleValueAttribute("title", "\r\n\t\t\t\t\t\t\ttitle=\"", 2056, 2108, WebUiRes.UiKeyboardShortcuts_Manual);
            WriteLiteral(">\r\n\t\t\t\t\t\t<i class=\"bi bi-keyboard\" aria-hidden=\"true\"></i>\r\n\t\t\t\t\t\t<span class=\"visually-hidden\">");
            Write(WebUiRes.UiKeyboardShortcuts_Manual);
            WriteLiteral("</span>\r\n\t\t\t\t\t</button>\r\n\t\t\t\t\t<button class=\"btn-close\" type=\"button\" data-command-palette-close=\"true\"");
            WriteSingleValueAttribute("aria-label", " aria-label=\"", 2344, 2382, WebResources.ButtonClose);
            WriteLiteral("></button>\r\n\t\t\t\t</div>\r\n\t\t\t</header>\r\n\r\n\t\t\t<div class=\"garravio-command-palette-search\">\r\n\t\t\t\t<i class=\"bi bi-search\" aria-hidden=\"true\"></i>\r\n\t\t\t\t<input class=\"form-control\"\r\n\t\t\t\t\t   id=\"garravioCommandPaletteSearch\"\r\n\t\t\t\t\t   name=\"commandPaletteSearch\"\r\n\t\t\t\t\t   type=\"search\"\r\n\t\t\t\t\t   autocomplete=\"off\"\r\n\t\t\t\t\t   spellcheck=\"false\"\r\n\t\t\t\t\t   data-command-palette-search=\"true\"");
            WriteSingleValueAttribute("placeholder", "\r\n\t\t\t\t\t   placeholder=\"", 2750, 2806, WebUiRes.UiSearchCommands_Manual);
            WriteSingleValueAttribute("aria-label", "\r\n\t\t\t\t\t   aria-label=\"", 2807, 2862, WebUiRes.UiSearchCommands_Manual);
            WriteLiteral("\r\n\t\t\t\t\t   aria-controls=\"garravioCommandPaletteResults\"\r\n\t\t\t\t\t   aria-autocomplete=\"list\" />\r\n\t\t\t</div>\r\n\r\n\t\t\t<div class=\"garravio-command-palette-status visually-hidden\" data-command-palette-status=\"true\" aria-live=\"polite\"></div>\r\n\r\n\t\t\t<div class=\"garravio-command-palette-results\"\r\n\t\t\t\t id=\"garravioCommandPaletteResults\"\r\n\t\t\t\t data-command-palette-results=\"true\"\r\n\t\t\t\t role=\"listbox\"");
            WriteSingleValueAttribute("aria-label", "\r\n\t\t\t\t aria-label=\"", 3230, 3282, WebUiRes.UiCommandPalette_Manual);
            WriteLiteral("></div>\r\n\r\n\t\t\t<section class=\"garravio-command-palette-help\" data-command-palette-help-panel=\"true\" hidden aria-labelledby=\"garravioCommandPaletteHelpTitle\">\r\n\t\t\t\t<h3 class=\"h6 mb-2\" id=\"garravioCommandPaletteHelpTitle\" tabindex=\"-1\">");
            Write(WebUiRes.UiKeyboardShortcuts_Manual);
            WriteLiteral("</h3>\r\n\t\t\t\t<dl>\r\n\t\t\t\t\t<div><dt><kbd>");
            Write(WebUiRes.UiShortcutControlKey_Manual);
            WriteLiteral("</kbd> <kbd>");
            Write(WebUiRes.UiShortcutKKey_Manual);
            WriteLiteral("</kbd></dt><dd>");
            Write(WebUiRes.UiOpenCommandPaletteShortcut_Manual);
            WriteLiteral("</dd></div>\r\n\t\t\t\t\t<div><dt><kbd>");
            Write(WebUiRes.UiShortcutControlKey_Manual);
            WriteLiteral("</kbd> <kbd>/</kbd></dt><dd>");
            Write(WebUiRes.UiOpenShortcutHelp_Manual);
            WriteLiteral("</dd></div>\r\n\t\t\t\t\t<div><dt><kbd>↑</kbd> <kbd>↓</kbd></dt><dd>");
            Write(WebUiRes.UiNavigateCommands_Manual);
            WriteLiteral("</dd></div>\r\n\t\t\t\t\t<div><dt><kbd>");
            Write(WebUiRes.UiShortcutEnterKey_Manual);
            WriteLiteral("</kbd></dt><dd>");
            Write(WebUiRes.UiOpenSelectedCommand_Manual);
            WriteLiteral("</dd></div>\r\n\t\t\t\t\t<div><dt><kbd>");
            Write(WebUiRes.UiShortcutEscapeKey_Manual);
            WriteLiteral("</kbd></dt><dd>");
            Write(WebUiRes.UiCloseCommandPalette_Manual);
            WriteLiteral("</dd></div>\r\n\t\t\t\t</dl>\r\n");

            if (model.ShowProjectSearchShortcut)
            {
                WriteLiteral("\t\t\t\t\t<p class=\"small text-body-secondary mb-0\">");
                Write(WebUiRes.UiExistingProjectSearchShortcut_Manual);
                WriteLiteral("</p>\r\n");
            }

            WriteLiteral("\t\t\t</section>\r\n\r\n\t\t\t<footer class=\"garravio-command-palette-footer\" aria-hidden=\"true\">\r\n\t\t\t\t<span><kbd>↑</kbd><kbd>↓</kbd> ");
            Write(WebUiRes.UiNavigateCommands_Manual);
            WriteLiteral("</span>\r\n\t\t\t\t<span><kbd>");
            Write(WebUiRes.UiShortcutEnterKey_Manual);
            WriteLiteral("</kbd> ");
            Write(WebUiRes.UiOpenSelectedCommand_Manual);
            WriteLiteral("</span>\r\n\t\t\t\t<span><kbd>");
            Write(WebUiRes.UiShortcutEscapeKey_Manual);
            WriteLiteral("</kbd> ");
            Write(WebUiRes.UiCloseCommandPalette_Manual);
            WriteLiteral("</span>\r\n\t\t\t</footer>\r\n\t\t</div>\r\n\t</dialog>\r\n</div>\r\n");

            return Task.CompletedTask;
        }

        private void WriteSingleValueAttribute(string name, string prefix, int prefixOffset, int suffixOffset, object value)
        {
            var valueOffset = prefixOffset + prefix.Length;

            BeginWriteAttribute(name, prefix, prefixOffset, "\"", suffixOffset, 1);
            WriteAttributeValue("", valueOffset, value, valueOffset, suffixOffset - valueOffset, false);
            EndWriteAttribute();
        }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<WebCommandPaletteViewModel> Html { get; private set; }
    }

    [RazorSourceChecksum(@"Sha256", @"b35a9aba3d4d931cd1b7d7a66da745565600b84226bec565b18d9e0ba032a99f", @"/Views/Shared/_DevExtremeLocalization.cshtml")]
    [RazorSourceChecksum(@"Sha256", @"bb080dd797e0ac09cd326c44357c7df6d8724acee6cd8cf6d99c899e13548a19", @"/Views/_ViewImports.cshtml")]
    [RazorCompiledItemMetadata("Identifier", "/Views/Shared/_DevExtremeLocalization.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    internal sealed class Views_Shared__DevExtremeLocalization : RazorPage<object>
    {
        private readonly TagHelperRunner tagHelperRunner = new TagHelperRunner();
        private TagHelperExecutionContext executionContext;
        private TagHelperScopeManager scopeManager;
        private Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper urlResolutionTagHelper;
        private Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper scriptTagHelper;

        private TagHelperScopeManager ScopeManager
        {
            get
            {
                if (scopeManager == null)
                {
                    scopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }

                return scopeManager;
            }
        }

        public override async Task ExecuteAsync()
        {
            var languageName = LanguageHelper.GetDevExtremeResourceLanguage(CultureInfo.CurrentUICulture);

            executionContext = ScopeManager.Begin(
                "script",
                TagMode.StartTagAndEndTag,
                "b35a9aba3d4d931cd1b7d7a66da745565600b84226bec565b18d9e0ba032a99f4129",
                () => Task.CompletedTask);

            urlResolutionTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper>();
            executionContext.Add(urlResolutionTagHelper);
            scriptTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            executionContext.Add(scriptTagHelper);

            BeginWriteTagHelperAttribute();
            WriteLiteral("~/lib/devextreme/js/localization/dx.messages.");
            WriteLiteral(languageName);
            WriteLiteral(".js");
            scriptTagHelper.Src = EndWriteTagHelperAttribute();
            executionContext.AddTagHelperAttribute("src", scriptTagHelper.Src, HtmlAttributeValueStyle.DoubleQuotes);

            scriptTagHelper.AppendVersion = true;
            executionContext.AddTagHelperAttribute("asp-append-version", scriptTagHelper.AppendVersion, HtmlAttributeValueStyle.DoubleQuotes);

            await tagHelperRunner.RunAsync(executionContext);

            if (!executionContext.Output.IsContentModified)
            {
                await executionContext.SetOutputContentAsync();
            }

            Write(executionContext.Output);
            executionContext = ScopeManager.End();
            WriteLiteral("\r\n");
        }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<object> Html { get; private set; }
    }
}
