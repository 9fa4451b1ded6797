/*
 * Commits, previews and helpers for AI-driven changes to a project's glossary and presentation
 * settings. The glossary commit steps check permission first. They then reload the stored glossary
 * and compare its version-and-revision fingerprint with the one saved in the preview draft. Each
 * step then writes a whole new document through the settings store, reporting every failure as an
 * AiActionException code. The presentation-settings steps validate, normalize and permission-check
 * a request, and diff it field by field for the preview. They then store canonical settings plus a
 * fingerprint of the current state, which the commit hands to the update call so it can detect
 * changes made since the preview.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Applies a prepared entry edit: the entry is rebuilt from the draft's arguments, not from
    /// fresh input, and swapped into the current document by id.
    /// </summary>
    private JObject CommitProjectGlossaryUpdate(Project project, User? user, AiActionPreviewDraft draft)
    {
        EnsureCanManageGlossary(project, user);
        var document = EnsureGlossaryUnchanged(project, draft);
        var entry = EntryFromPrepared(draft.Arguments);
        // The fingerprint only tracks revision, so the target entry's existence is checked on its
        // own; a missing id is a conflict, not an argument error.
        if (!document.Entries.Any(item => item.Id == entry.Id))
        {
            throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        }
        // Select keeps the order and count of entries; only the one with the matching id is
        // replaced.
        var entries = document.Entries.Select(item => item.Id == entry.Id ? entry : item).ToArray();
        // The revision is left as loaded, so SaveGlossary passes it as the expected revision for
        // the store's check.
        SaveGlossary(project, document with { Entries = entries });
        return Result(entry, ProjectGlossaryLocalization.Saved);
    }

    private JObject CommitProjectGlossaryDelete(Project project, User? user, AiActionPreviewDraft draft)
    {
        EnsureCanManageGlossary(project, user);
        var document = EnsureGlossaryUnchanged(project, draft);
        var entryId = draft.Arguments["entryId"]!.Value<Guid>();
        var current = document.Entries.FirstOrDefault(item => item.Id == entryId)
            ?? throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        SaveGlossary(project, document with
        {
            Entries = document.Entries.Where(item => item.Id != entryId).ToArray()
        });
        // The result describes the removed entry as it stood before deletion, including its last
        // content version.
        return Result(current, ProjectGlossaryLocalization.Deleted);
    }

    private JObject CommitProjectGlossaryImport(Project project, User? user, AiActionPreviewDraft draft)
    {
        EnsureCanManageGlossary(project, user);
        var current = EnsureGlossaryUnchanged(project, draft);
        // An import replaces the whole document with the decoded one, so entries absent from the
        // JSON are dropped.
        var decoded = new ProjectGlossaryDocumentCodec()
            .Decode(draft.Arguments["documentJson"]!.Value<string>()!);
        if (!decoded.IsValid || decoded.Document is null)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // Whatever revision the imported JSON carries is overwritten with the loaded one, so the
        // save is checked against the revision seen in the preview.
        SaveGlossary(project, decoded.Document with { Revision = current.Revision });
        // itemId is Guid.Empty because the target is the whole glossary; objectVersion is the
        // loaded revision plus one, e.g. revision 4 reports 5.
        return new JObject
        {
            ["message"] = ProjectGlossaryLocalization.ImportSummary(decoded.Document.Entries.Count),
            ["entityType"] = "project-glossary",
            ["itemId"] = Guid.Empty,
            ["url"] = "/project/settings/glossary",
            ["objectVersion"] = current.Revision + 1,
        };
    }

    /// <summary>
    /// A store result that is invalid or has no document is reported as ConflictingTarget rather
    /// than as bad arguments.
    /// </summary>
    private static ProjectGlossaryDocument LoadGlossary(Project project)
    {
        var result = new ProjectGlossarySettingsStore().Load(project);
        if (!result.IsValid || result.Document is null)
        {
            throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        }
        return result.Document;
    }

    private static ProjectGlossaryDocument EnsureGlossaryUnchanged(
        Project project,
        AiActionPreviewDraft draft)
    {
        var current = LoadGlossary(project);
        // Ordinal comparison of fingerprints: a draft made at "project-glossary:v1:r7" fails if
        // the stored glossary has since moved to r8.
        if (!string.Equals(GlossaryFingerprint(current), draft.TargetFingerprint, StringComparison.Ordinal))
        {
            throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        }
        return current;
    }

    private static void SaveGlossary(Project project, ProjectGlossaryDocument document)
    {
        // The document's own revision is passed as the expected revision; any unsuccessful save
        // becomes ConflictingTarget.
        var result = new ProjectGlossarySettingsStore().Save(project, document, document.Revision);
        if (!result.IsSuccess)
        {
            throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        }
    }

    private static void ValidateGlossary(ProjectGlossaryDocument document)
    {
        var result = new ProjectGlossaryDocumentCodec().Validate(document);
        if (!result.IsValid)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
    }

    /// <summary>
    /// Builds an entry from raw action arguments with bounds checks; the id and timestamp come from
    /// the caller, and the codec normalizes the result.
    /// </summary>
    private static ProjectGlossaryEntry ReadGlossaryEntry(
        JObject arguments,
        Guid id,
        ProjectGlossaryEntry? existing,
        DateTime now)
    {
        var kind = ReadEnum<ProjectGlossaryTermKind>(arguments, "kind");
        var locale = ReadString(arguments, "locale", 16);
        var alias = ReadString(arguments, "alias", 160);
        var canonical = ReadString(arguments, "canonicalTerm", 240);
        // Description is optional: a missing or non-string token becomes null, and the text is
        // trimmed before the 1000-character limit is checked.
        var description = arguments["description"]?.Type == JTokenType.String
            ? arguments["description"]!.Value<string>()?.Trim()
            : null;
        if (description?.Length > 1000)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // Priority defaults to 0 and must lie between -100 and 100 inclusive.
        var priority = arguments["priority"]?.Value<int?>() ?? 0;
        if (priority is < -100 or > 100)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // A missing or null isActive makes the entry active.
        var active = arguments["isActive"]?.Value<bool?>() ?? true;
        // Content version counts edits: a new entry starts at 1 and an entry at version 3 becomes
        // 4; CreatedUtc is kept from the existing entry, and UpdatedUtc is set to now.
        return ProjectGlossaryDocumentCodec.Normalize(new ProjectGlossaryEntry(
            id,
            ProjectGlossaryScopeKind.CurrentProject,
            (existing?.ContentVersion ?? 0) + 1,
            kind,
            locale,
            alias,
            canonical,
            description,
            priority,
            active,
            existing?.CreatedUtc ?? now,
            now));
    }

    /// <summary>
    /// Reads back the keys written by Arguments (expectedRevision aside) without re-running the
    /// bounds checks; description may be null.
    /// </summary>
    private static ProjectGlossaryEntry EntryFromPrepared(JObject arguments) =>
        new(
            arguments["entryId"]!.Value<Guid>(),
            ProjectGlossaryScopeKind.CurrentProject,
            arguments["contentVersion"]!.Value<int>(),
            Enum.Parse<ProjectGlossaryTermKind>(arguments["kind"]!.Value<string>()!),
            arguments["locale"]!.Value<string>()!,
            arguments["alias"]!.Value<string>()!,
            arguments["canonicalTerm"]!.Value<string>()!,
            arguments["description"]?.Value<string>(),
            arguments["priority"]!.Value<int>(),
            arguments["isActive"]!.Value<bool>(),
            AsUtc(arguments["createdUtc"]!.Value<DateTime>()),
            AsUtc(arguments["updatedUtc"]!.Value<DateTime>()));

    /// <summary>
    /// Relabels a non-UTC value as UTC without shifting the clock value, so 10:00 Local stays 10:00
    /// but is marked Utc.
    /// </summary>
    private static DateTime AsUtc(DateTime value) =>
        value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Utc);

    /// <summary>
    /// Kind is stored as its enum name so EntryFromPrepared can restore it with Enum.Parse.
    /// </summary>
    private static JObject Arguments(ProjectGlossaryEntry entry, long revision) =>
        new()
        {
            ["entryId"] = entry.Id,
            ["expectedRevision"] = revision,
            ["contentVersion"] = entry.ContentVersion,
            ["kind"] = entry.Kind.ToString(),
            ["locale"] = entry.Locale,
            ["alias"] = entry.Alias,
            ["canonicalTerm"] = entry.CanonicalTerm,
            ["description"] = entry.Description,
            ["priority"] = entry.Priority,
            ["isActive"] = entry.IsActive,
            ["createdUtc"] = entry.CreatedUtc,
            ["updatedUtc"] = entry.UpdatedUtc,
        };

    /// <summary>
    /// Single-entry preview: the title shows the alias mapping to its canonical term, and the
    /// change always needs an explicit commit.
    /// </summary>
    private static JObject Preview(
        string operation,
        ProjectGlossaryEntry entry,
        string summary,
        AiActionRiskClass risk) =>
        new()
        {
            ["summary"] = summary,
            ["operation"] = operation,
            ["entityType"] = "project-glossary-entry",
            ["title"] = $"{entry.Alias} → {entry.CanonicalTerm}",
            ["affectedObjectCount"] = 1,
            ["riskClass"] = risk.ToString(),
            ["requiresExplicitCommit"] = true,
        };

    /// <summary>
    /// The edit link uses the "D" GUID format (hyphenated, 36 characters); objectVersion is the
    /// entry's content version, not the document revision.
    /// </summary>
    private static JObject Result(ProjectGlossaryEntry entry, string message) =>
        new()
        {
            ["message"] = message,
            ["entityType"] = "project-glossary-entry",
            ["itemId"] = entry.Id,
            ["title"] = entry.Alias,
            ["url"] = $"/project/settings/glossary?edit={entry.Id:D}",
            ["objectVersion"] = entry.ContentVersion,
        };

    /// <summary>
    /// A missing, null or negative expectedRevision is rejected; 0 is accepted.
    /// </summary>
    private static long ReadRevision(JObject arguments)
    {
        if (arguments["expectedRevision"]?.Value<long?>() is not { } revision || revision < 0)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        return revision;
    }

    /// <summary>
    /// Non-string tokens are treated as absent. The value is trimmed, then rejected if empty,
    /// whitespace-only or longer than the maximum, e.g. a 17-character locale when the maximum is
    /// 16.
    /// </summary>
    private static string ReadString(JObject arguments, string name, int maximum)
    {
        var value = arguments[name]?.Type == JTokenType.String
            ? arguments[name]!.Value<string>()?.Trim()
            : null;
        if (string.IsNullOrWhiteSpace(value) || value.Length > maximum)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        return value;
    }

    /// <summary>
    /// Reuses the glossary controller's static CanManage check; a denial becomes NotAllowed.
    /// </summary>
    private static void EnsureCanManageGlossary(Project project, User? user)
    {
        if (!ProjectGlossaryController.CanManage(project, user))
        {
            throw new AiActionException(AiActionErrorCode.NotAllowed);
        }
    }

    /// <summary>
    /// Only version and revision go into the fingerprint, so any saved change that advances the
    /// revision invalidates older drafts.
    /// </summary>
    private static string GlossaryFingerprint(ProjectGlossaryDocument document) =>
        $"project-glossary:v{document.Version}:r{document.Revision}";

    /// <summary>
    /// Gives the model the current settings, the user's permission flags, numeric limits and
    /// allowed enum names; it returns null when the user may not update presentation settings.
    /// </summary>
    internal JObject? CreatePresentationSettingsActionContext(Project project, User? user)
    {
        if (!PresentationSettings.CanUpdate(project, user))
        {
            return null;
        }
        var context = new JObject
        {
            ["settings"] = PresentationSettingsJson(PresentationSettings.GetState(project)),
            ["canManageProjectFeatures"] = PresentationSettings.CanManageFeatures(user),
            ["canManageRequirements"] = PresentationSettings.CanManageRequirements(project, user),
            ["canManageTrashRetention"] = PresentationSettings.CanManageTrashRetention(project, user),
            ["minimumTrashRetentionDays"] = 7,
            ["maximumTrashRetentionDays"] = 365,
            ["webClientExperienceProfiles"] = new JArray(Enum.GetNames<ProjectWebExperienceProfile>()),
            ["textEditorModes"] = new JArray(Enum.GetValues<TextEditorMode>().Distinct().Select(mode => mode.DeclaredName())),
            ["dashboardUsages"] = new JArray(Enum.GetValues<DashboardUsage>().Distinct().Select(usage => usage.DeclaredName())),
            ["maximumLabelLength"] = 500,
        };
        return context;
    }

    private AiActionPreviewHandle PrepareProjectPresentationSettingsUpdate(
        Project project,
        User? user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        EnsureProperties(arguments, new[] { "settings" });
        // Settings must be a JSON object; any other token type is rejected.
        if (arguments["settings"] is not JObject settings)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        EnsureProperties(settings, PresentationSettingProperties);
        // Permission is checked only after the argument shape passes, so malformed input reports
        // InvalidArguments even for users without access.
        if (!PresentationSettings.CanUpdate(project, user))
        {
            throw new AiActionException(AiActionErrorCode.NotAllowed);
        }
        var requested = ReadPresentationSettings(settings, project.Settings.ShowWindowsWebLinks);
        if (PresentationSettings.Validate(requested) != ProjectPresentationSettingsCode.Success)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // Normalization runs only on validated input, and features are then resolved against the
        // current UI state before permission checks.
        requested = PresentationSettings.Normalize(requested);
        var current = PresentationSettings.GetState(project);
        requested = requested with
        {
            Ui = ProjectPresentationSettingsService.ResolveFeatures(requested.Ui, current.Ui)
        };
        // Trash-retention permission is needed only when the requested day count differs from the
        // current one; an unchanged value passes without it.
        if (!PresentationSettings.CanApplyFeatures(user, requested.Ui, current.Ui)
            || (requested.Ui.TrashRetentionDays != current.Ui.TrashRetentionDays
                && !PresentationSettings.CanManageTrashRetention(project, user)))
        {
            throw new AiActionException(AiActionErrorCode.NotAllowed);
        }
        var currentJson = PresentationSettingsJson(current);
        var canonicalJson = PresentationSettingsJson(requested);
        // Each setting is compared as JSON with DeepEquals; if only two fields differ, changes
        // holds two before/after pairs.
        var changes = new JArray(PresentationSettingProperties
            .Where(name => !JToken.DeepEquals(currentJson[name], canonicalJson[name]))
            .Select(name => new JObject
            {
                ["field"] = name,
                ["before"] = currentJson[name]?.DeepClone(),
                ["after"] = canonicalJson[name]?.DeepClone(),
            }));
        // affectedObjectCount is 0 when nothing differs and 1 otherwise, because all fields belong
        // to one configuration object.
        var preview = new JObject
        {
            ["summary"] = AiActionLocalization.PreviewUpdateProjectPresentationSettings(changes.Count),
            ["operation"] = "update",
            ["entityType"] = ProjectConfigurationEntityType,
            ["changes"] = changes,
            ["affectedObjectCount"] = changes.Count != 0 ? 1 : 0,
            ["changedFieldCount"] = changes.Count,
            ["riskClass"] = AiActionRiskClass.Configuration.ToString(),
            ["requiresExplicitCommit"] = true,
        };
        // The draft stores the canonical, resolved settings rather than the raw input, together
        // with a fingerprint of the state the preview was computed from.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.presentation-settings.update",
            key,
            new JObject { ["settings"] = canonicalJson },
            ProjectPresentationSettingsService.Fingerprint(current),
            preview,
            PreviewLifetime));
    }

    /// <summary>
    /// Re-reads the stored canonical settings and lets the update service compare the draft
    /// fingerprint with the current state before writing.
    /// </summary>
    private JObject CommitProjectPresentationSettingsUpdate(Project project, User? user, AiActionPreviewDraft draft)
    {
        if (draft.Arguments["settings"] is not JObject settings)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        var requested = ReadPresentationSettings(settings, true);
        var result = PresentationSettings.Update(project, user, requested, draft.TargetFingerprint);
        // Result codes are mapped in order: a state changed since the preview becomes
        // ConflictingTarget, Denied becomes NotAllowed, and any other non-success code becomes
        // InvalidArguments.
        if (result.Code == ProjectPresentationSettingsCode.ChangedSincePreview)
        {
            throw new AiActionException(AiActionErrorCode.ConflictingTarget);
        }
        if (result.Code == ProjectPresentationSettingsCode.Denied)
        {
            throw new AiActionException(AiActionErrorCode.NotAllowed);
        }
        if (result.Code != ProjectPresentationSettingsCode.Success)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // objectVersion is the fingerprint of the resulting state, and changed reports whether the
        // update actually altered anything.
        return new JObject
        {
            ["message"] = AiActionLocalization.UpdatedProjectPresentationSettings,
            ["entityType"] = ProjectConfigurationEntityType,
            ["changed"] = result.WasChanged,
            ["url"] = "/project/settings",
            ["objectVersion"] = ProjectPresentationSettingsService.Fingerprint(result.State),
        };
    }
}
