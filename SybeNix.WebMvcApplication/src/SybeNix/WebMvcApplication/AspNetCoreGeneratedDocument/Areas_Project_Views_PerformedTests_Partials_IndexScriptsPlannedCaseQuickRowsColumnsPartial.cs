/*
 * Writes a fixed block of client-side JavaScript that builds the columns and cell editors for the
 * planned-case quick-rows grid. createPerformedTestsPlannedCaseQuickRowsColumns maps each input
 * field to one grid column, choosing a data type, lookup or custom templates from the field type.
 * It then appends a delete-button column and a hidden column.
 * getPerformedTestsPlannedCaseQuickDefaultValue supplies new-row values. The hyperlink helpers
 * share one flow: read the raw cell value, turn it into an href, and keep an open-link button's
 * href, disabled state and accessibility attributes in step while a cell is viewed or edited.
 * These functions read page-level names such as performedTestsQuickFieldType and
 * performedTestsOpenText only when they are called.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsColumnsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsPlannedCaseQuickRowsColumnsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

    /// <summary>
    /// Although the page is typed to PerformedTestsIndexViewModel, ExecuteAsync writes only literal
    /// text and reads no model value, so every model produces the same script.
    /// </summary>
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsColumnsPartial : RazorPage<PerformedTestsIndexViewModel>
    {
        /// <summary>
        /// Writes two literal chunks in order and finishes synchronously. The script text goes to
        /// the response exactly as written, so any change to the JavaScript is a change to this
        /// string.
        /// </summary>
        public override Task ExecuteAsync()
        {
            // The leading line break separates the script from whatever output was written before
            // this page.
            WriteLiteral("\r\n");
            WriteLiteral(@"
		function createPerformedTestsPlannedCaseQuickRowsColumns(inputFields, canEditQuickRows) {
			const columns = inputFields.map(function (field) {
				const column = {
					dataField: field.StableNameForGrid,
					caption: field.Name || '',
					allowEditing: canEditQuickRows
				};

				switch (field.FieldType) {
					case performedTestsQuickFieldType.numericIntegerUpDown:
						column.dataType = 'number';
						break;
					case performedTestsQuickFieldType.datePicker:
						column.dataType = 'date';
						break;
					case performedTestsQuickFieldType.checkBox:
						column.dataType = 'boolean';
						break;
					case performedTestsQuickFieldType.textBoxMultiLine:
						column.cellTemplate = function (container, cellInfo) {
							$('<div>').css('white-space', 'pre-wrap').text(cellInfo.value || '').appendTo(container);
						};
						column.editCellTemplate = function (cellElement, cellInfo) {
							$('<div>').dxTextArea({
								value: cellInfo.value || '',
								minHeight: 90,
								autoResizeEnabled: true,
								valueChangeEvent: 'keyup',
								inputAttr: { 'aria-label': field.Name || '' },
								onValueChanged: function (e) {
									cellInfo.setValue(e.value);
								}
							}).appendTo(cellElement);
						};
						break;
					case performedTestsQuickFieldType.dropDownList:
						column.lookup = {
							dataSource: field.DropDownItems || []
						};
						column.editCellTemplate = function (cellElement, cellInfo) {
							$('<div>').dxSelectBox({
								value: cellInfo.value || null,
								dataSource: field.DropDownItems || [],
								acceptCustomValue: field.TextEnterable === true,
								searchEnabled: true,
								showClearButton: true,
								inputAttr: { 'aria-label': field.Name || '' },
								onValueChanged: function (e) {
									cellInfo.setValue(e.value || '');
								},
								onCustomItemCreating: function (e) {
									e.customItem = e.text;
								}
							}).appendTo(cellElement);
						};
						break;
					case performedTestsQuickFieldType.editableHyperLink:
						column.cellTemplate = performedTestsQuickEditableHyperLinkCellTemplate;
						column.editCellTemplate = performedTestsQuickEditableHyperLinkEditCellTemplate;
						break;
					default:
						column.dataType = 'string';
						break;
				}

				return column;
			});

			columns.push({
				type: 'buttons',
				width: 70,
				buttons: ['delete'],
				visible: canEditQuickRows
			});

			columns.push({
				dataField: performedTestsQuickRowsHiddenColumnName,
				visible: false
			});

			return columns;
		}

		function getPerformedTestsPlannedCaseQuickDefaultValue(field) {
			const value = field.DefaultValueExpanded || field.DefaultValue || '';

			switch (field.FieldType) {
				case performedTestsQuickFieldType.numericIntegerUpDown:
					return value.length > 0 ? Number(value) : 0;
				case performedTestsQuickFieldType.datePicker:
					return value.length > 0 ? value : null;
				case performedTestsQuickFieldType.checkBox:
					return value === true || String(value).toLowerCase() === 'true' || String(value) === '1';
				default:
					return value;
			}
		}

		function performedTestsQuickEditableHyperLinkGetRawValue(cellInfo) {
			if (cellInfo?.value !== undefined && cellInfo.value !== null) {
				return String(cellInfo.value);
			}

			if (cellInfo?.data && cellInfo.column?.dataField) {
				const dataValue = cellInfo.data[cellInfo.column.dataField];
				if (dataValue !== undefined && dataValue !== null) {
					return String(dataValue);
				}
			}

			return '';
		}

		function performedTestsQuickEditableHyperLinkMakeUrl(value) {
			if (value === null || value === undefined) return '';

			value = String(value).trim();
			if (!value) return '';

			const lowerValue = value.toLowerCase();
			if (lowerValue.startsWith('http://') || lowerValue.startsWith('https://')) return value;
			if (lowerValue.startsWith('www.')) return `http://${value}`;

			return `http://${value}`;
		}

		function performedTestsQuickEditableHyperLinkSyncLink(link, rawValue) {
			const $link = $(link);
			const href = performedTestsQuickEditableHyperLinkMakeUrl(rawValue);
			const canOpen = href.length > 0;

			if (canOpen) {
				$link.attr('href', href);
			} else {
				$link.removeAttr('href');
			}

			$link.attr('title', performedTestsOpenText);
			$link.attr('aria-label', performedTestsOpenText);
			$link.attr('aria-disabled', canOpen ? 'false' : 'true');
			$link.attr('tabindex', canOpen ? '0' : '-1');
			$link.toggleClass('disabled', !canOpen);

			return canOpen;
		}

		function performedTestsQuickEditableHyperLinkCreateOpenLink(rawValue) {
			const link = $('<a>')
				.addClass('btn btn-outline-secondary quick-editable-hyperlink-open-link')
				.attr('target', '_blank')
				.attr('rel', 'noopener noreferrer')
				.attr('title', performedTestsOpenText)
				.attr('aria-label', performedTestsOpenText);

			$('<i>')
				.addClass('bi bi-box-arrow-up-right')
				.attr('aria-hidden', 'true')
				.appendTo(link);

			performedTestsQuickEditableHyperLinkSyncLink(link, rawValue);

			return link;
		}

		function performedTestsQuickEditableHyperLinkCellTemplate(container, cellInfo) {
			const rawValue = performedTestsQuickEditableHyperLinkGetRawValue(cellInfo);
			const cell = $('<div>').addClass('quick-editable-hyperlink-cell');

			$('<span>')
				.addClass('quick-editable-hyperlink-cell-text')
				.text(rawValue)
				.appendTo(cell);

			const link = performedTestsQuickEditableHyperLinkCreateOpenLink(rawValue)
				.on('click', function (event) {
					event.stopPropagation();
					if (!performedTestsQuickEditableHyperLinkSyncLink(
						link,
						performedTestsQuickEditableHyperLinkGetRawValue(cellInfo))) {
						event.preventDefault();
					}
				});

			cell.append(link);
			$(container).append(cell);
		}

		function performedTestsQuickEditableHyperLinkEditCellTemplate(cellElement, cellInfo) {
			const rawValue = performedTestsQuickEditableHyperLinkGetRawValue(cellInfo);
			const editorCell = $('<div>').addClass('quick-editable-hyperlink-editor-cell');
			const editorHost = $('<div>').addClass('quick-editable-hyperlink-editor-host').appendTo(editorCell);
			const link = performedTestsQuickEditableHyperLinkCreateOpenLink(rawValue)
				.on('click', function (event) {
					event.stopPropagation();

					const editorElement = editorHost.find('.quick-editable-hyperlink-editor');
					const textBox = editorElement.length > 0 ? editorElement.dxTextBox('instance') : null;
					const currentValue = textBox ? textBox.option('value') : performedTestsQuickEditableHyperLinkGetRawValue(cellInfo);
					if (!performedTestsQuickEditableHyperLinkSyncLink(link, currentValue)) {
						event.preventDefault();
					}
				});

			editorCell.append(link);

			$('<div>')
				.addClass('quick-editable-hyperlink-editor')
				.appendTo(editorHost)
				.dxTextBox({
					value: rawValue,
					valueChangeEvent: 'input change',
					stylingMode: 'outlined',
					inputAttr: { 'aria-label': cellInfo?.column?.caption || performedTestsOpenText },
					onContentReady: function (e) {
						performedTestsQuickEditableHyperLinkSyncLink(link, e.component.option('value'));
					},
					onValueChanged: function (e) {
						if (typeof cellInfo?.setValue === 'function') {
							cellInfo.setValue(e.value);
						}

						performedTestsQuickEditableHyperLinkSyncLink(link, e.value);
					}
				});

			$(cellElement).empty().append(editorCell);
		}

		function performedTestsPlannedCaseQuickRowsAddButton_Click() {
			const grid = $('#PerformedTestsPlannedCaseQuickRowsGrid').dxDataGrid('instance');
			if (!grid || !performedTestsCanEditPlannedCaseQuickRows()) return;

			grid.addRow();
			performedTestsUpdatePlannedCaseQuickRowsActionButtons();
		}

		function performedTestsPlannedCaseQuickRowsDeleteButton_Click() {
			performedTestsDeletePlannedCaseQuickRowsFocusedRow();
		}

		function performedTestsPlannedCaseQuickRowsMoveUpButton_Click() {
			performedTestsMovePlannedCaseQuickRowsFocusedRow(true);
		}

		function performedTestsPlannedCaseQuickRowsMoveDownButton_Click() {
			performedTestsMovePlannedCaseQuickRowsFocusedRow(false);
		}
");
            // Returns an already completed task because nothing is awaited, so an awaiting caller
            // continues at once.
            return Task.CompletedTask;
        }

        /// <summary>
        /// [RazorInject] makes the view activator assign this property when the page is activated;
        /// the private setter keeps page code from replacing it. It serves policy-based
        /// authorization checks.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        /// <summary>
        /// Assigned by activation. It builds ModelExpression instances from lambdas over
        /// PerformedTestsIndexViewModel, which tag helpers use to bind to model members.
        /// </summary>
        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        /// <summary>
        /// Assigned by activation. It generates action and route URLs relative to the current
        /// request.
        /// </summary>
        [RazorInject]
        public IUrlHelper Url { get; private set; }

        /// <summary>
        /// Assigned by activation. It invokes view components by name or type from inside the page.
        /// </summary>
        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        /// <summary>
        /// Assigned by activation. It serializes values to JSON for embedding in the rendered
        /// output.
        /// </summary>
        [RazorInject]
        public IJsonHelper Json { get; private set; }

        /// <summary>
        /// Assigned by activation. It is an HTML helper typed to the page's model, so
        /// expression-based helpers resolve members of PerformedTestsIndexViewModel.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<PerformedTestsIndexViewModel> Html { get; private set; }
    }
}
