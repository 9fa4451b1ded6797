/*
 * Renders a partial view whose only output is a block of client-side script: a helper that drops
 * attribute entries lacking an ID, and a routine that builds one editor widget per dynamic
 * attribute inside a host element and records each one in a caller-supplied map. ExecuteAsync
 * writes the script as literal text. The single `<option>` element inside it goes through the
 * option tag helper, which uses a lazily created scope manager and a shared execution context. The
 * page model type is declared but never read here, and none of the injected helpers are used.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsInformationDynamicAttributesEditorsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributesEditorsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor.TagHelpers;
    #nullable restore
    #line default
    #line hidden
    using global::Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
    // The SHA-256 checksums tie this class to the partial view source and to the area's
    // `_ViewImports.cshtml`, so the Razor hosting layer can tell whether either file has changed
    // since this class was built.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"07cd6c1efb6d8c99d3bda99fcaeb712d5ae362bb5e86f3ab6832dbb9e554b38c", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributesEditorsPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributes" +
        "EditorsPartial.cshtml")]
    #nullable restore
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsInformationDynamicAttributesEditorsPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel>
    {
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Holds the tag helper context between the scope manager's Begin and End calls. Only the
        /// `&lt;option&gt;` element below uses it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access so that pages which never reach a tag helper do not allocate a
        /// scope manager. The scope manager needs this page's Start/EndTagHelperWritingScope
        /// methods, so it has to be bound to this instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Reassigned by CreateTagHelper each time the `&lt;option&gt;` element is rendered, so no
        /// state carries over between renders.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the script text in order. The literal chunks split the script at arbitrary
        /// points, even mid-word, so they only form valid script when they are concatenated exactly
        /// as emitted.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
                // The normalizer turns any non-array into [] and drops entries whose ID is falsy,
                // so an ID of 0 is skipped. The initializer does nothing when editors is falsy,
                // but it clears the map before checking for attributes, so an empty list still
                // leaves the map empty. Host ids are built as prefix_ID: with hostPrefix "host"
                // and ID 7 the selector is "#host_7". Attributes with no matching element are
                // skipped silently. Each host is emptied before it is rebuilt, so running the
                // routine again does not stack widgets.
                WriteLiteral("\r\n\t\tfunction performedTestsNormalizeDynamicAttributes(attributes) {\r\n\t\t\treturn Array.isArray(attributes)\r\n\t\t\t\t? attributes.filter(function (attribute) { return attribute && attribute.ID; })\r\n\t\t\t\t: [];\r\n\t\t}\r\n\r\n\t\tfunction performedTestsInitializeDynamicAttributeEditors(attributes, editors, hostPrefix, inputPrefix, readOnly, onValueChanged, onEnterKey) {\r\n\t\t\tif (!editors) return;\r\n\t\t\teditors.clear();\r\n\t\t\tconst dynamicAttributes = performedTestsNormalizeDynamicAttributes(attributes);\r\n\t\t\tif (dynamicAttributes.length <= 0) return;\r\n\r\n\t\t\tdynamicAttributes.forEach(function (attribute) {\r\n\t\t\t\tconst hostSelector = `#${hostPrefix}_${attribute.ID}`;\r\n\t\t\t\tconst host = $(hostSelector);\r\n\t\t\t\tif (host.length <= 0) return;\r\n\r\n\t\t\t\thost.empty();\r\n\t\t\t\tconst inputAttr = {\r\n\t\t\t\t\tid: `${inputPrefix}_${attribute.ID}`,\r\n\t\t\t\t\t'aria-label': performedTestsGetDynamicAttributeAccessibleLabel(attribute),\r\n\t\t\t\t\tautocomplete: 'off',\r\n\t\t\t\t\t'data-lpignore': 'true',\r\n\t\t\t\t\t'data-1p-ignore': 'true',\r\n\t\t\t\t\t'data-form-type': 'other'\r\n\t\t\t\t};\r\n\t\t\t\tc");
                // A read-only call on an attribute that
                // performedTestsIsKnownReadOnlyDynamicAttribute accepts returns before the switch,
                // so no editor is registered for it. applyChangeHandler adds onValueChanged only
                // when the caller passed a function. A missing Value becomes '', which the
                // conversions in later cases rely on.
                WriteLiteral(@"onst value = attribute.Value || '';
				const applyChangeHandler = function (options) {
					if (typeof onValueChanged === 'function') {
						options.onValueChanged = onValueChanged;
					}
					return options;
				};
				let editor = null;
				let editorType = '';

				if (readOnly && performedTestsIsKnownReadOnlyDynamicAttribute(attribute)) {
					performedTestsRenderNonEditableDynamicAttribute(host, attribute);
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
                // Starts a self-closing `<option>` scope with an empty body. Its rendered markup
                // lands between the quotes of the script's `$('...')` call.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", TagMode.SelfClosing, "07cd6c1efb6d8c99d3bda99fcaeb712d5ae362bb5e86f3ab6832dbb9e554b38c8413", async() => {
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // The scope's child content is copied into the output only when the option helper
                // has not already set content itself.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // End pops this scope and restores the previous context, so each Begin must be
                // paired with exactly one End.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                // For a single-line text box, a datalist of TextSuggestions is appended to the
                // host and linked through inputAttr.list before the widget is created. With
                // inputPrefix "in" and ID 7, the list id is "in_7_history". valueChangeEvent
                // 'keyup' reports a change on each key release rather than on blur.
                // EditableHyperLink hands control to a renderer that returns the editor and
                // editorType to record.
                WriteLiteral("').attr('value', item).appendTo(historyList);\r\n\t\t\t\t\t\t\t});\r\n\t\t\t\t\t\t\thost.append(historyList);\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t\thost.dxTextBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({\r\n\t\t\t\t\t\t\tvalue,\r\n\t\t\t\t\t\t\treadOnly,\r\n\t\t\t\t\t\t\tinputAttr,\r\n\t\t\t\t\t\t\tvalueChangeEvent: 'keyup'\r\n\t\t\t\t\t\t}), readOnly, onEnterKey));\r\n\t\t\t\t\t\teditor = host.dxTextBox('instance');\r\n\t\t\t\t\t\teditorType = 'dxTextBox';\r\n\t\t\t\t\t\tbreak;\r\n\t\t\t\t\tcase 'EditableHyperLink':\r\n\t\t\t\t\t{\r\n\t\t\t\t\t\tconst editableHyperLink = performedTestsRenderDynamicAttributeEditableHyperLink(\r\n\t\t\t\t\t\t\thost,\r\n\t\t\t\t\t\t\tvalue,\r\n\t\t\t\t\t\t\treadOnly,\r\n\t\t\t\t\t\t\tinputAttr,\r\n\t\t\t\t\t\t\tapplyChangeHandler,\r\n\t\t\t\t\t\t\tonEnterKey);\r\n\r\n\t\t\t\t\t\teditor = editableHyperLink.editor;\r\n\t\t\t\t\t\teditorType = editableHyperLink.editorType;\r\n\t\t\t\t\t\tbreak;\r\n\t\t\t\t\t}\r\n\t\t\t\t\tcase 'TextBoxSingleLinePassword':\r\n\t\t\t\t\t\thost.dxTextBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({\r\n\t\t\t\t\t\t\tvalue,\r\n\t\t\t\t\t\t\tmode: 'password',\r\n\t\t\t\t\t\t\treadOnly,\r\n\t\t\t\t\t\t\tinputAttr,\r\n\t\t\t\t\t\t\tvalueChangeEvent: 'keyup'\r\n\t\t\t\t\t\t}), r");
                // The multi-line editor gets neither the Enter handler nor a fixed height. Its
                // minimum height comes from performedTestsGetDynamicAttributeEditorHeight with 24
                // and 96 as arguments. The numeric conversion maps '' to null, '12' to 12 and
                // 'abc' to null because Number('abc') is NaN. MinValue and MaxValue are passed
                // through unchanged.
                WriteLiteral(@"eadOnly, onEnterKey));
						editor = host.dxTextBox('instance');
						editorType = 'dxTextBox';
						break;
					case 'TextBoxMultiLine':
						host.dxTextArea(applyChangeHandler({
							value,
							readOnly,
							minHeight: performedTestsGetDynamicAttributeEditorHeight(attribute, 24, 96),
							autoResizeEnabled: true,
							inputAttr,
							valueChangeEvent: 'keyup'
						}));
						editor = host.dxTextArea('instance');
						editorType = 'dxTextArea';
						break;
					case 'NumericIntegerUpDown':
						host.dxNumberBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({
							value: value.length > 0 && !Number.isNaN(Number(value)) ? Number(value) : null,
							readOnly,
							min: attribute.MinValue,
							max: attribute.MaxValue,
							showSpinButtons: true,
							inputAttr
						}), readOnly, onEnterKey));
						editor = host.dxNumberBox('instance');
						editorType = 'dxNumberBox';
						break;
					case 'DatePicker':
						host.dxDateB");
                // The date string is parsed by performedTestsParseDynamicAttributeDate and shown
                // with the 'shortDate' format. The check box label falls back from LabelText to
                // Key, then to ''.
                WriteLiteral(@"ox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({
							value: performedTestsParseDynamicAttributeDate(value),
							type: 'date',
							readOnly,
							displayFormat: 'shortDate',
							inputAttr
						}), readOnly, onEnterKey));
						editor = host.dxDateBox('instance');
						editorType = 'dxDateBox';
						break;
					case 'CheckBox':
						host.dxCheckBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({
							value: performedTestsParseDynamicAttributeBoolean(value),
							readOnly,
							text: attribute.LabelText || attribute.Key || ''
						}), readOnly, onEnterKey));
						editor = host.dxCheckBox('instance');
						editorType = 'dxCheckBox';
						break;
					case 'DropDownList':
						host.dxSelectBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({
							dataSource: attribute.DropDownItems || [],
							value: value.length > 0 ? value : null,
							readOnly,
							searchEnabled: true,
							sh");
                // A drop-down accepts typed text only when TextEnterable is exactly true. When it
                // does, onCustomItemCreating makes the raw text the new item. An empty value
                // becomes null so nothing is preselected. The multi-select splits the stored
                // string into an array, and with 'useButtons' a selection is applied only when the
                // user confirms it.
                WriteLiteral(@"owClearButton: true,
							acceptCustomValue: attribute.TextEnterable === true,
							onCustomItemCreating: function (event) {
								event.customItem = event.text;
							},
							inputAttr
						}), readOnly, onEnterKey));
						editor = host.dxSelectBox('instance');
						editorType = 'dxSelectBox';
						break;
					case 'MultiSelectDropDownList':
						host.dxTagBox(applyPerformedTestsDynamicAttributeEnterKeyHandler(applyChangeHandler({
							dataSource: attribute.DropDownItems || [],
							value: performedTestsSplitDynamicAttributeMultiValue(value),
							readOnly,
							searchEnabled: true,
							showSelectionControls: true,
							applyValueMode: 'useButtons',
							inputAttr
						}), readOnly, onEnterKey));
						editor = host.dxTagBox('instance');
						editorType = 'dxTagBox';
						break;
					case 'SimpleHtmlWysiwygEditor':
						host.dxHtmlEditor(applyChangeHandler({
							value,
							height: performedTestsGetDynamicAttributeEditorHeight(attribute, 160, 18");
                // The HTML editor, like the multi-line box, is never wrapped by the Enter handler,
                // so onEnterKey never fires for it. Its toolbar is built with the host selector
                // and an editable flag of !readOnly. HyperLink, Button, Menu, the SQL-source
                // read-only type and any unrecognized TypeString leave editor null, so they are
                // rendered but never added to the map.
                WriteLiteral(@"0),
							readOnly,
							inputAttr,
							imageUpload: createPerformedTestsHtmlEditorImageUploadOptions(),
							toolbar: createPerformedTestsDynamicAttributeHtmlEditorToolbarOptions(hostSelector, !readOnly)
						}));
						editor = host.dxHtmlEditor('instance');
						editorType = 'dxHtmlEditor';
						break;
					case 'HyperLink':
						performedTestsRenderDynamicAttributeHyperLink(host, attribute, readOnly);
						break;
					case 'Button':
						performedTestsRenderDynamicAttributeButton(host, attribute, readOnly);
						break;
					case 'Menu':
						performedTestsRenderDynamicAttributeMenu(host, attribute, readOnly);
						break;
					case 'ReadOnlyTextBoxSingleLineSqlSource':
						performedTestsRenderPlainReadOnlyDynamicAttribute(host, attribute);
						break;
					default:
						performedTestsRenderReadOnlyDynamicAttribute(host, attribute);
						break;
				}

				if (editor) {
					editors.set(attribute.ID, { editor, editorType });
					performedTestsApplyPasswordMa");
                // The map entry, keyed by attribute ID, stores the widget instance and its type
                // name so callers can read values back. Password-manager ignore attributes are
                // applied only to hosts that received a widget. The Enter helper attaches
                // onEnterKey only when the editor is writable and a function was supplied. It
                // changes the options object in place and returns it so calls can be nested.
                WriteLiteral(@"nagerIgnoreAttributes(host[0]);
				}
			});
		}

		function applyPerformedTestsDynamicAttributeEnterKeyHandler(options, readOnly, onEnterKey) {
			if (!readOnly && typeof onEnterKey === 'function') {
				options.onEnterKey = onEnterKey;
			}

			return options;
		}
");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator assigns these properties before ExecuteAsync runs. The default!
        /// initializer only keeps the nullable-analysis warnings quiet until that assignment.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
