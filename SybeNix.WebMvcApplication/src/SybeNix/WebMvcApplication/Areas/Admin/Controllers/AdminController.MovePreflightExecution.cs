/*
 * Serves three JSON admin endpoints for moving an opened project's database between SQL Server and
 * a VistaDB file: a GET that reports the source kind and the directions on offer, a POST that
 * checks a chosen destination, and a POST that carries out the move. Each endpoint loads the
 * project by its unique id and refuses a project whose database still needs an upgrade. It then
 * derives the source kind from the project settings and rebuilds the direction list from it, so a
 * client-sent direction key counts only if it matches a direction for the current source. The
 * execute path builds a destination move configuration and hands it, with one created from the
 * project, to ProjectMover. It then adjusts the project configuration and refreshes the server's
 * project info. Execution repeats its own checks and does not rely on an earlier validate call
 * having succeeded.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public sealed partial class AdminController : AdminMvcBaseController
    {
        /// <summary>
        /// Runs the move chosen by the client after a fixed chain of checks: id present, project
        /// resolvable, no pending upgrade, direction offered for the source kind, direction
        /// executable in the web UI, stored SQL password resolvable, destination configuration
        /// creatable. The first failing check returns a JSON body with IsSuccess false. Failures
        /// after the direction lookup carry the direction title so the UI can show which direction
        /// was rejected.
        /// </summary>
        [HttpPost("opened-projects/move-preflight/execute"), ValidateAntiForgeryToken]
        [Produces("application/json")]
        public IActionResult ExecuteOpenedProjectMovePreflight([FromBody] AdminProjectMovePreflightValidationRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                // A missing body and a blank id give the same 400 response.
                if (request == null || string.IsNullOrWhiteSpace(request.ProjectUnique))
                {
                    return BadRequest(CreateMovePreflightExecutionError(WebUiRes.UiProjectuniqueidIsMissing_E4F11E90));
                }

                var projectUnique = request.ProjectUnique;
                // The loaded info lives until the lambda returns, so the project stays usable for
                // the whole request; a null Project below is answered with 404.
                using var projectInfo = FullProjectLoader.GetInfoByUnique(projectUnique, Am, new GetInfoOfProjectParameters
                {
                    ThrowOnException = false,
                    CheckForIgnore = true
                });

                var sourceProject = projectInfo.Project;
                if (sourceProject == null)
                {
                    return NotFound(CreateMovePreflightExecutionError(WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F));
                }

                // The converter is used here only to ask whether the database needs an upgrade; a
                // pending upgrade stops the move before any direction is looked at.
                using var upgradeConverter = new ProjectUpgradeConverter(sourceProject, null, false);
                if (upgradeConverter.NeedUpgradeDatabase)
                {
                    return BadRequest(CreateMovePreflightExecutionError("Das Projekt muss vor dem Umzug aktualisiert werden."));
                }

                var sourceKind = ResolveMovePreflightSourceKind(sourceProject);
                // Example: a SQL Server project offers "sql-to-vistadb" and "sql-to-sql"; a key
                // "SQL-TO-VISTADB" matches because the comparison ignores case, while a null key,
                // an unknown key or "vistadb-to-sql" leaves direction null.
                var direction = CreateMovePreflightDirections(sourceKind).FirstOrDefault(candidate => candidate.Key.Equals(request.DirectionKey, StringComparison.OrdinalIgnoreCase));
                if (direction == null)
                {
                    return BadRequest(CreateMovePreflightExecutionError("Die gewählte Umzugsrichtung ist für dieses Projekt nicht verfügbar."));
                }

                // With the directions built by CreateMovePreflightDirections, each destination
                // maps to one of the two input kinds accepted here.
                if (!CanExecuteMovePreflightDirectionInWeb(direction))
                {
                    return BadRequest(CreateMovePreflightExecutionError("Diese Umzugsrichtung kann in der Web-Oberfläche aktuell nur geprüft werden.", direction.Title));
                }

                // Only SQL Server destinations go through the stored password step; it returns a
                // message on failure and null otherwise.
                if (direction.DestinationConfigurationInputKind == MovePreflightSqlServerInputKind)
                {
                    var storedSqlPasswordError = ResolveStoredMoveSqlPassword(request);
                    if (storedSqlPasswordError != null)
                    {
                        return BadRequest(CreateMovePreflightExecutionError(storedSqlPasswordError, direction.Title));
                    }
                }

                // On success this method holds the destination configuration and must dispose it
                // unless it has been handed on.
                if (!TryCreateMovePreflightDestinationConfiguration(sourceProject, request, direction, out var destinationConfiguration, out var createDestinationConfigurationError))
                {
                    return BadRequest(CreateMovePreflightExecutionError(createDestinationConfigurationError, direction.Title));
                }

                try
                {
                    // MoveOpenedProjectDatabase takes over disposal of the configuration once it
                    // is called; clearing the local after it returns keeps the finally block from
                    // disposing it a second time.
                    MoveOpenedProjectDatabase(sourceProject, destinationConfiguration);
                    destinationConfiguration = null;

                    // Refreshes the server-side project info for the project folder so later
                    // requests see the changed connection; a project without a folder passes null.
                    ServerProjectInfoCentral.RefreshProject(sourceProject.BaseFolderPath?.FullName, Am);

                    return Json(new AdminProjectMovePreflightExecutionResponse
                    {
                        IsSuccess = true,
                        Message = CreateMovePreflightExecutionSuccessMessage(direction),
                        DirectionTitle = direction.Title,
                        DestinationConfigurationSummary = CreateMovePreflightDestinationSummary(request, direction)
                    });
                }
                finally
                {
                    // Reached with a non-null configuration only if the move threw before the
                    // local was cleared.
                    destinationConfiguration?.Dispose();
                }
            });
        }

        /// <summary>
        /// DirectionTitle is never null in the JSON: it falls back to an empty string when no title
        /// is known, as for the checks before the direction lookup.
        /// </summary>
        private static AdminProjectMovePreflightExecutionResponse CreateMovePreflightExecutionError(string message, string? directionTitle = null)
        {
            return new AdminProjectMovePreflightExecutionResponse
            {
                IsSuccess = false,
                Message = message,
                DirectionTitle = directionTitle ?? string.Empty
            };
        }

        /// <summary>
        /// Decides whether a direction may be run from the web UI rather than only checked; the
        /// test looks solely at the destination input kind.
        /// </summary>
        private static bool CanExecuteMovePreflightDirectionInWeb(AdminProjectMovePreflightDirectionViewModel direction)
        {
            return direction.DestinationConfigurationInputKind == MovePreflightSqlServerInputKind
                || direction.DestinationConfigurationInputKind == MovePreflightVistaDbInputKind;
        }

        /// <summary>
        /// Moves the project database to the given destination and rewrites the project
        /// configuration to use it. The method owns the destination configuration from entry and
        /// disposes it on any failure before the mover is built.
        /// </summary>
        private static void MoveOpenedProjectDatabase(Project project, IMoveConfiguration destinationConfiguration)
        {
            // These locals track which configurations this method still has to dispose; each is
            // cleared once the mover owns it.
            IMoveConfiguration? sourceConfiguration = null;
            var destinationConfigurationForMove = destinationConfiguration;

            try
            {
                // Connections are fully closed before the source configuration is read and again
                // in the finally block, whether or not the move succeeds.
                ServerProjectHelper.FullyCloseConnections();
                sourceConfiguration = MoveConfigurationHelper.Create(project);

                var context = project.Context;
                // The error correction step needs both a host and a base folder; if either is
                // missing, the move goes ahead without it.
                if (context.Host != null && project.BaseFolderPath != null)
                {
                    ProjectMover.CorrectPossibleErrors(context.Host, project.BaseFolderPath);
                }

                // The mover receives both configurations and a progress callback that ignores
                // every report; the using declaration disposes the mover when the try block ends.
                using var projectMover = new ProjectMover(sourceConfiguration, destinationConfigurationForMove, _ => { });
                // After construction the mover owns both configurations, so clearing the locals
                // stops the finally block from disposing them; if creation of the source
                // configuration or the mover throws, they are still set and get disposed below.
                sourceConfiguration = null;
                destinationConfigurationForMove = null;
                projectMover.Move();
                // Runs only after Move returns, so a move that throws leaves the project
                // configuration untouched by this method.
                projectMover.AdjustProjectConfiguration(project);
            }
            finally
            {
                sourceConfiguration?.Dispose();
                destinationConfigurationForMove?.Dispose();
                ServerProjectHelper.FullyCloseConnections();
            }
        }

        /// <summary>
        /// Picks the success text by destination input kind; the last arm is a generic text for any
        /// other kind.
        /// </summary>
        private static string CreateMovePreflightExecutionSuccessMessage(AdminProjectMovePreflightDirectionViewModel direction)
        {
            return direction.DestinationConfigurationInputKind switch
            {
                MovePreflightSqlServerInputKind => "Der Projektumzug wurde ausgeführt. Die Projektverbindung zeigt jetzt auf die SQL-Zieldatenbank.",
                MovePreflightVistaDbInputKind => "Der Projektumzug wurde ausgeführt. Die Projektverbindung zeigt jetzt auf die VistaDB-Zieldatei.",
                _ => "Der Projektumzug wurde ausgeführt. Die Projektverbindung zeigt jetzt auf das geprüfte Ziel."
            };
        }

        /// <summary>
        /// Reports what a move of the given project would look like: source kind and label, offered
        /// directions, SQL defaults and whether any direction can run in the web UI. Failures are
        /// sent as a response with IsSuccess false.
        /// </summary>
        [HttpGet("opened-projects/move-preflight"), Produces("application/json")]
        public IActionResult OpenedProjectMovePreflight(string projectUnique)
        {
            return DoCallExceptionWrapped(() =>
            {
                if (string.IsNullOrWhiteSpace(projectUnique))
                {
                    return BadRequest(CreateMovePreflightError(WebUiRes.UiProjectuniqueidIsMissing_E4F11E90));
                }

                using var projectInfo = FullProjectLoader.GetInfoByUnique(projectUnique, Am, new GetInfoOfProjectParameters
                {
                    ThrowOnException = false,
                    CheckForIgnore = true
                });

                var sourceProject = projectInfo.Project;
                if (sourceProject == null)
                {
                    return NotFound(CreateMovePreflightError(WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F));
                }

                // Here the converter only answers whether an upgrade is pending; unlike the POST
                // endpoints, that case is still a success response, but with no directions.
                using var upgradeConverter = new ProjectUpgradeConverter(sourceProject, null, false);
                var needsUpgrade = upgradeConverter.NeedUpgradeDatabase;
                var sourceKind = ResolveMovePreflightSourceKind(sourceProject);
                // Example: a VistaDB project without pending upgrade gets two directions, so
                // CanPrepareMove is true; a pending upgrade or an unknown source kind gives an
                // empty array, making both CanPrepareMove and CanExecuteMoveInWeb false.
                var directions = needsUpgrade
                    ? Array.Empty<AdminProjectMovePreflightDirectionViewModel>()
                    : CreateMovePreflightDirections(sourceKind);

                return Json(new AdminProjectMovePreflightResponseViewModel
                {
                    IsSuccess = true,
                    ProjectUnique = sourceProject.UniqueIDAsString,
                    ProjectName = GetProjectDisplayName(sourceProject.BaseFolderPath?.FullName) ?? sourceProject.Name,
                    SourceDatabaseKind = sourceKind,
                    SourceDatabaseLabel = GetMovePreflightDatabaseLabel(sourceKind),
                    RequiresProjectUpgrade = needsUpgrade,
                    CanPrepareMove = !needsUpgrade && directions.Length > 0,
                    CanExecuteMoveInWeb = directions.Any(CanExecuteMovePreflightDirectionInWeb),
                    Directions = directions,
                    SqlDefaults = GetProjectCreationMoveDefaults(sourceProject.Name),
                    Message = CreateMovePreflightMessage(needsUpgrade, directions.Length)
                });
            });
        }

        /// <summary>
        /// Checks a destination without moving anything. It runs the same checks as the execute
        /// endpoint up to the password step. Web executability is not a failure here; it is
        /// reported through CanExecuteMoveInWeb instead.
        /// </summary>
        [HttpPost("opened-projects/move-preflight/validate"), ValidateAntiForgeryToken]
        [Produces("application/json")]
        public IActionResult ValidateOpenedProjectMovePreflight([FromBody] AdminProjectMovePreflightValidationRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                if (request == null || string.IsNullOrWhiteSpace(request.ProjectUnique))
                {
                    return BadRequest(CreateMovePreflightValidationError(WebUiRes.UiProjectuniqueidIsMissing_E4F11E90));
                }

                var projectUnique = request.ProjectUnique;
                using var projectInfo = FullProjectLoader.GetInfoByUnique(projectUnique, Am, new GetInfoOfProjectParameters
                {
                    ThrowOnException = false,
                    CheckForIgnore = true
                });

                var sourceProject = projectInfo.Project;
                if (sourceProject == null)
                {
                    return NotFound(CreateMovePreflightValidationError(WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F));
                }

                using var upgradeConverter = new ProjectUpgradeConverter(sourceProject, null, false);
                if (upgradeConverter.NeedUpgradeDatabase)
                {
                    return BadRequest(CreateMovePreflightValidationError("Das Projekt muss vor dem Umzug aktualisiert werden."));
                }

                var sourceKind = ResolveMovePreflightSourceKind(sourceProject);
                var direction = CreateMovePreflightDirections(sourceKind).FirstOrDefault(candidate => candidate.Key.Equals(request.DirectionKey, StringComparison.OrdinalIgnoreCase));
                if (direction == null)
                {
                    return BadRequest(CreateMovePreflightValidationError("Die gewählte Umzugsrichtung ist für dieses Projekt nicht verfügbar."));
                }

                if (direction.DestinationConfigurationInputKind == MovePreflightSqlServerInputKind)
                {
                    var storedSqlPasswordError = ResolveStoredMoveSqlPassword(request);
                    if (storedSqlPasswordError != null)
                    {
                        return BadRequest(CreateMovePreflightValidationError(storedSqlPasswordError, direction.Title));
                    }
                }

                // An empty or null message means the destination passed; any other text is
                // returned as the 400 message.
                var destinationValidationError = ValidateMovePreflightDestination(sourceProject, request, direction);
                if (!string.IsNullOrEmpty(destinationValidationError))
                {
                    return BadRequest(CreateMovePreflightValidationError(destinationValidationError, direction.Title));
                }

                var canExecuteMoveInWeb = CanExecuteMovePreflightDirectionInWeb(direction);
                return Json(new AdminProjectMovePreflightValidationResponse
                {
                    IsSuccess = true,
                    Message = CreateMovePreflightValidationSuccessMessage(direction, canExecuteMoveInWeb),
                    DirectionTitle = direction.Title,
                    DestinationConfigurationSummary = CreateMovePreflightDestinationSummary(request, direction),
                    CanExecuteMoveInWeb = canExecuteMoveInWeb
                });
            });
        }

        /// <summary>
        /// Error body for the GET endpoint; only IsSuccess and Message are set.
        /// </summary>
        private static AdminProjectMovePreflightResponseViewModel CreateMovePreflightError(string message)
        {
            return new AdminProjectMovePreflightResponseViewModel
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// CanExecuteMoveInWeb is always false in a validation error, so the UI cannot offer
        /// execution after a failed check.
        /// </summary>
        private static AdminProjectMovePreflightValidationResponse CreateMovePreflightValidationError(string message, string? directionTitle = null)
        {
            return new AdminProjectMovePreflightValidationResponse
            {
                IsSuccess = false,
                Message = message,
                DirectionTitle = directionTitle ?? string.Empty,
                CanExecuteMoveInWeb = false
            };
        }

        /// <summary>
        /// SQL Server is checked first, so a project with both flags set counts as SQL Server; with
        /// neither flag set the unknown kind is returned and no direction is offered.
        /// </summary>
        private static string ResolveMovePreflightSourceKind(Project project)
        {
            if (project.Settings.IsSqlServerDatabase)
            {
                return MovePreflightSqlServerKind;
            }

            if (project.Settings.IsVistaDBDatabase)
            {
                return "vistadb";
            }

            return MovePreflightUnknownKind;
        }

        /// <summary>
        /// Each known source kind gets exactly two directions, one per destination kind, including
        /// a move to the same kind; an unknown kind gets an empty array.
        /// </summary>
        private static AdminProjectMovePreflightDirectionViewModel[] CreateMovePreflightDirections(string sourceKind)
        {
            return sourceKind switch
            {
                MovePreflightSqlServerKind =>
                [
                    CreateMovePreflightDirection("sql-to-vistadb", MovePreflightSqlServerKind, "vistadb"),
                    CreateMovePreflightDirection("sql-to-sql", MovePreflightSqlServerKind, MovePreflightSqlServerKind)
                ],
                "vistadb" =>
                [
                    CreateMovePreflightDirection("vistadb-to-sql", "vistadb", MovePreflightSqlServerKind),
                    CreateMovePreflightDirection("vistadb-to-vistadb", "vistadb", "vistadb")
                ],
                _ => []
            };
        }

        /// <summary>
        /// Builds the view model for one direction from its kinds. Example: ("sql-to-vistadb", SQL
        /// Server kind, "vistadb") gives Title "SQL Server -&gt; Dateiprojekt (VistaDB)". The
        /// source side is always marked automatic, as it is taken from the opened project.
        /// </summary>
        private static AdminProjectMovePreflightDirectionViewModel CreateMovePreflightDirection(string key, string sourceKind, string destinationKind)
        {
            var sourceLabel = GetMovePreflightDatabaseLabel(sourceKind);
            var destinationLabel = GetMovePreflightDatabaseLabel(destinationKind);

            return new AdminProjectMovePreflightDirectionViewModel
            {
                Key = key,
                Title = sourceLabel + " -> " + destinationLabel,
                SourceDatabaseKind = sourceKind,
                SourceDatabaseLabel = sourceLabel,
                SourceConfigurationLabel = GetMovePreflightConfigurationLabel(sourceKind),
                SourceConfigurationNote = "Die Quelle wird wie im Windows-Assistenten aus dem geöffneten Projekt übernommen.",
                SourceConfigurationIsAutomatic = true,
                DestinationDatabaseKind = destinationKind,
                DestinationDatabaseLabel = destinationLabel,
                DestinationConfigurationLabel = GetMovePreflightConfigurationLabel(destinationKind),
                DestinationConfigurationInputKind = GetMovePreflightDestinationInputKind(destinationKind),
                DestinationConfigurationRequiredFields = GetMovePreflightRequiredFields(destinationKind),
                Description = "Entspricht einer Richtung aus dem Windows-Umzugsassistenten."
            };
        }

        /// <summary>
        /// Maps a kind to its display label; any kind other than the two known ones gets the
        /// unknown label.
        /// </summary>
        private static string GetMovePreflightDatabaseLabel(string kind)
        {
            return kind switch
            {
                MovePreflightSqlServerKind => "SQL Server",
                "vistadb" => "Dateiprojekt (VistaDB)",
                _ => "Unbekannt"
            };
        }

        private static string GetMovePreflightConfigurationLabel(string kind)
        {
            return kind switch
            {
                MovePreflightSqlServerKind => "SQL-Server-Verbindung",
                "vistadb" => "VistaDB-Projektdatei",
                _ => "Unbekannte Konfiguration"
            };
        }

        /// <summary>
        /// The destination input kind chosen here later decides which validation, password step,
        /// summary format and success text apply; an unknown kind maps to the unknown kind
        /// constant.
        /// </summary>
        private static string GetMovePreflightDestinationInputKind(string kind)
        {
            return kind switch
            {
                MovePreflightSqlServerKind => MovePreflightSqlServerInputKind,
                "vistadb" => MovePreflightVistaDbInputKind,
                _ => MovePreflightUnknownKind
            };
        }

        /// <summary>
        /// Returns a human-readable description of the destination fields the UI has to collect.
        /// </summary>
        private static string GetMovePreflightRequiredFields(string kind)
        {
            return kind switch
            {
                MovePreflightSqlServerKind => "Server, Datenbank, Authentifizierung und optional getrennte Benutzerverbindung.",
                "vistadb" => "Pfad zur Ziel-Projektdatei.",
                _ => "Keine Zielkonfiguration verfügbar."
            };
        }

        /// <summary>
        /// Builds a one-line summary of the destination for the response. Example: server "db01",
        /// database "Projects" and integrated security give "db01 / Projects /
        /// Windows-Authentifizierung"; a null server or database name is rendered as empty text by
        /// string.Format.
        /// </summary>
        private static string CreateMovePreflightDestinationSummary(AdminProjectMovePreflightValidationRequest request, AdminProjectMovePreflightDirectionViewModel direction)
        {
            return direction.DestinationConfigurationInputKind switch
            {
                MovePreflightVistaDbInputKind => (request.DestinationVistaDbFilePath ?? string.Empty).Trim(),
                MovePreflightSqlServerInputKind => string.Format(
                    "{0} / {1} / {2}",
                    request.DestinationSqlServerName?.Trim(),
                    request.DestinationSqlServerDatabaseName?.Trim(),
                    request.DestinationSqlServerUseIntegratedSecurity ? "Windows-Authentifizierung" : "SQL-Server-Authentifizierung"),
                _ => string.Empty
            };
        }

        /// <summary>
        /// The upgrade message takes priority over the direction count, so an upgradeable project
        /// never reports "no direction" even though its list is empty.
        /// </summary>
        private static string CreateMovePreflightMessage(bool requiresUpgrade, int directionCount)
        {
            if (requiresUpgrade)
            {
                return "Das Projekt muss vor dem Umzug aktualisiert werden.";
            }

            if (directionCount <= 0)
            {
                return "Für diesen Projektdatenbanktyp ist keine Umzugsrichtung verfügbar.";
            }

            return "Der Projektumzug kann vorbereitet werden. Ziele können nach erfolgreicher Zielprüfung direkt ausgeführt werden.";
        }

        /// <summary>
        /// When the direction cannot run in the web UI, the message says it can only be checked,
        /// whatever the destination kind.
        /// </summary>
        private static string CreateMovePreflightValidationSuccessMessage(AdminProjectMovePreflightDirectionViewModel direction, bool canExecuteMoveInWeb)
        {
            if (!canExecuteMoveInWeb)
            {
                return "Die Zielkonfiguration ist vollständig. Diese Umzugsrichtung kann in der Web-Oberfläche aktuell nur geprüft werden.";
            }

            return direction.DestinationConfigurationInputKind switch
            {
                MovePreflightSqlServerInputKind => "Die SQL-Zieldatenbank ist leer. Der Umzug kann aus der Web-Oberfläche gestartet werden.",
                MovePreflightVistaDbInputKind => "Die VistaDB-Zieldatei ist gültig. Der Umzug kann aus der Web-Oberfläche gestartet werden.",
                _ => "Die Zielkonfiguration ist vollständig. Der Umzug kann aus der Web-Oberfläche gestartet werden."
            };
        }

        /// <summary>
        /// Returns an empty string when the destination is valid and a message otherwise; a
        /// direction with no known input kind always yields a message, so it can never pass
        /// validation.
        /// </summary>
        private static string ValidateMovePreflightDestination(Project project, AdminProjectMovePreflightValidationRequest request, AdminProjectMovePreflightDirectionViewModel direction)
        {
            return direction.DestinationConfigurationInputKind switch
            {
                MovePreflightVistaDbInputKind => ValidateMovePreflightVistaDbDestination(project, request),
                MovePreflightSqlServerInputKind => ValidateMovePreflightSqlServerDestination(request),
                _ => "Für diese Umzugsrichtung ist keine Zielprüfung verfügbar."
            };
        }

        /// <summary>
        /// The path is trimmed before any check, and Project.IsValidDatabaseFilePath decides
        /// whether it is acceptable. A path that passes is rejected only if it resolves to the
        /// source project's own database file.
        /// </summary>
        private static string ValidateMovePreflightVistaDbDestination(Project project, AdminProjectMovePreflightValidationRequest request)
        {
            var destinationPath = (request.DestinationVistaDbFilePath ?? string.Empty).Trim();
            if (!Project.IsValidDatabaseFilePath(destinationPath))
            {
                return "Bitte geben Sie eine vorhandene VistaDB-Ziel-Projektdatei an.";
            }

            return IsSameVistaDbProjectDatabase(project, destinationPath)
                ? "Die VistaDB-Zieldatei muss sich von der Quelldatenbank unterscheiden."
                : string.Empty;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins. Example: with integrated
        /// security on, a blank user name is accepted and the next check is the new-database name.
        /// </summary>
        private static string ValidateMovePreflightSqlServerDestination(AdminProjectMovePreflightValidationRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.DestinationSqlServerName))
            {
                return "Bitte geben Sie den SQL-Servernamen an.";
            }

            if (string.IsNullOrWhiteSpace(request.DestinationSqlServerDatabaseName))
            {
                return "Bitte geben Sie die SQL-Datenbank an.";
            }

            if (!request.DestinationSqlServerUseIntegratedSecurity && string.IsNullOrWhiteSpace(request.DestinationSqlServerUserName))
            {
                return "Bitte geben Sie den SQL-Benutzernamen an.";
            }

            // Database name rules are applied only when the request asks for the database to be
            // created.
            if (request.DestinationSqlServerCreateDatabase)
            {
                var createDatabaseNameError = SqlServerDatabaseProvisioningHelper.ValidateNewDatabaseName(request.DestinationSqlServerDatabaseName);
                if (!string.IsNullOrEmpty(createDatabaseNameError))
                {
                    return createDatabaseNameError;
                }
            }

            // A configuration is built just to prove it can be created; on success it is disposed
            // at once, because validation keeps nothing for a later execute call.
            if (!TryCreateMovePreflightSqlServerDestinationConfiguration(request, out var destinationConfiguration, out var destinationConfigurationError))
            {
                return destinationConfigurationError;
            }

            destinationConfiguration?.Dispose();
            return string.Empty;
        }

        /// <summary>
        /// Only a VistaDB source with a base folder can collide with a destination file; in every
        /// other case the paths are treated as different.
        /// </summary>
        private static bool IsSameVistaDbProjectDatabase(Project project, string destinationFilePath)
        {
            if (!project.Settings.IsVistaDBDatabase || project.BaseFolderPath == null)
            {
                return false;
            }

            // The source database file is the fixed VistaDB file name inside the project folder.
            // Both paths are made absolute and compared without case, so a relative destination
            // path is resolved against the process's current directory first.
            var sourceDatabasePath = Path.Combine(project.BaseFolderPath.FullName, Project.FixVistaDBFileName);
            return string.Equals(
                Path.GetFullPath(sourceDatabasePath),
                Path.GetFullPath(destinationFilePath),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
