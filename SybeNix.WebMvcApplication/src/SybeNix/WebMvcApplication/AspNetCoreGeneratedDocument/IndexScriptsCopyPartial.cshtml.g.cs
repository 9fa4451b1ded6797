#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectBackup_Partials_IndexScriptsCopyPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectBackup/Partials/IndexScriptsCopyPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Dynamic;
    using global::System.Linq;
    using global::System.Linq.Expressions;
    using global::System.Net.Http;
    using global::System.Net.Http.Headers;
    using global::System.Runtime.CompilerServices;
    using global::System.Security.Claims;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Authorization;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Forms;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Routing;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.AspNetCore.Components.Web.Virtualization;
    using global::Microsoft.AspNetCore.Diagnostics;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Http.Features;
    using global::Microsoft.AspNetCore.HttpOverrides;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Abstractions;
    using global::Microsoft.AspNetCore.Mvc.ActionConstraints;
    using global::Microsoft.AspNetCore.Mvc.ApplicationModels;
    using global::Microsoft.AspNetCore.Mvc.Authorization;
    using global::Microsoft.AspNetCore.Mvc.Controllers;
    using global::Microsoft.AspNetCore.Mvc.Core;
    using global::Microsoft.AspNetCore.Mvc.DataAnnotations;
    using global::Microsoft.AspNetCore.Mvc.Diagnostics;
    using global::Microsoft.AspNetCore.Mvc.Filters;
    using global::Microsoft.AspNetCore.Mvc.Formatters;
    using global::Microsoft.AspNetCore.Mvc.ModelBinding;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.Razor;
    using global::Microsoft.AspNetCore.Mvc.Razor.Internal;
    using global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures.Buffers;
    using global::Microsoft.AspNetCore.Mvc.ViewComponents;
    using global::Microsoft.AspNetCore.Razor;
    using global::Microsoft.AspNetCore.Routing;
    using global::SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;
    using global::SybeNix.WebMvcApplication.Localization;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/ProjectBackup/Partials/IndexScriptsCopyPartial.cshtml")]
    internal sealed class Areas_Project_Views_ProjectBackup_Partials_IndexScriptsCopyPartial : RazorPage<BackupIndexViewModel>
    {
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
        public IHtmlHelper<BackupIndexViewModel> Html { get; private set; }

        public override async Task ExecuteAsync()
        {
            WriteLiteral(@"
		(function () {
			const form = document.getElementById('projectBackupCopyForm');
			if (!form) return;

			const projectFolderName = document.getElementById('projectBackupCopyProjectFolderName');
			const includeAttachments = document.getElementById('projectBackupCopyIncludeAttachments');
			const includeProjectResources = document.getElementById('projectBackupCopyIncludeProjectResources');
			const includeAttachmentsSizeText = document.getElementById('projectBackupCopyIncludeAttachmentsSizeText');
			const destinationDatabaseRadios = Array.from(document.querySelectorAll('input[name=""projectBackupCopyDestinationDatabaseKind""]'));
			const sqlServerFields = document.getElementById('projectBackupCopySqlServerFields');
			const sqlServerName = document.getElementById('projectBackupCopySqlServerName');
			const sqlServerDatabaseName = document.getElementById('projectBackupCopySqlServerDatabaseName');
			const sqlServerAuthenticationRadios = Array.from(document.querySelectorAll('input[name=""projectBackupCopySqlServerAuthentication""]'));
			const sqlServerUserName = document.getElementById('projectBackupCopySqlServerUserName');
			const sqlServerPassword = document.getElementById('projectBackupCopySqlServerPassword');
			const sqlServerCreateDatabase = document.getElementById('projectBackupCopySqlServerCreateDatabase');
			const sqlCredentialGroups = Array.from(document.querySelectorAll('.project-backup-copy-sql-credentials'));
			const submitButton = document.getElementById('projectBackupCopyButton');
			const resetButton = document.getElementById('projectBackupCopyResetButton');
			const status = document.getElementById('projectBackupCopyStatus');
			const copyUrl = ");
            WriteJsonString(Url.Action("Copy", "Backup", new { area = "Project" }) ?? string.Empty);
            WriteLiteral(@";
			const attachmentsSizeUrl = ");
            WriteJsonString(Url.Action("CreateAttachmentsSize", "Backup", new { area = "Project" }) ?? string.Empty);
            WriteLiteral(@";
			const loadingText = ");
            WriteJsonString(WebUiRes.UiProjectIsBeingCopied_Manual);
            WriteLiteral(@";
			const confirmTitle = ");
            WriteJsonString(WebUiRes.UiCopyProject_Manual);
            WriteLiteral(@";
			const confirmTextTemplate = ");
            WriteJsonString(WebUiRes.UiCopyProjectConfirmText_Manual);
            WriteLiteral(@";
			const confirmButtonText = ");
            WriteJsonString(WebUiRes.UiCreateProjectCopy_Manual);
            WriteLiteral(@";
			const cancelButtonText = ");
            WriteJsonString(WebUiRes.UiCancel_30FFF70F);
            WriteLiteral(@";
			const readyText = ");
            WriteJsonString(WebUiRes.UiProjectCopiedSuccessfully_Manual);
            WriteLiteral(@";
			const openRestoredProjectText = ");
            WriteJsonString(WebUiRes.UiOpen_5C58C61D);
            WriteLiteral(@";
			const destinationFolderLabel = ");
            WriteJsonString(WebUiRes.UiRestoreDestinationFolder_Manual);
            WriteLiteral(@";
			const destinationDatabaseLabel = ");
            WriteJsonString(WebUiRes.UiDestinationDatabase_Manual);
            WriteLiteral(@";
			const backupArchiveLabel = ");
            WriteJsonString(WebUiRes.UiBackupArchive_Manual);
            WriteLiteral(@";
			const fileSizeLabel = ");
            WriteJsonString(WebUiRes.UiFileSize_C841032F);
            WriteLiteral(@";
			const serverPathLabel = ");
            WriteJsonString(WebUiRes.UiServerPath_3BE7D399);
            WriteLiteral(@";
			const warningsLabel = ");
            WriteJsonString(WebUiRes.UiRestoreWarnings_Manual);
            WriteLiteral(@";
			const savedSnapshot = {
				projectFolderName: ");
            WriteJsonString(Model.SuggestedCopyProjectFolderName);
            WriteLiteral(@",
				includeAttachments: includeAttachments.checked,
				includeProjectResources: includeProjectResources.checked,
				destinationDatabaseKind: getDestinationDatabaseKind(),
				sqlServerName: '',
				sqlServerDatabaseName: '',
				sqlServerUseIntegratedSecurity: true,
				sqlServerUserName: '',
				sqlServerPassword: '',
				sqlServerCreateDatabase: false
			};
			let projectBackupCopyIsBusy = false;
			let projectBackupCopyIsConfirming = false;

			projectBackupRenderAttachmentSize(includeAttachmentsSizeText, attachmentsSizeUrl);
			updateSqlServerFieldsState();
			updateCopyButtonState();

			[
				projectFolderName,
				includeAttachments,
				includeProjectResources,
				sqlServerName,
				sqlServerDatabaseName,
				sqlServerUserName,
				sqlServerPassword,
				sqlServerCreateDatabase
			].forEach(function (editor) {
				editor.addEventListener('keydown', function (event) {
					projectBackupSubmitFormOnEditorEnter(event, submitButton);
				});
			});
			[
				projectFolderName,
				sqlServerName,
				sqlServerDatabaseName,
				sqlServerUserName,
				sqlServerPassword
			].forEach(function (editor) {
				editor.addEventListener('input', function () {
					clearStatus();
					updateCopyButtonState();
				});
			});
			destinationDatabaseRadios.forEach(function (editor) {
				editor.addEventListener('change', function () {
					clearStatus();
					updateSqlServerFieldsState();
					updateCopyButtonState();
				});
			});
			sqlServerAuthenticationRadios.forEach(function (editor) {
				editor.addEventListener('change', function () {
					clearStatus();
					updateSqlServerFieldsState();
					updateCopyButtonState();
				});
			});
			includeAttachments.addEventListener('change', updateCopyButtonState);
			includeProjectResources.addEventListener('change', updateCopyButtonState);
			sqlServerCreateDatabase.addEventListener('change', updateCopyButtonState);
			resetButton.addEventListener('click', function () {
				if (projectBackupCopyIsBusy || projectBackupCopyIsConfirming || !hasChanges()) return;

				applySnapshot(savedSnapshot);
				clearStatus();
				updateCopyButtonState();
			});

			form.addEventListener('submit', async function (event) {
				event.preventDefault();
				if (projectBackupCopyIsBusy || projectBackupCopyIsConfirming || !canSubmit()) return;

				clearStatus();

				const confirmed = await confirmCopy();
				if (!confirmed) return;

				setBusy(true);

				try {
					const response = await fetch(copyUrl, {
						method: 'POST',
						headers: {
							'Content-Type': 'application/json',
							'Accept': 'application/json'
						},
						body: JSON.stringify({
							newProjectFolderName: projectFolderName.value,
							includeAttachments: includeAttachments.checked,
							includeProjectResources: includeProjectResources.checked,
							destinationDatabaseKind: getDestinationDatabaseKind(),
							destinationSqlServerName: sqlServerName.value,
							destinationSqlServerDatabaseName: sqlServerDatabaseName.value,
							destinationSqlServerUseIntegratedSecurity: isSqlServerIntegratedSecurity(),
							destinationSqlServerUserName: sqlServerUserName.value,
							destinationSqlServerPassword: sqlServerPassword.value,
							destinationSqlServerCreateDatabase: sqlServerCreateDatabase.checked
						})
					});
					const data = await projectBackupReadJsonResponse(response);
					const isSuccess = data.isSuccess === true || data.IsSuccess === true;
					if (!response.ok || !isSuccess) {
						showMessage('danger', data.message || data.Message || response.statusText);
						return;
					}

					showSuccess(data);
					if (window.projectBackupAppendRestoreArchive) {
						window.projectBackupAppendRestoreArchive(data.restoreArchive || data.RestoreArchive);
					}
				} catch (error) {
					showMessage('danger', error && error.message ? error.message : '');
				} finally {
					setBusy(false);
				}
			});

			async function confirmCopy() {
				if (!window.Swal || !Swal.fire) return false;

				projectBackupCopyIsConfirming = true;
				updateCopyButtonState();
				try {
					const options = {
						title: confirmTitle,
						text: confirmTextTemplate.replace('{0}', projectFolderName.value.trim()),
						icon: 'question',
						showCancelButton: true,
						confirmButtonText: confirmButtonText,
						cancelButtonText: cancelButtonText,
						focusCancel: true
					};
					const result = await Swal.fire(window.App && App.createModalAwareSwalOptions ? App.createModalAwareSwalOptions(options) : options);
					return result.isConfirmed === true;
				} finally {
					projectBackupCopyIsConfirming = false;
					updateCopyButtonState();
				}
			}

			function setBusy(isBusy) {
				projectBackupCopyIsBusy = isBusy;
				[
					projectFolderName,
					includeAttachments,
					includeProjectResources,
					sqlServerName,
					sqlServerDatabaseName,
					sqlServerUserName,
					sqlServerPassword,
					sqlServerCreateDatabase
				].forEach(function (editor) {
					editor.disabled = isBusy;
				});
				destinationDatabaseRadios.forEach(function (editor) { editor.disabled = isBusy; });
				sqlServerAuthenticationRadios.forEach(function (editor) { editor.disabled = isBusy; });
				if (window.App && App.showLoadingPanelSimple && App.hideLoadingPanel) {
					if (isBusy) {
						App.showLoadingPanelSimple(loadingText);
					} else {
						App.hideLoadingPanel();
					}
				}
				updateCopyButtonState();
			}

			function canSubmit() {
				if (projectFolderName.value.trim().length <= 0) return false;
				if (!isSqlServerDestination()) return true;

				return sqlServerName.value.trim().length > 0 &&
					sqlServerDatabaseName.value.trim().length > 0 &&
					(isSqlServerIntegratedSecurity() || sqlServerUserName.value.trim().length > 0);
			}

			function hasChanges() {
				return projectFolderName.value !== savedSnapshot.projectFolderName ||
					includeAttachments.checked !== savedSnapshot.includeAttachments ||
					includeProjectResources.checked !== savedSnapshot.includeProjectResources ||
					getDestinationDatabaseKind() !== savedSnapshot.destinationDatabaseKind ||
					sqlServerName.value !== savedSnapshot.sqlServerName ||
					sqlServerDatabaseName.value !== savedSnapshot.sqlServerDatabaseName ||
					isSqlServerIntegratedSecurity() !== savedSnapshot.sqlServerUseIntegratedSecurity ||
					sqlServerUserName.value !== savedSnapshot.sqlServerUserName ||
					sqlServerPassword.value !== savedSnapshot.sqlServerPassword ||
					sqlServerCreateDatabase.checked !== savedSnapshot.sqlServerCreateDatabase;
			}

			function updateCopyButtonState() {
				const isLocked = projectBackupCopyIsBusy || projectBackupCopyIsConfirming;
				submitButton.disabled = isLocked || !canSubmit();
				resetButton.disabled = isLocked || !hasChanges();
			}

			function clearStatus() {
				status.hidden = true;
				status.className = 'alert mt-3 mb-0';
				status.replaceChildren();
			}

			function showMessage(kind, message) {
				status.className = 'alert alert-' + kind + ' mt-3 mb-0';
				status.textContent = message || '';
				status.hidden = false;
			}

			function showSuccess(data) {
				status.className = 'alert alert-success mt-3 mb-0';
				status.replaceChildren();

				const title = document.createElement('div');
				title.className = 'fw-semibold';
				title.textContent = data.message || data.Message || readyText;
				status.appendChild(title);

				const list = document.createElement('dl');
				list.className = 'row small mb-3 mt-2';
				appendDefinition(list, destinationFolderLabel, data.destinationFolderPath || data.DestinationFolderPath || '');
				appendDefinition(list, destinationDatabaseLabel, data.destinationDatabaseCaption || data.DestinationDatabaseCaption || '');
				appendDefinition(list, backupArchiveLabel, data.backupFileName || data.BackupFileName || '');
				appendDefinition(list, fileSizeLabel, data.backupFileSizeCaption || data.BackupFileSizeCaption || '');
				appendDefinition(list, serverPathLabel, data.backupServerPath || data.BackupServerPath || '');
				status.appendChild(list);

				const restoredProjectLoginUrl = data.restoredProjectLoginUrl || data.RestoredProjectLoginUrl || '';
				if (restoredProjectLoginUrl) {
					const actions = document.createElement('div');
					actions.className = 'd-flex flex-wrap gap-2 mb-3';

					const openRestoredProjectLink = document.createElement('a');
					openRestoredProjectLink.className = 'btn btn-sm btn-outline-primary';
					openRestoredProjectLink.href = restoredProjectLoginUrl;
					openRestoredProjectLink.textContent = openRestoredProjectText;
					actions.appendChild(openRestoredProjectLink);

					status.appendChild(actions);
				}

				const warnings = data.warnings || data.Warnings || [];
				if (warnings.length > 0) {
					const warningTitle = document.createElement('div');
					warningTitle.className = 'fw-semibold small';
					warningTitle.textContent = warningsLabel;
					status.appendChild(warningTitle);

					const warningList = document.createElement('ul');
					warningList.className = 'small mb-0 mt-2';
					for (const warning of warnings) {
						const item = document.createElement('li');
						item.textContent = warning;
						warningList.appendChild(item);
					}
					status.appendChild(warningList);
				}

				status.hidden = false;
			}

			");
            Write(await Html.PartialAsync("~/Areas/Project/Views/ProjectBackup/Partials/IndexScriptsCopySqlServerPartial.cshtml", Model));
            WriteLiteral(@"

			function appendDefinition(list, term, value) {
				if (!value) return;

				const dt = document.createElement('dt');
				dt.className = 'col-sm-3 text-body-secondary';
				dt.textContent = term;
				list.appendChild(dt);

				const dd = document.createElement('dd');
				dd.className = 'col-sm-9 text-break';
				dd.textContent = value;
				list.appendChild(dd);
			}
		})();
");
        }

        private void WriteJsonString(string value)
        {
            Write(Html.Raw(JsonSerializer.Serialize(value)));
        }
    }
}
