/*
 * Turns AI action arguments into two-step edits of a project's change-intelligence data, for
 * change manifests and change mappings. Each prepare method checks access, loads the document,
 * builds a save or delete request, dry-runs it through ChangeIntelligenceEditor and stores a
 * preview draft holding normalized arguments plus a fingerprint of the loaded document. Each
 * commit method takes such a draft, repeats the access check, compares the current document with
 * the draft through EnsureChangeIntelligenceUnchanged, rebuilds the request from the stored
 * arguments and applies it. Manifest arguments round-trip through ChangeManifestArguments and
 * ChangeManifestRequestFromPrepared, so the key names and value formats of those two methods must
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Code.AI.Actions {
    public sealed partial class AiProjectActionService {
        /// <summary>
        /// Builds an update preview for one manifest. The request carries the revision read now, so
        /// the later save is tied to the document version the preview was built from.
        /// </summary>
        private AiActionPreviewHandle PrepareChangeManifestUpdate(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments) {
            EnsureCanManageChangeIntelligence(project, user);
            // With includeId set, manifestId joins the nine manifest field names that the
            // arguments are checked against.
            EnsureChangeManifestProperties(arguments, includeId: true);
            var loaded = LoadChangeIntelligence(project);
            var manifestId = ReadGuid(arguments, "manifestId");
            // The target must be present in the document loaded here; an unknown id fails with
            // TargetNotFound before any request is built.
            var existing = loaded.Manifests.FirstOrDefault(item => item.Id == manifestId)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
            SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest request;
            try {
                // Only AiActionException is caught: the raw arguments are logged under the
                // "change-manifest" label and the same exception is rethrown, so the caller still
                // sees the original error code.
                request = ReadChangeManifestRequest(arguments, loaded.Revision, existing);
            } catch (AiActionException exception) {
                LogChangeIntelligenceInputFailure("change-manifest", arguments, exception);
                throw;
            }
            // PrepareSaveManifest yields the candidate manifest without writing it; its title
            // feeds the preview summary and its fields feed the change list.
            var preparation = ChangeIntelligenceEditor.PrepareSaveManifest(project, request);
            EnsureChangeIntelligencePrepared(preparation);
            // Passing the existing manifest makes the preview show old values next to the
            // candidate's new ones.
            return StoreChangeManifestPreview(actor, key, "project.change-manifest.update", request, preparation.Manifest, loaded,
                AiActionLocalization.PreviewUpdateChangeManifest(preparation.Manifest.Title), existing);
        }

        /// <summary>
        /// Builds a delete preview. Only manifestId is checked, and the stored draft holds just
        /// that id and the revision read now as expectedRevision, the two keys
        /// CommitChangeManifestDelete reads back.
        /// </summary>
        private AiActionPreviewHandle PrepareChangeManifestDelete(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments) {
            EnsureCanManageChangeIntelligence(project, user);
            EnsureProperties(arguments, "manifestId");
            var loaded = LoadChangeIntelligence(project);
            var manifestId = ReadGuid(arguments, "manifestId");
            var existing = loaded.Manifests.FirstOrDefault(item => item.Id == manifestId)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
            var request = new SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeEntityDeleteRequest {
                Id = manifestId,
                Revision = loaded.Revision
            };
            // The delete is dry-run with the Manifest kind only so that
            // EnsureChangeIntelligencePrepared can check it; the preparation object itself is not
            // kept.
            EnsureChangeIntelligencePrepared(ChangeIntelligenceEditor.PrepareDelete(project, request,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectChangeEntityKind.Manifest));
            // Deletes are stored with the Destructive risk class, while saves built by
            // StoreChangeManifestPreview use ApplyWrite.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.change-manifest.delete", key, new JObject {
                ["manifestId"] = manifestId,
                ["expectedRevision"] = loaded.Revision
            }, ChangeIntelligenceFingerprint(loaded), ChangeIntelligencePreview("delete", "change-manifest", existing.Title,
                AiActionLocalization.PreviewDeleteChangeManifest(existing.Title), AiActionRiskClass.Destructive), PreviewLifetime));
        }

        /// <summary>
        /// Applies a stored manifest save draft. WasCreated on the result picks the created or
        /// updated message, and objectVersion is the request revision plus one, e.g. a draft
        /// prepared at revision 7 reports 8.
        /// </summary>
        private JObject CommitChangeManifestSave(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionPreviewDraft draft) {
            EnsureCanManageChangeIntelligence(project, user);
            // Its returned document is not needed here; the call stands for the check that the
            // document still matches the draft's fingerprint before anything is rebuilt or
            // written.
            EnsureChangeIntelligenceUnchanged(project, draft);
            var request = ChangeManifestRequestFromPrepared(draft.Arguments);
            var result = ChangeIntelligenceEditor.SaveManifest(project, request);
            EnsureChangeIntelligenceMutation(result);
            // The reported title comes from the replayed request, not from the stored result.
            var title = request.Title;
            // The "D" format writes the id as hyphenated hex digits for the editManifest query
            // value.
            return new JObject {
                ["message"] = result.WasCreated ? AiActionLocalization.CreatedChangeManifest(title) : AiActionLocalization.UpdatedChangeManifest(title),
                ["entityType"] = "change-manifest",
                ["itemId"] = result.EntityId,
                ["title"] = title,
                ["url"] = $"/project/settings/change-intelligence?editManifest={result.EntityId:D}",
                ["objectVersion"] = request.Revision + 1
            };
        }

        /// <summary>
        /// Applies a stored manifest delete draft. The manifest is looked up again in the freshly
        /// loaded document, and its title is read before deletion so the message can still name it.
        /// </summary>
        private JObject CommitChangeManifestDelete(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionPreviewDraft draft) {
            EnsureCanManageChangeIntelligence(project, user);
            var loaded = EnsureChangeIntelligenceUnchanged(project, draft);
            // The null-forgiving reads rely on PrepareChangeManifestDelete having written both
            // manifestId and expectedRevision into the draft.
            var manifestId = draft.Arguments["manifestId"]!.Value<Guid>();
            // A manifest that was present at preview time but is now gone is reported as
            // TargetStale rather than TargetNotFound.
            var existing = loaded.Manifests.FirstOrDefault(item => item.Id == manifestId) ?? throw new AiActionException(AiActionErrorCode.TargetStale);
            // The delete uses the revision stored in the draft, not the one just loaded.
            var result = ChangeIntelligenceEditor.Delete(project, new SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeEntityDeleteRequest {
                Id = manifestId,
                Revision = draft.Arguments["expectedRevision"]!.Value<long>()
            }, SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectChangeEntityKind.Manifest);
            EnsureChangeIntelligenceMutation(result);
            return new JObject {
                ["message"] = AiActionLocalization.DeletedChangeManifest(existing.Title),
                ["entityType"] = "change-manifest",
                ["itemId"] = manifestId,
                ["title"] = existing.Title,
                ["url"] = "/project/settings/change-intelligence",
                ["objectVersion"] = loaded.Revision + 1
            };
        }

        /// <summary>
        /// Builds a "save" preview with a changes list of six fields and stores it. When existing
        /// is null, as on a create, old values are empty strings and the old path count is 0; e.g.
        /// an existing manifest with 3 paths and a candidate with 5 shows "3" to "5". Build
        /// reference, branch and commit are not in the list, though the stored arguments carry
        /// them.
        /// </summary>
        private AiActionPreviewHandle StoreChangeManifestPreview(
            AiActionActorBinding actor,
            string key,
            string capabilityId,
            SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest request,
            SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifest candidate,
            SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeIntelligenceDocument loaded,
            string summary,
            SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifest? existing) {
            var preview = ChangeIntelligencePreview("save", "change-manifest", candidate.Title, summary, AiActionRiskClass.ApplyWrite);
            // Status appears as its localized text, and path counts are formatted with the current
            // culture.
            preview["changes"] = ChangedFields(
                Change("title", existing?.Title ?? string.Empty, candidate.Title),
                Change("changeSourceSystem", existing?.SourceSystem ?? string.Empty, candidate.SourceSystem),
                Change("changeExternalId", existing?.ExternalId ?? string.Empty, candidate.ExternalId),
                Change("changeManifestStatus",
                    existing is null ? string.Empty : SybeNix.WebMvcApplication.Localization.ProjectChangeIntelligenceWebLocalization.Status(existing.Status),
                    SybeNix.WebMvcApplication.Localization.ProjectChangeIntelligenceWebLocalization.Status(candidate.Status)),
                Change("changeChangedUtc", FormatUtc(existing?.ChangedUtc), FormatUtc(candidate.ChangedUtc)),
                Change("changePathCount", (existing?.ChangedPaths.Count ?? 0).ToString(CultureInfo.CurrentCulture), candidate.ChangedPaths.Count.ToString(CultureInfo.CurrentCulture)));
            // The stored arguments come from the request, not from the candidate, so the commit
            // replays exactly what was read from the arguments.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key,
                ChangeManifestArguments(request), ChangeIntelligenceFingerprint(loaded), preview, PreviewLifetime));
        }

        /// <summary>
        /// Turns arguments into a save request. A null existing means creating: the id becomes
        /// Guid.Empty, and the creating flag is passed to ReadChangeText for title, source system
        /// and external id, while the other three text fields always pass false. Each field also
        /// receives the existing value and a length limit.
        /// </summary>
        private static SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest ReadChangeManifestRequest(
            JObject arguments,
            long revision,
            SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifest? existing) {
            var creating = existing is null;
            return new SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest {
                Id = existing?.Id ?? Guid.Empty,
                Revision = revision,
                Title = ReadChangeText(arguments, "title", existing?.Title, creating, AiQuickRowLimit),
                SourceSystem = ReadChangeText(arguments, "sourceSystem", existing?.SourceSystem, creating, AiVariantLimit),
                ExternalId = ReadChangeText(arguments, "externalId", existing?.ExternalId, creating, 300),
                BuildReference = ReadChangeText(arguments, "buildReference", existing?.BuildReference, false, 300),
                Branch = ReadChangeText(arguments, "branch", existing?.Branch, false, 300),
                CommitSha = ReadChangeText(arguments, "commitSha", existing?.CommitSha, false, 300),
                ChangedUtc = ReadChangeUtc(arguments, existing?.ChangedUtc),
                Status = (int)(arguments.Property("status") is null
                    ? existing?.Status ?? SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifestStatus.Recorded
                    : ReadEnum<SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifestStatus>(arguments, "status")),
                ChangedPathsText = string.Join(Environment.NewLine, ReadChangePaths(arguments, existing?.ChangedPaths))
            };
        }

        /// <summary>
        /// Rebuilds a save request from arguments written by ChangeManifestArguments. RoundtripKind
        /// parsing of the "O" string keeps the DateTime kind, so a UTC value stays UTC; status is
        /// parsed from its enum name, and the paths array is joined back into newline-separated
        /// text.
        /// </summary>
        private static SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest ChangeManifestRequestFromPrepared(JObject value) {
            return new SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest {
                Id = value["manifestId"]!.Value<Guid>(),
                Revision = value["expectedRevision"]!.Value<long>(),
                Title = value["title"]!.Value<string>()!,
                SourceSystem = value["sourceSystem"]!.Value<string>()!,
                ExternalId = value["externalId"]!.Value<string>()!,
                BuildReference = value["buildReference"]!.Value<string>()!,
                Branch = value["branch"]!.Value<string>()!,
                CommitSha = value["commitSha"]!.Value<string>()!,
                ChangedUtc = DateTime.Parse(value["changedUtc"]!.Value<string>()!, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                Status = (int)Enum.Parse<SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifestStatus>(value["status"]!.Value<string>()!),
                ChangedPathsText = string.Join(Environment.NewLine, value["changedPaths"]!.Values<string>())
            };
        }

        /// <summary>
        /// Serializes a request into draft arguments. The date is written in round-trip "O" form
        /// with invariant culture, status as its enum name, and paths split on CR and LF with
        /// entries trimmed and blanks dropped, e.g. "a\r\n b \r\n\r\n" becomes ["a","b"]; null text
        /// gives an empty array.
        /// </summary>
        private static JObject ChangeManifestArguments(SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeManifestSaveRequest request) {
            return new JObject {
                ["manifestId"] = request.Id,
                ["expectedRevision"] = request.Revision,
                ["title"] = request.Title,
                ["sourceSystem"] = request.SourceSystem,
                ["externalId"] = request.ExternalId,
                ["buildReference"] = request.BuildReference,
                ["branch"] = request.Branch,
                ["commitSha"] = request.CommitSha,
                ["changedUtc"] = request.ChangedUtc.ToString("O", CultureInfo.InvariantCulture),
                ["status"] = ((SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifestStatus)request.Status).ToString(),
                ["changedPaths"] = new JArray((request.ChangedPathsText ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            };
        }

        private static void EnsureChangeManifestProperties(JObject arguments, bool includeId) {
            var properties = new List<string> { "title", "sourceSystem", "externalId", "buildReference", "branch", "commitSha", "changedUtc", "status", "changedPaths" };
            if (includeId) {
                properties.Add("manifestId");
            }
            EnsureProperties(arguments, properties.ToArray());
        }

        /// <summary>
        /// Shows the value to the minute with a literal UTC suffix and no time-zone conversion;
        /// null gives an empty string so create previews show a blank old value.
        /// </summary>
        private static string FormatUtc(DateTime? value) => value?.ToString("yyyy-MM-dd HH:mm 'UTC'", CultureInfo.CurrentCulture) ?? string.Empty;

        /// <summary>
        /// Builds a create preview for a mapping. Null existing and null selection arrays are
        /// passed to ReadChangeMappingRequest, and the null existing is passed on so the preview's
        /// old values are blank.
        /// </summary>
        private AiActionPreviewHandle PrepareChangeMappingCreate(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments) {
            EnsureCanManageChangeIntelligence(project, user);
            EnsureChangeMappingProperties(arguments, includeId: false);
            var loaded = LoadChangeIntelligence(project);
            SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeMappingSaveRequest request;
            try {
                request = ReadChangeMappingRequest(arguments, loaded.Revision, null, null, null);
            } catch (AiActionException exception) {
                LogChangeIntelligenceInputFailure("change-mapping", arguments, exception);
                throw;
            }
            // Unlike the manifest path, mapping preparation also takes the user.
            var preparation = ChangeIntelligenceEditor.PrepareSaveMapping(project, user, request);
            EnsureChangeIntelligencePrepared(preparation);
            return StoreChangeMappingPreview(actor, key, "project.change-mapping.create", request, preparation.Mapping, loaded,
                AiActionLocalization.PreviewCreateChangeMapping(preparation.Mapping.Title), null);
        }

        /// <summary>
        /// Builds an update preview for one mapping, using the editor model opened on that mapping
        /// to supply the ids of the requirements and test cases it marks as selected.
        /// </summary>
        private AiActionPreviewHandle PrepareChangeMappingUpdate(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments) {
            EnsureCanManageChangeIntelligence(project, user);
            EnsureChangeMappingProperties(arguments, includeId: true);
            var loaded = LoadChangeIntelligence(project);
            var mappingId = ReadGuid(arguments, "mappingId");
            var existing = loaded.Mappings.FirstOrDefault(item => item.Id == mappingId)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
            var editorModel = ChangeIntelligenceEditor.CreateModel(project, user, true, null, mappingId);
            // The model must come from a valid stored document at the same revision as the one
            // just loaded and must include a mapping editor; otherwise the data changed between
            // the two reads and the call fails with TargetStale.
            if (!editorModel.StoredDocumentIsValid || editorModel.Revision != loaded.Revision || editorModel.MappingEditor is null) {
                throw new AiActionException(AiActionErrorCode.TargetStale);
            }
            SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeMappingSaveRequest request;
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectChangeIntelligenceMutationPreparation preparation;
            try {
                request = ReadChangeMappingRequest(arguments, loaded.Revision, existing,
                    editorModel.MappingEditor.Requirements.Where(item => item.IsSelected).Select(item => item.Id).ToArray(),
                    editorModel.MappingEditor.TestCases.Where(item => item.IsSelected).Select(item => item.Id).ToArray());
            } catch (AiActionException exception) {
                LogChangeIntelligenceInputFailure("change-mapping", arguments, exception);
                throw;
            }
            preparation = ChangeIntelligenceEditor.PrepareSaveMapping(project, user, request);
            EnsureChangeIntelligencePrepared(preparation);
            return StoreChangeMappingPreview(actor, key, "project.change-mapping.update", request, preparation.Mapping, loaded,
                AiActionLocalization.PreviewUpdateChangeMapping(preparation.Mapping.Title), existing);
        }

        /// <summary>
        /// Builds a mapping delete preview in the same way as the manifest delete: only mappingId
        /// is checked, the dry-run uses the Mapping kind, and the draft holds the id plus
        /// expectedRevision with the Destructive risk class.
        /// </summary>
        private AiActionPreviewHandle PrepareChangeMappingDelete(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments) {
            EnsureCanManageChangeIntelligence(project, user);
            EnsureProperties(arguments, "mappingId");
            var loaded = LoadChangeIntelligence(project);
            var mappingId = ReadGuid(arguments, "mappingId");
            var existing = loaded.Mappings.FirstOrDefault(item => item.Id == mappingId)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
            var request = new SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.ProjectChangeEntityDeleteRequest {
                Id = mappingId,
                Revision = loaded.Revision
            };
            EnsureChangeIntelligencePrepared(ChangeIntelligenceEditor.PrepareDelete(project, request,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectChangeEntityKind.Mapping));
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.change-mapping.delete", key, new JObject {
                ["mappingId"] = mappingId,
                ["expectedRevision"] = loaded.Revision
            }, ChangeIntelligenceFingerprint(loaded), ChangeIntelligencePreview("delete", "change-mapping", existing.Title,
                AiActionLocalization.PreviewDeleteChangeMapping(existing.Title), AiActionRiskClass.Destructive), PreviewLifetime));
        }

        /// <summary>
        /// Applies a stored mapping save draft; it mirrors CommitChangeManifestSave, except that
        /// SaveMapping takes the user and the URL uses the editMapping query key.
        /// </summary>
        private JObject CommitChangeMappingSave(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionPreviewDraft draft) {
            EnsureCanManageChangeIntelligence(project, user);
            // As in the manifest commit, only the check against the draft matters here; the
            // returned document is not used.
            EnsureChangeIntelligenceUnchanged(project, draft);
            var request = ChangeMappingRequestFromPrepared(draft.Arguments);
            var result = ChangeIntelligenceEditor.SaveMapping(project, user, request);
            EnsureChangeIntelligenceMutation(result);
            var title = request.Title;
            return new JObject {
                ["message"] = result.WasCreated ? AiActionLocalization.CreatedChangeMapping(title) : AiActionLocalization.UpdatedChangeMapping(title),
                ["entityType"] = "change-mapping",
                ["itemId"] = result.EntityId,
                ["title"] = title,
                ["url"] = $"/project/settings/change-intelligence?editMapping={result.EntityId:D}",
                ["objectVersion"] = request.Revision + 1
            };
        }
    }
}
