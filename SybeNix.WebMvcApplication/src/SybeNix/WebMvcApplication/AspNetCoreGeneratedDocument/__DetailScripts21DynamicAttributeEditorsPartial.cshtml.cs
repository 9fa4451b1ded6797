/*
 * Renders a partial view for the test library detail page whose output is a JavaScript block that
 * builds DevExtreme editors for dynamic attributes. ExecuteAsync writes the script as literal text
 * in two pieces. Between them it runs the option tag helper, so an option element lands inside a
 * jQuery `$('...')` call used for text suggestions. The tag helper fields hold the per-render
 * state this one tag needs: a runner, a lazily created scope manager and the current execution
 * context. The injected helper properties carry RazorInject and are assigned before the page
 * renders.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestLibrary_Partials_DetailScripts21DynamicAttributeEditorsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestLibrary/Partials/DetailScripts21DynamicAttributeEditorsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Identity;
    using SybeNix.WebMvcApplication;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
    using DevExtreme.AspNet.Mvc;
    using DevExtreme.AspNet.Mvc.Builders;

    // Pairs the view and its imports file with SHA-256 checksums of their sources, identified by
    // path.
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"95683a8590a2295717e8041ef92111108c64ce008ac563614d9e9b2c6a6c2517", @"/Areas/Project/Views/TestLibrary/Partials/DetailScripts21DynamicAttributeEditorsPartial.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    #nullable restore
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/TestLibrary/Partials/DetailScripts21DynamicAttributeEditorsPartial.cshtml")]
    #nullable disable
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_TestLibrary_Partials_DetailScripts21DynamicAttributeEditorsPartial : Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary.TestLibraryDetailViewModel>
    {
        /// <summary>
        /// Holds the context of the tag being processed. Begin at the option tag assigns it and End
        /// swaps it back, so it only refers to the option tag between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner instance processes every tag helper added to the current context during this
        /// render.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the scope manager; it stays null until the getter below first runs.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Created on first use and bound to this page's Start/EndTagHelperWritingScope
                // methods, so any tag content is buffered through the page's own writer stack.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Reassigned to a fresh instance each time the option tag is rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// The three writes must stay in this order. The first literal stops mid-expression at
        /// `$('`, the option tag output follows, and the second literal resumes with
        /// `').attr('value', item)`. A single quote or raw line break in the tag output would end
        /// the JavaScript string early.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Both entry points call the shared builder and differ only in the globals, DOM id
            // prefixes and enter handler they pass; readOnly is the negation of the matching
            // can-edit flag. The builder clears the editors map first, so a re-run drops stale
            // entries, and it leaves the map empty when attributes is not a non-empty array. For
            // ID 7 in the main set the host is #TestLibraryDynamicAttribute_7 and the input id is
            // TestLibraryDynamicAttributeInput_7. Hosts missing from the page are skipped.
            WriteLiteral(@"
		function initializeTestLibraryDetailDynamicAttributes() {
			initializeTestLibraryDetailDynamicAttributeEditors(
				testLibraryDetailDynamicAttributes,
				testLibraryDetailDynamicAttributeEditors,
				'TestLibraryDynamicAttribute',
				'TestLibraryDynamicAttributeInput',
				!testLibraryDetailCanEditDynamicAttributes,
				TestLibraryDetailDynamicAttributesSaveButton_Click);
		}

		function initializeTestLibraryDetailVariantDynamicAttributes() {
			initializeTestLibraryDetailDynamicAttributeEditors(
				testLibraryDetailVariantDynamicAttributes,
				testLibraryDetailVariantDynamicAttributeEditors,
				'TestLibraryVariantDynamicAttribute',
				'TestLibraryVariantDynamicAttributeInput',
				!testLibraryDetailCanEditVariantDynamicAttributes,
				TestLibraryDetailVariantDynamicAttributesSaveButton_Click);
		}

		function initializeTestLibraryDetailDynamicAttributeEditors(attributes, editors, hostPrefix, inputPrefix, readOnly, enterKeyHandler) {
			editors.clear();
			if (!Array.isArray(attributes) || attributes.length === 0) return;

			attributes.forEach(function (attribute) {
				const hostSelector = `#${hostPrefix}_${attribute.ID}`;
				const host = $(hostSelector);
				if (!host.length) return;

				host.empty();

				const inputAttr = {
					...testLibraryDetailPasswordManagerIgnoreAttributes,
					id: `${inputPrefix}_${attribute.ID}`,
					'aria-label': getTestLibraryDetailDynamicAttributeAccessibleLabel(attribute),
					'aria-required': attribute.IsRequired === true ? 'true' : 'false'
				};
				const value = attribute.Value || '';
				let editor = null;
				let editorType = '';

				if (readOnly && isTestLibraryDetailKnownReadOnlyDynamicAttribute(attribute)) {
					renderTestLibraryDetailNonEditableDynamicAttribute(host, attribute);
					return;
				}

				switch (attribute.TypeString) {
					case 'TextBoxSingleLine':
						if (Array.isArray(attribute.TextSuggestions) && attribute.TextSuggestions.length > 0) {
							const historyListId = `${inputPrefix}_${attribute.ID}_history`;
							inputAttr.list = historyListId;
							const historyList = $('<datalist>').attr('id', historyListId);
							attribute.TextSuggestions.forEach(function (item) {
								$('");
            // Opens a self-closing option tag scope; the empty lambda means the tag has no child
            // content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "95683a8590a2295717e8041ef92111108c64ce008ac563614d9e9b2c6a6c251710776", async() => {
            }
            );
            // The helper is created through the page so it gets the current view context, then
            // registered on the context the runner will process.
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When the helper left its content untouched, SetOutputContentAsync runs the child
            // content delegate to fill it, which here yields nothing.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // The option tag's final markup is written between the two script literals.
            Write(__tagHelperExecutionContext.Output);
            // End pops this scope and returns the enclosing context, so the field no longer points
            // at the finished option tag.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Each suggestion becomes an option whose value is the item, and the input's list
            // attribute names the datalist, e.g. TestLibraryDynamicAttributeInput_7_history. For
            // number and drop-down editors an empty value becomes null, so '' shows blank and '42'
            // becomes 42. Only widget cases set editor; the hyperlink, button, menu and read-only
            // renderers leave it null and get no change handler, validator or map entry. Every
            // required editor except check boxes gets a required rule. Text areas and the HTML
            // editor bypass the enter wrapper, which sets onEnterKey only when editable with a
            // function handler and returns the same mutated object.
            WriteLiteral(@"').attr('value', item).appendTo(historyList);
							});
							host.append(historyList);
						}
						host.dxTextBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							value,
							readOnly,
							inputAttr,
							valueChangeEvent: 'keyup'
						}, readOnly, enterKeyHandler));
						editor = host.dxTextBox('instance');
						editorType = 'dxTextBox';
						break;
					case 'EditableHyperLink':
					{
						const editableHyperLink = renderTestLibraryDetailDynamicAttributeEditableHyperLink(
							host,
							value,
							readOnly,
							inputAttr,
							enterKeyHandler);

						editor = editableHyperLink.editor;
						editorType = editableHyperLink.editorType;
						break;
					}
					case 'TextBoxSingleLinePassword':
						host.dxTextBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							value,
							mode: 'password',
							readOnly,
							inputAttr,
							valueChangeEvent: 'keyup'
						}, readOnly, enterKeyHandler));
						editor = host.dxTextBox('instance');
						editorType = 'dxTextBox';
						break;
					case 'TextBoxMultiLine':
						host.dxTextArea({
							value,
							readOnly,
							minHeight: getTestLibraryDetailDynamicAttributeEditorHeight(attribute, 24, 96),
							autoResizeEnabled: true,
							inputAttr,
							valueChangeEvent: 'keyup'
						});
						editor = host.dxTextArea('instance');
						editorType = 'dxTextArea';
						break;
					case 'NumericIntegerUpDown':
						host.dxNumberBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							value: value.length > 0 ? Number(value) : null,
							readOnly,
							min: attribute.MinValue,
							max: attribute.MaxValue,
							showSpinButtons: true,
							inputAttr
						}, readOnly, enterKeyHandler));
						editor = host.dxNumberBox('instance');
						editorType = 'dxNumberBox';
						break;
					case 'DatePicker':
						host.dxDateBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							value: parseTestLibraryDetailDate(value),
							type: 'date',
							readOnly,
							displayFormat: 'shortDate',
							inputAttr
						}, readOnly, enterKeyHandler));
						editor = host.dxDateBox('instance');
						editorType = 'dxDateBox';
						break;
					case 'CheckBox':
						host.dxCheckBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							value: parseTestLibraryDetailBoolean(value),
							readOnly,
							text: attribute.LabelText || attribute.Key || ''
						}, readOnly, enterKeyHandler));
						editor = host.dxCheckBox('instance');
						editorType = 'dxCheckBox';
						break;
					case 'DropDownList':
						host.dxSelectBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							dataSource: attribute.DropDownItems || [],
							value: value.length > 0 ? value : null,
							readOnly,
							searchEnabled: true,
							showClearButton: true,
							acceptCustomValue: attribute.TextEnterable === true,
							onCustomItemCreating: function (event) {
								event.customItem = event.text;
							},
							inputAttr
						}, readOnly, enterKeyHandler));
						editor = host.dxSelectBox('instance');
						editorType = 'dxSelectBox';
						break;
					case 'MultiSelectDropDownList':
						host.dxTagBox(applyTestLibraryDetailDynamicAttributeEnterKeyHandler({
							dataSource: attribute.DropDownItems || [],
							value: splitTestLibraryDetailMultiValue(value),
							readOnly,
							searchEnabled: true,
							showSelectionControls: true,
							applyValueMode: 'useButtons',
							inputAttr
						}, readOnly, enterKeyHandler));
						editor = host.dxTagBox('instance');
						editorType = 'dxTagBox';
						break;
					case 'SimpleHtmlWysiwygEditor':
						host.dxHtmlEditor({
							value,
							height: getTestLibraryDetailDynamicAttributeEditorHeight(attribute, 160, 180),
							readOnly,
							inputAttr,
							imageUpload: createTestLibraryDetailHtmlEditorImageUploadOptions(),
							toolbar: createTestLibraryDetailDynamicAttributeHtmlEditorToolbarOptions(hostSelector, !readOnly)
						});
						editor = host.dxHtmlEditor('instance');
						editorType = 'dxHtmlEditor';
						break;
					case 'HyperLink':
						renderTestLibraryDetailDynamicAttributeHyperLink(host, attribute, readOnly);
						break;
					case 'Button':
						renderTestLibraryDetailDynamicAttributeButton(host, attribute, readOnly);
						break;
					case 'Menu':
						renderTestLibraryDetailDynamicAttributeMenu(host, attribute, readOnly);
						break;
					case 'ReadOnlyTextBoxSingleLineSqlSource':
						renderTestLibraryDetailPlainReadOnlyDynamicAttribute(host, attribute);
						break;
					default:
						renderTestLibraryDetailReadOnlyDynamicAttribute(host, attribute);
						break;
				}

				if (editor) {
					attachTestLibraryDetailChangeHandler(editor);
					let validator = null;
					if (attribute.IsRequired === true && editorType !== 'dxCheckBox') {
						host.dxValidator({
							validationRules: [{
								type: 'required',
								message: `${testLibraryDetailRequireFieldMessage}: ${getTestLibraryDetailDynamicAttributeAccessibleLabel(attribute)}`
							}]
						});
						validator = host.dxValidator('instance');
					}

					editors.set(attribute.ID, { editor, editorType, validator });
				}
			});
		}

		function applyTestLibraryDetailDynamicAttributeEnterKeyHandler(options, readOnly, enterKeyHandler) {
			if (!readOnly && typeof enterKeyHandler === 'function') {
				options.onEnterKey = enterKeyHandler;
			}

			return options;
		}
");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Each RazorInject property is assigned when the page is activated; default! only silences
        /// the nullable warning until then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAuthorizationService AuthorizationService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// HTML helper typed to the page model, TestLibraryDetailViewModel.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary.TestLibraryDetailViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
