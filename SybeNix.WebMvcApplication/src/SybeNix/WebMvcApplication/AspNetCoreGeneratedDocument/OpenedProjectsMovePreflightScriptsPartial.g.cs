#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Home_Partials_OpenedProjectsMovePreflightScriptsPartial), @"mvc.1.0.view", @"/Areas/Admin/Views/Home/Partials/OpenedProjectsMovePreflightScriptsPartial.cshtml")]
#pragma warning disable 1998

namespace AspNetCoreGeneratedDocument
{
    using System.Text.Json;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    internal sealed class Areas_Admin_Views_Home_Partials_OpenedProjectsMovePreflightScriptsPartial : RazorPage<object>
    {
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(
                "\t\tfunction initializeOpenedProjectMovePreflightModal() {\r\n" +
                "\t\t\tconst modalElement = document.getElementById('OpenedProjectMovePreflightModal');\r\n" +
                "\t\t\tif (modalElement && window.bootstrap) {\r\n" +
                "\t\t\t\topenedProjectsMovePreflightModal = new bootstrap.Modal(modalElement);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightVistaDbFilePath, #OpenedProjectMovePreflightSqlServerName, #OpenedProjectMovePreflightSqlServerDatabase, #OpenedProjectMovePreflightSqlServerUserName, #OpenedProjectMovePreflightSqlServerPassword')\r\n" +
                "\t\t\t\t\t.on('input', updateOpenedProjectMovePreflightConfigurationState);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerAuthentication')\r\n" +
                "\t\t\t\t\t.on('change', updateOpenedProjectMovePreflightConfigurationState);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerCreateDatabase, #OpenedProjectMovePreflightUseStoredSqlPassword')\r\n" +
                "\t\t\t\t\t.on('change', updateOpenedProjectMovePreflightConfigurationState);\r\n" +
                "\r\n" +
                "\t\t\t\tmodalElement.addEventListener('hidden.bs.modal', function () {\r\n" +
                "\t\t\t\t\tif (openedProjectsMovePreflightRequest) {\r\n" +
                "\t\t\t\t\t\topenedProjectsMovePreflightRequest.abort();\r\n" +
                "\t\t\t\t\t\topenedProjectsMovePreflightRequest = null;\r\n" +
                "\t\t\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\t\t\topenedProjectsMovePreflightRequestId += 1;\r\n" +
                "\t\t\t\t\topenedProjectsMovePreflightData = null;\r\n" +
                "\t\t\t\t\topenedProjectsMovePreflightSelectedDirection = null;\r\n" +
                "\t\t\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\t\t\tsetOpenedProjectMovePreflightBusy(false);\r\n" +
                "\t\t\t\t});\r\n" +
                "\t\t\t}\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction openOpenedProjectMovePreflightModal(projectUnique, projectName) {\r\n" +
                "\t\t\tif (openedProjectsMovePreflightRequest) {\r\n" +
                "\t\t\t\topenedProjectsMovePreflightRequest.abort();\r\n" +
                "\t\t\t\topenedProjectsMovePreflightRequest = null;\r\n" +
                "\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\tconst requestId = openedProjectsMovePreflightRequestId + 1;\r\n" +
                "\t\t\topenedProjectsMovePreflightRequestId = requestId;\r\n" +
                "\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightProjectName').text(projectName || projectUnique || '');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightProjectUnique').text(projectUnique || '');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSourceDatabase').text('');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightMessage').text('');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightDirections').empty();\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightConfiguration').addClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightVistaDbFilePath, #OpenedProjectMovePreflightSqlServerName, #OpenedProjectMovePreflightSqlServerDatabase, #OpenedProjectMovePreflightSqlServerUserName, #OpenedProjectMovePreflightSqlServerPassword').val('');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerCreateDatabase, #OpenedProjectMovePreflightUseStoredSqlPassword').prop('checked', false);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightStoredPasswordGroup').addClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerAuthentication').val('integrated');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerUserNameGroup, #OpenedProjectMovePreflightSqlServerPasswordGroup').addClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidationStatus').removeClass('text-success text-danger').addClass('text-body-secondary').text('');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', true);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightError').addClass('d-none').text('');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidateButton').data('canValidate', false);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightContent').addClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightNoExecutionNotice').addClass('d-none');\r\n" +
                "\t\t\topenedProjectsMovePreflightData = null;\r\n" +
                "\t\t\topenedProjectsMovePreflightSelectedDirection = null;\r\n" +
                "\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\tsetOpenedProjectMovePreflightBusy(true);\r\n" +
                "\r\n" +
                "\t\t\tif (openedProjectsMovePreflightModal) {\r\n" +
                "\t\t\t\topenedProjectsMovePreflightModal.show();\r\n" +
                "\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\topenedProjectsMovePreflightRequest = $.ajax({\r\n" +
                "\t\t\t\ttype: 'GET',\r\n" +
                "\t\t\t\turl: openedProjectsMovePreflightUrl,\r\n" +
                "\t\t\t\tdata: {\r\n" +
                "\t\t\t\t\tprojectUnique: projectUnique\r\n" +
                "\t\t\t\t}\r\n" +
                "\t\t\t}).done(function (data) {\r\n" +
                "\t\t\t\tif (requestId !== openedProjectsMovePreflightRequestId) {\r\n" +
                "\t\t\t\t\treturn;\r\n" +
                "\t\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\t\tif (data.isSuccess || data.IsSuccess) {\r\n" +
                "\t\t\t\t\trenderOpenedProjectMovePreflight(data);\r\n" +
                "\t\t\t\t}\r\n" +
                "\t\t\t\telse {\r\n" +
                "\t\t\t\t\tshowOpenedProjectMovePreflightError(data.message || data.Message || openedProjectsErrorTitle);\r\n" +
                "\t\t\t\t}\r\n" +
                "\t\t\t}).fail(function (xhr, textStatus) {\r\n" +
                "\t\t\t\tif (textStatus === 'abort' || requestId !== openedProjectsMovePreflightRequestId) {\r\n" +
                "\t\t\t\t\treturn;\r\n" +
                "\t\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\t\tconst message = window.App && window.App.getXHRErrorMessage ? window.App.getXHRErrorMessage(xhr) : xhr.responseText;\r\n" +
                "\t\t\t\tshowOpenedProjectMovePreflightError(message);\r\n" +
                "\t\t\t}).always(function () {\r\n" +
                "\t\t\t\tif (requestId === openedProjectsMovePreflightRequestId) {\r\n" +
                "\t\t\t\t\topenedProjectsMovePreflightRequest = null;\r\n" +
                "\t\t\t\t\tsetOpenedProjectMovePreflightBusy(false);\r\n" +
                "\t\t\t\t}\r\n" +
                "\t\t\t});\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction renderOpenedProjectMovePreflight(data) {\r\n" +
                "\t\t\tconst directions = data.directions || data.Directions || [];\r\n" +
                "\t\t\tconst directionList = $('#OpenedProjectMovePreflightDirections').empty();\r\n" +
                "\t\t\topenedProjectsMovePreflightData = data;\r\n" +
                "\t\t\topenedProjectsMovePreflightSelectedDirection = null;\r\n" +
                "\r\n" +
                "\t\t\tconst sqlDefaults = data.sqlDefaults || data.SqlDefaults;\r\n" +
                "\t\t\tif (sqlDefaults) {\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerName').val(sqlDefaults.server ?? sqlDefaults.Server);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerDatabase').val(sqlDefaults.database ?? sqlDefaults.Database);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerAuthentication').val((sqlDefaults.useIntegratedSecurity ?? sqlDefaults.UseIntegratedSecurity) ? 'integrated' : 'sql');\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerUserName').val(sqlDefaults.userName ?? sqlDefaults.UserName);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightSqlServerCreateDatabase').prop('checked', Boolean(sqlDefaults.createDatabaseIfMissing ?? sqlDefaults.CreateDatabaseIfMissing));\r\n" +
                "\t\t\t}\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightProjectName').text(data.projectName || data.ProjectName || '');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightProjectUnique').text(data.projectUnique || data.ProjectUnique || '');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSourceDatabase').text(data.sourceDatabaseLabel || data.SourceDatabaseLabel || '');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightMessage').text(data.message || data.Message || '');\r\n" +
                "\r\n" +
                "\t\t\tdirections.forEach(function (direction) {\r\n" +
                "\t\t\t\tconst key = direction.key || direction.Key || '';\r\n" +
                "\t\t\t\tconst item = $('<li>').addClass('list-group-item');\r\n" +
                "\t\t\t\tconst row = $('<div>').addClass('d-flex gap-2 align-items-start').appendTo(item);\r\n" +
                "\t\t\t\tconst inputId = 'OpenedProjectMovePreflightDirection-' + key.replace(/[^A-Za-z0-9_-]+/g, '-');\r\n" +
                "\t\t\t\tconst input = $('<input>')\r\n" +
                "\t\t\t\t\t.attr({\r\n" +
                "\t\t\t\t\t\ttype: 'radio',\r\n" +
                "\t\t\t\t\t\tname: 'OpenedProjectMovePreflightDirection',\r\n" +
                "\t\t\t\t\t\tid: inputId,\r\n" +
                "\t\t\t\t\t\tvalue: key\r\n" +
                "\t\t\t\t\t})\r\n" +
                "\t\t\t\t\t.addClass('form-check-input mt-1')\r\n" +
                "\t\t\t\t\t.on('change', function () {\r\n" +
                "\t\t\t\t\t\tselectOpenedProjectMovePreflightDirection(direction);\r\n" +
                "\t\t\t\t\t})\r\n" +
                "\t\t\t\t\t.appendTo(row);\r\n" +
                "\t\t\t\tconst body = $('<div>').addClass('flex-grow-1').appendTo(row);\r\n" +
                "\t\t\t\tconst sourceConfigurationLabel = direction.sourceConfigurationLabel || direction.SourceConfigurationLabel || '';\r\n" +
                "\t\t\t\tconst sourceConfigurationNote = direction.sourceConfigurationNote || direction.SourceConfigurationNote || '';\r\n" +
                "\t\t\t\tconst destinationConfigurationLabel = direction.destinationConfigurationLabel || direction.DestinationConfigurationLabel || '';\r\n" +
                "\t\t\t\tconst destinationRequiredFields = direction.destinationConfigurationRequiredFields || direction.DestinationConfigurationRequiredFields || '';\r\n" +
                "\r\n" +
                "\t\t\t\t$('<label>').attr('for', inputId).addClass('d-block fw-semibold mb-1').text(direction.title || direction.Title || '').appendTo(body);\r\n" +
                "\t\t\t\t$('<div>').addClass('small text-body-secondary mb-2').text(direction.description || direction.Description || '').appendTo(body);\r\n" +
                "\r\n" +
                "\t\t\t\tconst details = $('<div>').addClass('row g-2 small').appendTo(body);\r\n" +
                "\t\t\t\tconst sourceColumn = $('<div>').addClass('col-12 col-lg-6').appendTo(details);\r\n" +
                "\t\t\t\t$('<div>').addClass('text-body-secondary').text(");
            Write(Html.Raw(JsonSerializer.Serialize("Quellkonfiguration")));
            WriteLiteral(
                ").appendTo(sourceColumn);\r\n" +
                "\t\t\t\t$('<div>').addClass('fw-semibold').text(sourceConfigurationLabel).appendTo(sourceColumn);\r\n" +
                "\t\t\t\t$('<div>').addClass('text-body-secondary').text(sourceConfigurationNote).appendTo(sourceColumn);\r\n" +
                "\r\n" +
                "\t\t\t\tconst destinationColumn = $('<div>').addClass('col-12 col-lg-6').appendTo(details);\r\n" +
                "\t\t\t\t$('<div>').addClass('text-body-secondary').text(");
            Write(Html.Raw(JsonSerializer.Serialize("Zielkonfiguration")));
            WriteLiteral(
                ").appendTo(destinationColumn);\r\n" +
                "\t\t\t\t$('<div>').addClass('fw-semibold').text(destinationConfigurationLabel).appendTo(destinationColumn);\r\n" +
                "\t\t\t\t$('<div>').addClass('text-body-secondary').text(destinationRequiredFields).appendTo(destinationColumn);\r\n" +
                "\r\n" +
                "\t\t\t\tdirectionList.append(item);\r\n" +
                "\r\n" +
                "\t\t\t\tif (directions.length === 1) {\r\n" +
                "\t\t\t\t\tinput.prop('checked', true);\r\n" +
                "\t\t\t\t\tselectOpenedProjectMovePreflightDirection(direction);\r\n" +
                "\t\t\t\t}\r\n" +
                "\t\t\t});\r\n" +
                "\r\n" +
                "\t\t\tif (directions.length <= 0) {\r\n" +
                "\t\t\t\t$('<li>')\r\n" +
                "\t\t\t\t\t.addClass('list-group-item text-body-secondary')\r\n" +
                "\t\t\t\t\t.text(");
            Write(Html.Raw(JsonSerializer.Serialize("Keine Umzugsrichtung verfügbar.")));
            WriteLiteral(
                ")\r\n" +
                "\t\t\t\t\t.appendTo(directionList);\r\n" +
                "\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightContent').removeClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightNoExecutionNotice').toggleClass('d-none', data.canExecuteMoveInWeb === true || data.CanExecuteMoveInWeb === true);\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction selectOpenedProjectMovePreflightDirection(direction) {\r\n" +
                "\t\t\topenedProjectsMovePreflightSelectedDirection = direction;\r\n" +
                "\t\t\tconst title = direction.title || direction.Title || '';\r\n" +
                "\t\t\tconst inputKind = direction.destinationConfigurationInputKind || direction.DestinationConfigurationInputKind || '';\r\n" +
                "\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSelectedDirectionTitle').text(title);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightConfiguration').removeClass('d-none');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightVistaDbFields').toggleClass('d-none', inputKind !== 'vistadb-file');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerFields').toggleClass('d-none', inputKind !== 'sql-server-connection');\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidationStatus').removeClass('text-success text-danger').addClass('text-body-secondary').text('');\r\n" +
                "\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', true);\r\n" +
                "\t\t\tupdateOpenedProjectMovePreflightConfigurationState();\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction updateOpenedProjectMovePreflightConfigurationState() {\r\n" +
                "\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\tconst direction = openedProjectsMovePreflightSelectedDirection;\r\n" +
                "\t\t\tconst inputKind = direction ? direction.destinationConfigurationInputKind || direction.DestinationConfigurationInputKind || '' : '';\r\n" +
                "\t\t\tconst useSqlAuthentication = $('#OpenedProjectMovePreflightSqlServerAuthentication').val() === 'sql';\r\n" +
                "\t\t\tconst sqlDefaults = openedProjectsMovePreflightData?.sqlDefaults || openedProjectsMovePreflightData?.SqlDefaults;\r\n" +
                "\t\t\tconst storedPassword = $('#OpenedProjectMovePreflightUseStoredSqlPassword');\r\n" +
                "\t\t\tconst showStored = useSqlAuthentication && (sqlDefaults?.hasStoredPassword ?? sqlDefaults?.HasStoredPassword) === true\r\n" +
                "\t\t\t\t&& $('#OpenedProjectMovePreflightSqlServerName').val().trim().toLowerCase() === (sqlDefaults.server ?? sqlDefaults.Server).toLowerCase()\r\n" +
                "\t\t\t\t&& $('#OpenedProjectMovePreflightSqlServerUserName').val().trim() === (sqlDefaults.userName ?? sqlDefaults.UserName);\r\n" +
                "\t\t\tif (!showStored) storedPassword.prop('checked', false);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightStoredPasswordGroup').toggleClass('d-none', !showStored);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerUserNameGroup').toggleClass('d-none', !useSqlAuthentication);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightSqlServerPasswordGroup').toggleClass('d-none', !useSqlAuthentication || storedPassword.prop('checked'));\r\n" +
                "\r\n" +
                "\t\t\tlet canValidate = false;\r\n" +
                "\t\t\tif (inputKind === 'vistadb-file') {\r\n" +
                "\t\t\t\tcanValidate = $('#OpenedProjectMovePreflightVistaDbFilePath').val().trim().length > 0;\r\n" +
                "\t\t\t}\r\n" +
                "\t\t\telse if (inputKind === 'sql-server-connection') {\r\n" +
                "\t\t\t\tcanValidate =\r\n" +
                "\t\t\t\t\t$('#OpenedProjectMovePreflightSqlServerName').val().trim().length > 0 &&\r\n" +
                "\t\t\t\t\t$('#OpenedProjectMovePreflightSqlServerDatabase').val().trim().length > 0;\r\n" +
                "\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidateButton').data('canValidate', canValidate && !!openedProjectsMovePreflightData);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidateButton').prop('disabled', !canValidate || !openedProjectsMovePreflightData);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', true);\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction createOpenedProjectMovePreflightRequest() {\r\n" +
                "\t\t\tif (!openedProjectsMovePreflightData || !openedProjectsMovePreflightSelectedDirection) return;\r\n" +
                "\r\n" +
                "\t\t\tconst direction = openedProjectsMovePreflightSelectedDirection;\r\n" +
                "\t\t\tconst projectUnique = openedProjectsMovePreflightData.projectUnique || openedProjectsMovePreflightData.ProjectUnique || '';\r\n" +
                "\t\t\tconst directionKey = direction.key || direction.Key || '';\r\n" +
                "\t\t\tconst useIntegratedSecurity = $('#OpenedProjectMovePreflightSqlServerAuthentication').val() !== 'sql';\r\n" +
                "\t\t\tconst useStoredSqlPassword = !useIntegratedSecurity && $('#OpenedProjectMovePreflightUseStoredSqlPassword').prop('checked');\r\n" +
                "\r\n" +
                "\t\t\treturn {\r\n" +
                "\t\t\t\tprojectUnique: projectUnique,\r\n" +
                "\t\t\t\tdirectionKey: directionKey,\r\n" +
                "\t\t\t\tdestinationVistaDbFilePath: $('#OpenedProjectMovePreflightVistaDbFilePath').val(),\r\n" +
                "\t\t\t\tdestinationSqlServerName: $('#OpenedProjectMovePreflightSqlServerName').val(),\r\n" +
                "\t\t\t\tdestinationSqlServerDatabaseName: $('#OpenedProjectMovePreflightSqlServerDatabase').val(),\r\n" +
                "\t\t\t\tdestinationSqlServerUseIntegratedSecurity: useIntegratedSecurity,\r\n" +
                "\t\t\t\tdestinationSqlServerUserName: $('#OpenedProjectMovePreflightSqlServerUserName').val(),\r\n" +
                "\t\t\t\tdestinationSqlServerPassword: useStoredSqlPassword ? null : $('#OpenedProjectMovePreflightSqlServerPassword').val(),\r\n" +
                "\t\t\t\tuseStoredSqlPassword,\r\n" +
                "\t\t\t\tdestinationSqlServerCreateDatabase: $('#OpenedProjectMovePreflightSqlServerCreateDatabase').prop('checked') === true\r\n" +
                "\t\t\t};\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction validateOpenedProjectMovePreflightConfiguration() {\r\n" +
                "\t\t\tconst request = createOpenedProjectMovePreflightRequest();\r\n" +
                "\t\t\tif (!request) return;\r\n" +
                "\r\n" +
                "\t\t\tconst status = $('#OpenedProjectMovePreflightValidationStatus');\r\n" +
                "\t\t\tconst requestId = openedProjectsMovePreflightRequestId;\r\n" +
                "\r\n" +
                "\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', true);\r\n" +
                "\t\t\tstatus.removeClass('text-success text-danger').addClass('text-body-secondary').text(");
            Write(Html.Raw(JsonSerializer.Serialize("Konfiguration wird geprüft...")));
            WriteLiteral(
                ");\r\n" +
                "\t\t\tsetOpenedProjectMovePreflightBusy(true);\r\n" +
                "\r\n" +
                "\t\t\t$.ajax({\r\n" +
                "\t\t\t\ttype: 'POST',\r\n" +
                "\t\t\t\turl: openedProjectsMovePreflightValidateUrl,\r\n" +
                "\t\t\t\theaders: { 'RequestVerificationToken': getOpenedProjectsAntiForgeryToken() },\r\n" +
                "\t\t\t\tcontentType: 'application/json',\r\n" +
                "\t\t\t\tdata: JSON.stringify(request)\r\n" +
                "\t\t\t}).done(function (data) {\r\n" +
                "\t\t\t\tif (requestId !== openedProjectsMovePreflightRequestId) return;\r\n" +
                "\t\t\t\tconst isSuccess = data.isSuccess === true || data.IsSuccess === true;\r\n" +
                "\t\t\t\tconst canExecute = data.canExecuteMoveInWeb === true || data.CanExecuteMoveInWeb === true;\r\n" +
                "\t\t\t\topenedProjectsMovePreflightValidatedRequest = isSuccess && canExecute ? request : null;\r\n" +
                "\t\t\t\tstatus\r\n" +
                "\t\t\t\t\t.toggleClass('text-success', isSuccess)\r\n" +
                "\t\t\t\t\t.toggleClass('text-danger', !isSuccess)\r\n" +
                "\t\t\t\t\t.removeClass('text-body-secondary')\r\n" +
                "\t\t\t\t\t.text(data.message || data.Message || '');\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', !openedProjectsMovePreflightValidatedRequest);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightNoExecutionNotice').toggleClass('d-none', canExecute);\r\n" +
                "\t\t\t}).fail(function (xhr) {\r\n" +
                "\t\t\t\tif (requestId !== openedProjectsMovePreflightRequestId) return;\r\n" +
                "\t\t\t\tconst response = xhr.responseJSON || {};\r\n" +
                "\t\t\t\tconst message = response.message || response.Message || (window.App && window.App.getXHRErrorMessage ? window.App.getXHRErrorMessage(xhr) : xhr.responseText);\r\n" +
                "\t\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\t\tstatus.removeClass('text-success text-body-secondary').addClass('text-danger').text(message || openedProjectsErrorTitle);\r\n" +
                "\t\t\t}).always(function () {\r\n" +
                "\t\t\t\tif (requestId !== openedProjectsMovePreflightRequestId) return;\r\n" +
                "\t\t\t\tsetOpenedProjectMovePreflightBusy(false);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', !openedProjectsMovePreflightValidatedRequest);\r\n" +
                "\t\t\t});\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction executeOpenedProjectMovePreflight() {\r\n" +
                "\t\t\tconst request = openedProjectsMovePreflightValidatedRequest;\r\n" +
                "\t\t\tif (!request) return;\r\n" +
                "\r\n" +
                "\t\t\tif (!window.Swal || typeof Swal.fire !== 'function') {\r\n" +
                "\t\t\t\tshowOpenedProjectMovePreflightError(");
            Write(Html.Raw(JsonSerializer.Serialize("Die Sicherheitsabfrage konnte nicht geöffnet werden.")));
            WriteLiteral(
                ");\r\n" +
                "\t\t\t\treturn;\r\n" +
                "\t\t\t}\r\n" +
                "\r\n" +
                "\t\t\tSwal.fire({\r\n" +
                "\t\t\t\ttitle: ");
            Write(Html.Raw(JsonSerializer.Serialize("Projektumzug ausführen?")));
            WriteLiteral(
                ",\r\n" +
                "\t\t\t\ttext: ");
            Write(Html.Raw(JsonSerializer.Serialize("Der Projektumzug schreibt die Projektverbindung auf das geprüfte Ziel um.")));
            WriteLiteral(
                ",\r\n" +
                "\t\t\t\ticon: 'warning',\r\n" +
                "\t\t\t\tshowCancelButton: true,\r\n" +
                "\t\t\t\tconfirmButtonText: ");
            Write(Html.Raw(JsonSerializer.Serialize("Umzug ausführen")));
            WriteLiteral(
                ",\r\n" +
                "\t\t\t\tcancelButtonText: ");
            Write(Html.Raw(JsonSerializer.Serialize("Abbrechen")));
            WriteLiteral(
                ",\r\n" +
                "\t\t\t\tfocusCancel: true\r\n" +
                "\t\t\t}).then(function (result) {\r\n" +
                "\t\t\t\tif (result && result.isConfirmed) executeOpenedProjectMovePreflightConfirmed(request);\r\n" +
                "\t\t\t});\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction executeOpenedProjectMovePreflightConfirmed(request) {\r\n" +
                "\t\t\tconst status = $('#OpenedProjectMovePreflightValidationStatus');\r\n" +
                "\t\t\tstatus.removeClass('text-success text-danger').addClass('text-body-secondary').text(");
            Write(Html.Raw(JsonSerializer.Serialize("Projektumzug wird ausgeführt...")));
            WriteLiteral(
                ");\r\n" +
                "\t\t\tsetOpenedProjectMovePreflightBusy(true);\r\n" +
                "\r\n" +
                "\t\t\t$.ajax({\r\n" +
                "\t\t\t\ttype: 'POST',\r\n" +
                "\t\t\t\turl: openedProjectsMovePreflightExecuteUrl,\r\n" +
                "\t\t\t\theaders: { 'RequestVerificationToken': getOpenedProjectsAntiForgeryToken() },\r\n" +
                "\t\t\t\tcontentType: 'application/json',\r\n" +
                "\t\t\t\tdata: JSON.stringify(request)\r\n" +
                "\t\t\t}).done(function (data) {\r\n" +
                "\t\t\t\tconst isSuccess = data.isSuccess === true || data.IsSuccess === true;\r\n" +
                "\t\t\t\topenedProjectsMovePreflightValidatedRequest = null;\r\n" +
                "\t\t\t\tstatus\r\n" +
                "\t\t\t\t\t.toggleClass('text-success', isSuccess)\r\n" +
                "\t\t\t\t\t.toggleClass('text-danger', !isSuccess)\r\n" +
                "\t\t\t\t\t.removeClass('text-body-secondary')\r\n" +
                "\t\t\t\t\t.text(data.message || data.Message || '');\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', true);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightNoExecutionNotice').addClass('d-none');\r\n" +
                "\t\t\t}).fail(function (xhr) {\r\n" +
                "\t\t\t\tconst response = xhr.responseJSON || {};\r\n" +
                "\t\t\t\tconst message = response.message || response.Message || (window.App && window.App.getXHRErrorMessage ? window.App.getXHRErrorMessage(xhr) : xhr.responseText);\r\n" +
                "\t\t\t\tstatus.removeClass('text-success text-body-secondary').addClass('text-danger').text(message || openedProjectsErrorTitle);\r\n" +
                "\t\t\t}).always(function () {\r\n" +
                "\t\t\t\tsetOpenedProjectMovePreflightBusy(false);\r\n" +
                "\t\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', !openedProjectsMovePreflightValidatedRequest);\r\n" +
                "\t\t\t});\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction setOpenedProjectMovePreflightBusy(isBusy) {\r\n" +
                "\t\t\t$('.js-opened-project-move-button').prop('disabled', isBusy);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightLoading').toggleClass('d-none', !isBusy);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightValidateButton').prop('disabled', isBusy || !$('#OpenedProjectMovePreflightValidateButton').data('canValidate'));\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightExecuteButton').prop('disabled', isBusy || !openedProjectsMovePreflightValidatedRequest);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightConfiguration input, #OpenedProjectMovePreflightConfiguration select').prop('disabled', isBusy);\r\n" +
                "\t\t}\r\n" +
                "\r\n");

            WriteLiteral(
                "\t\tfunction showOpenedProjectMovePreflightError(message) {\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightError').removeClass('d-none').text(message || openedProjectsErrorTitle);\r\n" +
                "\t\t\t$('#OpenedProjectMovePreflightContent').addClass('d-none');\r\n" +
                "\t\t}\r\n");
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
        public IHtmlHelper<object> Html { get; private set; }
    }
}
#pragma warning restore 1998
#pragma warning restore 1591
