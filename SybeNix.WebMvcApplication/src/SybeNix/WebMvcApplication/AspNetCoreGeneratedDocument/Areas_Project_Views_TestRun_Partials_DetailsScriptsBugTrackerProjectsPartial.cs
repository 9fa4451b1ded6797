/*
 * Writes out a JavaScript block for a test run's details page that fills a bug tracker project
 * select box and suggests values for advanced setting cells in a grid. The script works through
 * page-level variables, among them the model with its CanEdit and Show flags, a busy flag, the
 * current project option list and a per-key suggestion cache. It treats a project id number box as
 * the source value that the select box mirrors. Loading projects saves pending grid edits before
 * posting, then rebuilds the options from the reply. Syncing the project selection clears the
 * suggestion cache, so values are fetched again.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestRun_Partials_DetailsScriptsBugTrackerProjectsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestRun/Partials/DetailsScriptsBugTrackerProjectsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Authorization;
    using global::Microsoft.AspNetCore.Mvc.Razor;
    using global::Microsoft.AspNetCore.Mvc.Razor.Internal;
    using global::Microsoft.AspNetCore.Razor.Hosting;

    /// <summary>
    /// Marks the page with its .cshtml path as the identifier, the same path that the
    /// assembly-level attribute above pairs with this type as an mvc.1.0.view item. The page
    /// derives from RazorPage&lt;object&gt;, so its model is untyped, and its body never reads it.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/TestRun/Partials/DetailsScriptsBugTrackerProjectsPartial.cshtml")]
    internal sealed class Areas_Project_Views_TestRun_Partials_DetailsScriptsBugTrackerProjectsPartial : RazorPage<object>
    {
        /// <summary>
        /// Set from the service container by the Razor view activator before ExecuteAsync runs,
        /// which is why a private setter is enough. Warning 1591 is turned off at the top, so
        /// public members like this one need no XML documentation comment.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        /// <summary>
        /// Emits the whole script through one WriteLiteral call with no awaits and no HTML
        /// encoding. In the script, project ids pass through Number(...) || 0, so missing, empty or
        /// non-numeric values become 0, the inherited entry. The option builders read the number
        /// box first and use the model's ProjectId only when no number box instance is found,
        /// because the ternary binds || 0 to that fallback alone. Grid editors are added only when
        /// isEditable is exactly true, and key autocompletion only for a non-empty supported-names
        /// array. If saving grid edits fails, the POST is skipped, but the always handler still
        /// clears the busy state.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // For example, projects [{ProjectId:'7'}, {projectId:7}, {ProjectId:-1}] with the
            // number box at 12 give 0 with the inherited label, then 7 named '7', then 12. The
            // duplicate and the negative id are skipped, and a current id absent from the list is
            // appended so the select box can still show it. A suggestion {Name:'Bug', Value:'1'}
            // normalizes to the text 'Bug (1)', and merging keeps the first entry per lowercased
            // Value. The cache holds an in-flight promise per key, so concurrent editors share one
            // request. Its result, or an empty list on failure, then replaces that entry until the
            // cache is cleared.
            WriteLiteral("""
			function createTestRunDetailsBugTrackerProjectOptions(projects) {
				const options = [{
					ProjectId: 0,
					ProjectName: `${testRunDetailsBugTrackerInheritedProjectLabel} (0)`
				}];

				(projects || []).forEach(function (project) {
					const projectId = Number(project.ProjectId || project.projectId) || 0;
					if (projectId <= 0 || options.some(function (option) { return option.ProjectId === projectId; })) return;

					options.push({
						ProjectId: projectId,
						ProjectName: project.ProjectName || project.projectName || projectId.toString()
					});
				});

				const numberBox = $('#TestRunDetailsBugTrackerProjectIdNumberBox').dxNumberBox('instance');
				const currentProjectId = Number(
					numberBox ? numberBox.option('value') : testRunDetailsBugTrackerModel?.ProjectId || 0) || 0;
				if (currentProjectId > 0 && !options.some(function (option) { return option.ProjectId === currentProjectId; })) {
					options.push({
						ProjectId: currentProjectId,
						ProjectName: currentProjectId.toString()
					});
				}

				return options;
			}

			function setTestRunDetailsBugTrackerProjectOptions(projects) {
				testRunDetailsBugTrackerProjectOptions = createTestRunDetailsBugTrackerProjectOptions(projects);
				const selectBox = $('#TestRunDetailsBugTrackerProjectIdSelectBox').dxSelectBox('instance');
				if (!selectBox) return;

				const numberBox = $('#TestRunDetailsBugTrackerProjectIdNumberBox').dxNumberBox('instance');
				const projectId = Number(numberBox ? numberBox.option('value') : testRunDetailsBugTrackerModel?.ProjectId || 0) || 0;
				selectBox.option({
					dataSource: testRunDetailsBugTrackerProjectOptions,
					value: projectId,
					readOnly: !(testRunDetailsBugTrackerModel && testRunDetailsBugTrackerModel.CanEdit === true)
				});
			}

			function syncTestRunDetailsBugTrackerProjectSelectValue(value) {
				testRunDetailsBugTrackerAdvancedSettingValueSuggestionCache = {};
				const selectBox = $('#TestRunDetailsBugTrackerProjectIdSelectBox').dxSelectBox('instance');
				if (!selectBox) return;

				const projectId = Number(value) || 0;
				if (!testRunDetailsBugTrackerProjectOptions.some(function (option) { return option.ProjectId === projectId; })) {
					setTestRunDetailsBugTrackerProjectOptions(testRunDetailsBugTrackerProjectOptions);
				}

				selectBox.option('value', projectId);
			}

			function loadTestRunDetailsBugTrackerProjects() {
				if (!testRunDetailsBugTrackerModel ||
				    testRunDetailsBugTrackerModel.CanEdit !== true ||
				    testRunDetailsBugTrackerIsBusy) return;

				const grid = $('#TestRunDetailsBugTrackerAdvancedSettingsGrid').dxDataGrid('instance');
				const button = $('#TestRunDetailsBugTrackerLoadProjectsButton');
				const saveEdits = grid && grid.hasEditData && grid.hasEditData()
					? grid.saveEditData()
					: $.Deferred().resolve().promise();

				setTestRunDetailsBugTrackerBusy(true);
				setTestRunDetailsBugTrackerError('');
				button.prop('disabled', true);

				$.when(saveEdits).then(function () {
					return $.ajax({
						type: 'POST',
						url: testRunDetailsBugTrackerLoadProjectsUrl,
						contentType: 'application/json',
						data: JSON.stringify({
							Id: testRunDetailsId,
							ProjectId: Number($('#TestRunDetailsBugTrackerProjectIdNumberBox').dxNumberBox('instance')?.option('value')) || 0,
							AdvancedSettings: getTestRunDetailsBugTrackerSettingsFromGrid()
						})
					}).done(function (data) {
						if (data && (data.IsSuccess || data.isSuccess)) {
							setTestRunDetailsBugTrackerProjectOptions(data.Projects || data.projects || []);
							return;
						}

						setTestRunDetailsBugTrackerError(data && (data.Message || data.message)
							? data.Message || data.message
							: testRunDetailsBugTrackerSaveErrorText);
					}).fail(function (xhr) {
						if (window.App && App.handleErrorXHR) {
							App.handleErrorXHR(xhr);
						} else {
							setTestRunDetailsBugTrackerError(testRunDetailsBugTrackerSaveErrorText);
						}
					});
				}).always(function () {
					setTestRunDetailsBugTrackerBusy(false);
				});
			}

			function applyTestRunDetailsBugTrackerEditableColumnTemplates(keyColumn, valueColumn, isEditable) {
				if (isEditable !== true) return;

				valueColumn.editCellTemplate = function (cellElement, cellInfo) {
					const editor = $('<div>')
						.appendTo(cellElement)
						.dxSelectBox({
							value: cellInfo.value || '',
							dataSource: getTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(cellInfo.data?.Key),
							displayExpr: 'Text',
							valueExpr: 'Value',
							acceptCustomValue: true,
							searchEnabled: true,
							searchMode: 'contains',
							showClearButton: true,
							inputAttr: { ...testRunDetailsPasswordManagerIgnoreAttributes, 'aria-label': testRunDetailsBugTrackerSettingValueLabel },
							onEnterKey: saveTestRunDetailsBugTrackerConfiguration,
							onCustomItemCreating: function (event) {
								const text = (event.text || '').trim();
								event.customItem = { Value: text, Text: text, Name: text };
							},
							onValueChanged: function (event) {
								cellInfo.setValue(event.value || '');
								updateTestRunDetailsBugTrackerButtonState();
							}
						})
						.dxSelectBox('instance');

					loadTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(cellInfo.data?.Key).then(function (loadedSuggestions) {
						if (!editor || !loadedSuggestions || loadedSuggestions.length === 0) return;

						editor.option('dataSource', mergeTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(
							getTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(cellInfo.data?.Key),
							loadedSuggestions));
					});
				};

				if (!Array.isArray(testRunDetailsBugTrackerSupportedAdvancedSettingNames) ||
				    testRunDetailsBugTrackerSupportedAdvancedSettingNames.length <= 0) {
					return;
				}

				keyColumn.editCellTemplate = function (cellElement, cellInfo) {
					$('<div>')
						.appendTo(cellElement)
						.dxAutocomplete({
							dataSource: testRunDetailsBugTrackerSupportedAdvancedSettingNames,
							value: cellInfo.value || '',
							minSearchLength: 0,
							maxItemCount: 50,
							searchMode: 'contains',
							showClearButton: true,
							inputAttr: { ...testRunDetailsPasswordManagerIgnoreAttributes, 'aria-label': testRunDetailsBugTrackerSettingKeyLabel },
							onEnterKey: saveTestRunDetailsBugTrackerConfiguration,
							onValueChanged: function (event) {
								cellInfo.setValue(event.value || '');
								updateTestRunDetailsBugTrackerButtonState();
							}
						});
				};
			}

			function getTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(key) {
				const normalizedKey = (key || '').trim().toLowerCase();
				if (normalizedKey.length === 0) return [];

				return testRunDetailsBugTrackerAdvancedSettingValueSuggestionCache[normalizedKey]?.values || [];
			}

			function normalizeTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(values) {
				if (!Array.isArray(values)) return [];

				return values
					.map(function (value) {
						if (typeof value === 'string') {
							const text = value.trim();
							return { Value: text, Text: text, Name: text };
						}

						const rawValue = ((value && (value.Value || value.value)) || (value && (value.Name || value.name)) || '').toString().trim();
						const name = ((value && (value.Name || value.name)) || rawValue).toString().trim();
						const text = ((value && (value.Text || value.text)) || (name && rawValue && name.toLowerCase() !== rawValue.toLowerCase()
							? `${name} (${rawValue})`
							: rawValue || name)).toString().trim();
						return { Value: rawValue || name, Text: text || rawValue || name, Name: name || rawValue };
					})
					.filter(function (value) { return value.Value.length > 0; });
			}

			function mergeTestRunDetailsBugTrackerAdvancedSettingValueSuggestions() {
				const merged = [];
				const seen = {};

				Array.prototype.slice.call(arguments).forEach(function (values) {
					normalizeTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(values).forEach(function (value) {
						const key = value.Value.toLowerCase();
						if (seen[key]) return;

						seen[key] = true;
						merged.push(value);
					});
				});

				return merged;
			}

			function loadTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(key) {
				const normalizedKey = (key || '').trim().toLowerCase();
				if (!testRunDetailsBugTrackerModel ||
				    testRunDetailsBugTrackerModel.Show !== true ||
				    normalizedKey.length === 0) {
					return $.Deferred().resolve([]).promise();
				}

				const cached = testRunDetailsBugTrackerAdvancedSettingValueSuggestionCache[normalizedKey];
				if (cached) {
					if (cached.values) return $.Deferred().resolve(cached.values).promise();
					if (cached.promise) return cached.promise;
				}

				const cache = testRunDetailsBugTrackerAdvancedSettingValueSuggestionCache;
				const projectIdNumberBox = $('#TestRunDetailsBugTrackerProjectIdNumberBox').dxNumberBox('instance');
				const promise = $.ajax({
					type: 'POST',
					url: testRunDetailsBugTrackerLoadListValuesUrl,
					contentType: 'application/json',
					data: JSON.stringify({
						Id: testRunDetailsId,
						ProjectId: projectIdNumberBox ? projectIdNumberBox.option('value') || 0 : 0,
						AdvancedSettings: getTestRunDetailsBugTrackerSettingsFromGrid(),
						SettingKey: key
					})
				}).then(function (data) {
					const values = data && (data.IsSuccess || data.isSuccess)
						? normalizeTestRunDetailsBugTrackerAdvancedSettingValueSuggestions(data.Values || data.values)
						: [];
					cache[normalizedKey] = { values: values };
					return values;
				}, function () {
					cache[normalizedKey] = { values: [] };
					return [];
				});

				testRunDetailsBugTrackerAdvancedSettingValueSuggestionCache[normalizedKey] = { promise: promise };
				return promise;
			}

""");
        }
    }
}
