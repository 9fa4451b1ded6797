/*
 * Prepares and commits attribute edits that arrive as JSON arguments for test library items and
 * requirements. The prepare step validates the arguments and has AttributeMutationService plan the
 * edit without applying it. It then stores a preview draft holding the normalized arguments, a
 * fingerprint of the target and a summary. The commit step reads the draft's stored arguments
 * again, resolves the target afresh and checks that the fingerprint still matches before applying.
 * Bad input, missing targets and failure codes from the attribute service are raised as
 * AiActionException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Only plans the edit. The stored arguments are rebuilt from the validated plan rather than
    /// copied from the raw input, so the later commit replays exactly the normalized changes.
    /// </summary>
    private AiActionPreviewHandle PrepareObjectAttributesApply(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor,
        string capabilityId,
        string idempotencyKey,
        JObject arguments)
    {
        EnsureProperties(arguments, "itemKind", "itemId", "attributes", "deletedAttributeIds");
        // The item kind is checked against the capability before any lookup, so a kind this
        // capability does not allow fails as ValidationFailed, not TargetNotFound.
        var (kind, itemId) = ReadAttributeTarget(arguments, capabilityId);
        var target = AttributeMutationService.ResolveTarget(project, kind, itemId)
            ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
        var (inputs, deletions) = ReadObjectAttributeInputs(arguments);
        // This is a dry run. Its Changes and Deletions supply both the preview counts and the
        // arguments stored for the commit.
        var plan = AttributeMutationService.ValidateObjectAttributes(
            project,
            user,
            target,
            inputs,
            deletions,
            TestLibraryAttributeAccessMode.Ai);
        if (!plan.IsSuccess)
            ThrowForAttributeCode(plan.Code);
        // Updated and Overridden both count as changed. For example, a plan with 2 Added, 1
        // Updated, 1 Overridden and 3 deletions gives an affectedObjectCount of 7 and
        // containsRemovals true.
        var added = plan.Changes.Count(change => change.Kind == TestLibraryObjectAttributeChangeKind.Added);
        var changed = plan.Changes.Count(change =>
            change.Kind is TestLibraryObjectAttributeChangeKind.Updated
                or TestLibraryObjectAttributeChangeKind.Overridden);
        // Any deletion raises the risk class from EditableMutation to Structural.
        var risk = plan.Deletions.Count == 0
            ? RuntimeWebMain.AI.Capabilities.AiActionRiskClass.EditableMutation
            : RuntimeWebMain.AI.Capabilities.AiActionRiskClass.Structural;
        // The fingerprint taken here is what the commit compares against, through
        // draft.TargetFingerprint in CommitCheckedAttributeEdit.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            capabilityId,
            idempotencyKey,
            CreateObjectAttributeArguments(target, plan),
            AttributeEditFingerprint(target),
            new JObject
            {
                ["summary"] = RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewApplyObjectAttributes(target.Title, added, changed, plan.Deletions.Count),
                ["operation"] = "apply-object-attributes",
                ["entityType"] = "custom-attribute",
                ["itemId"] = target.Item.ID,
                ["itemKind"] = target.Kind,
                ["title"] = target.Title,
                ["changes"] = new JArray(
                    CountChange("attributes-added", added),
                    CountChange("attributes-updated", changed),
                    CountChange("attributes-removed", plan.Deletions.Count)),
                ["affectedObjectCount"] = added + changed + plan.Deletions.Count,
                ["containsRemovals"] = plan.Deletions.Count > 0,
                ["riskClass"] = risk.ToString(),
                ["requiresExplicitCommit"] = true
            },
            PreviewLifetime));
    }

    /// <summary>
    /// Reads the promoted values from the draft's stored arguments, not from new input. The
    /// result's entity type depends on the capability.
    /// </summary>
    private static JObject CommitPromotedAttributesUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionPreviewDraft draft)
    {
        var (kind, itemId) = ReadAttributeTarget(draft.Arguments, draft.CapabilityId);
        return CommitCheckedAttributeEdit(project, user, draft, kind, itemId, target =>
        {
            var result = AttributeMutationService.UpdatePromoted(
                project,
                user,
                target,
                ReadPromotedAttributeInputs(draft.Arguments),
                TestLibraryAttributeAccessMode.Ai);
            // Any code other than Succeeded throws, so CreateAttributeResult only ever sees a
            // successful update.
            if (result.Code != TestLibraryAttributeCode.Succeeded)
                ThrowForAttributeCode(result.Code);
            return CreateAttributeResult(
                target,
                RuntimeWebMain.AI.Actions.AiActionLocalization.UpdatedPromotedAttributes(target.Title),
                result.ChangedCount,
                PromotedAttributeEntityType(draft.CapabilityId));
        });
    }

    private static JObject CommitObjectAttributesApply(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionPreviewDraft draft)
    {
        var (kind, itemId) = ReadAttributeTarget(draft.Arguments, draft.CapabilityId);
        // The inputs are read inside the callback, so they are parsed only after the target has
        // been resolved again and checked.
        return CommitCheckedAttributeEdit(project, user, draft, kind, itemId, target =>
        {
            var (inputs, deletions) = ReadObjectAttributeInputs(draft.Arguments);
            var result = AttributeMutationService.ApplyObjectAttributes(
                project,
                user,
                target,
                inputs,
                deletions,
                TestLibraryAttributeAccessMode.Ai);
            if (result.Code != TestLibraryAttributeCode.Succeeded)
                ThrowForAttributeCode(result.Code);
            // The reported count is the sum of added, updated, overridden and removed attributes.
            return CreateAttributeResult(
                target,
                RuntimeWebMain.AI.Actions.AiActionLocalization.AppliedObjectAttributes(target.Title),
                result.AddedCount + result.UpdatedCount + result.OverriddenCount + result.RemovedCount);
        });
    }

    /// <summary>
    /// Has three paths. Requirements go to CommitRequirementAttributeEdit together with a resolver
    /// for looking the target up again. Targets with no test case or test unit owner compare
    /// fingerprints here and then apply. Targets that have an owner go through
    /// CommitCheckedLibraryEdit, keyed to that owner.
    /// </summary>
    private static JObject CommitCheckedAttributeEdit(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionPreviewDraft draft,
        string kind,
        int id,
        Func<TestLibraryAttributeTarget, JObject> apply)
    {
        var target = AttributeMutationService.ResolveTarget(project, kind, id)
            ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
        if (TestLibraryAttributeKinds.IsRequirement(target.Kind))
        {
            return CommitRequirementAttributeEdit(
                project,
                user,
                draft,
                target,
                () => AttributeMutationService.ResolveTarget(project, kind, id)
                    ?? throw new AiActionException(AiActionErrorCode.TargetNotFound),
                apply);
        }
        var editOwner = GetLibraryEditOwner(target);
        if (editOwner == null)
        {
            // The fingerprint computed now must agree with the one stored at preview time before
            // apply runs on this target.
            EnsureStructureUnchanged(AttributeEditFingerprint(target), draft.TargetFingerprint);
            return apply(target);
        }
        return CommitCheckedLibraryEdit(
            project,
            user,
            draft,
            () => editOwner,
            _ =>
            {
                // The target is resolved again inside the callback rather than reusing the earlier
                // one, so apply works on the object as it stands within the checked edit.
                var checkedTarget = AttributeMutationService.ResolveTarget(project, kind, id)
                    ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
                return apply(checkedTarget);
            });
    }

    /// <summary>
    /// The target's TestCase is preferred; otherwise the item is used if it is a TestUnit. When
    /// neither applies the result is null. The cast gives both operands of ?? a common type.
    /// </summary>
    private static SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase? GetLibraryEditOwner(TestLibraryAttributeTarget target) =>
        (SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase?)target.TestCase ?? target.Item as SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit;

    /// <summary>
    /// Returns one of three forms. A requirement without an owner gets its UniqueID in hyphenated
    /// "D" format, then a colon, then the attribute fingerprint. Any other target without an owner
    /// gets the attribute fingerprint alone. A target with an owner gets a fingerprint of the whole
    /// owner object.
    /// </summary>
    private static string AttributeEditFingerprint(TestLibraryAttributeTarget target)
    {
        var editOwner = GetLibraryEditOwner(target);
        if (editOwner == null)
        {
            return TestLibraryAttributeKinds.IsRequirement(target.Kind)
                ? $"{((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase)target.Item).UniqueID:D}:{AttributeMutationService.Fingerprint(target)}"
                : AttributeMutationService.Fingerprint(target);
        }
        return TestLibraryEditFingerprint.Create(editOwner);
    }

    /// <summary>
    /// "unchanged" is true only when changedCount is 0. "objectVersion" is the target's attribute
    /// fingerprint at the time the result is built.
    /// </summary>
    private static JObject CreateAttributeResult(
        TestLibraryAttributeTarget target,
        string message,
        int changedCount,
        string entityType = "custom-attribute") => new()
    {
        ["message"] = message,
        ["entityType"] = entityType,
        ["itemId"] = target.Item.ID,
        ["itemKind"] = target.Kind,
        ["title"] = target.Title,
        ["url"] = target.Url,
        ["changedCount"] = changedCount,
        ["unchanged"] = changedCount == 0,
        ["objectVersion"] = AttributeMutationService.Fingerprint(target)
    };

    private static (string Kind, int Id) ReadAttributeTarget(JObject arguments, string capabilityId)
    {
        // A number or null in itemKind fails here, before any trimming.
        if (arguments["itemKind"] is not { Type: JTokenType.String })
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        // The kind is trimmed and lowercased, so " Case " is accepted as "case".
        var kind = arguments["itemKind"]?.Value<string>()?.Trim().ToLowerInvariant();
        // Requirement capabilities accept requirement kinds. The planned-variant capability
        // accepts only "planned-case-variant". Every other capability accepts "unit", "case" or
        // "case-variant".
        var valid = capabilityId switch
        {
            "project.planned-test-case-variant.promoted-attributes.update" =>
                kind == "planned-case-variant",
            "project.requirements.promoted-attributes.update" or
                "project.requirements.object-attributes.apply" =>
                TestLibraryAttributeKinds.IsRequirement(kind),
            _ => kind == "unit" || kind == "case" || kind == "case-variant"
        };
        if (!valid)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        // The kind cannot be null at this point because the token was checked to be a string.
        return (kind!, ReadPositiveId(arguments, "itemId"));
    }

    private static IReadOnlyList<TestLibraryPromotedAttributeInput> ReadPromotedAttributeInputs(JObject arguments)
    {
        // The whole argument object is serialized without indentation and its length checked
        // against AiStructuredPayloadLimit. values must be an array of at most AiVariantLimit
        // entries. An empty array passes.
        if (arguments.ToString(Formatting.None).Length > AiStructuredPayloadLimit ||
            arguments["values"] is not JArray { Count: <= AiVariantLimit } values)
        {
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        }
        // Each entry must be an object with a positive fieldId and a string or null value of at
        // most 100,000 characters.
        return values.Select(token =>
        {
            if (token is not JObject item)
                throw new AiActionException(AiActionErrorCode.ValidationFailed);
            EnsureProperties(item, "fieldId", "value");
            return new TestLibraryPromotedAttributeInput(
                ReadPositiveId(item, "fieldId"),
                ReadBoundedNullableString(item, "value"));
        }).ToArray();
    }

    private static (IReadOnlyList<TestLibraryObjectAttributeInput> Attributes, int[] DeletedAttributeIds) ReadObjectAttributeInputs(JObject arguments)
    {
        // The size limit applies to the whole object. attributes and deletedAttributeIds must both
        // be arrays, each of at most AiVariantLimit entries.
        if (arguments.ToString(Formatting.None).Length > AiStructuredPayloadLimit ||
            arguments["attributes"] is not JArray { Count: <= AiVariantLimit } attributes ||
            arguments["deletedAttributeIds"] is not JArray { Count: <= AiVariantLimit } deletedIds)
        {
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        }
        // ToArray forces each entry to be validated now, so a bad entry throws here and not during
        // a later enumeration.
        var inputs = attributes.Select(ReadObjectAttributeInput).ToArray();
        return (inputs, deletedIds.Select(ReadArrayId).ToArray());
    }

    private static TestLibraryObjectAttributeInput ReadObjectAttributeInput(JToken token)
    {
        if (token is not JObject item)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        EnsureProperties(item, "id", "attributeStyleFieldId", "categoryName", "name", "value", "entail");
        // entail must be a real JSON boolean. A string such as "true" is rejected.
        if (item["entail"] is not { Type: JTokenType.Boolean })
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        // A missing or null id or style field id reads as 0. categoryName and name are capped at
        // 500 characters and value at 100,000.
        return new TestLibraryObjectAttributeInput(
            ReadNullableOrZeroId(item, "id"),
            ReadNullableOrZeroId(item, "attributeStyleFieldId"),
            ReadBoundedNullableString(item, "categoryName", 500),
            ReadBoundedNullableString(item, "name", 500),
            ReadBoundedNullableString(item, "value"),
            item["entail"]!.Value<bool>());
    }

    /// <summary>
    /// A missing property or a JSON null gives 0. Any other token goes to ReadPositiveId.
    /// </summary>
    private static int ReadNullableOrZeroId(JObject item, string propertyName)
    {
        var token = item[propertyName];
        if (token == null || token.Type == JTokenType.Null)
            return 0;
        return ReadPositiveId(item, propertyName, allowNull: true);
    }

    private static string? ReadBoundedNullableString(JObject item, string propertyName, int maximumLength = 100_000)
    {
        var token = item[propertyName];
        if (token == null || token.Type == JTokenType.Null)
            return null;
        // A non-string token, such as a number, is rejected rather than converted. The limit is
        // inclusive: 100,000 characters passes and 100,001 throws.
        if (token.Type != JTokenType.String || token.Value<string>()!.Length > maximumLength)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        return token.Value<string>();
    }

    private static void ThrowForAttributeCode(TestLibraryAttributeCode code)
    {
        // Denied maps to InsufficientPermission, and the three not-found codes map to
        // TargetNotFound. Every other code, including Succeeded, becomes ValidationFailed, so a
        // call here always throws.
        var mapped = code switch
        {
            TestLibraryAttributeCode.Denied => AiActionErrorCode.InsufficientPermission,
            TestLibraryAttributeCode.TargetNotFound or TestLibraryAttributeCode.FieldNotFound or
                TestLibraryAttributeCode.AttributeNotFound => AiActionErrorCode.TargetNotFound,
            _ => AiActionErrorCode.ValidationFailed
        };
        throw new AiActionException(mapped);
    }

    /// <summary>
    /// Builds the same itemKind, itemId and values shape that ReadPromotedAttributeInputs reads
    /// back at commit time.
    /// </summary>
    private static JObject CreatePromotedArguments(
        TestLibraryAttributeTarget target,
        IReadOnlyList<TestLibraryPromotedAttributeChange> changes) => new()
    {
        ["itemKind"] = target.Kind,
        ["itemId"] = target.Item.ID,
        ["values"] = new JArray(changes.Select(change => new JObject
        {
            ["fieldId"] = change.Field.ID,
            ["value"] = change.Value
        }))
    };

    /// <summary>
    /// Mirrors the shape read by ReadObjectAttributeInput. A new attribute is written with id 0,
    /// which reads back as 0. The style field id falls back to the existing attribute's field, and
    /// then to 0.
    /// </summary>
    private static JObject CreateObjectAttributeArguments(
        TestLibraryAttributeTarget target,
        TestLibraryObjectAttributePlan plan) => new()
    {
        ["itemKind"] = target.Kind,
        ["itemId"] = target.Item.ID,
        ["attributes"] = new JArray(plan.Changes.Select(change => new JObject
        {
            ["id"] = change.Existing?.ID ?? 0,
            ["attributeStyleFieldId"] = change.StyleField?.ID ?? (int)(change.Existing?.AttributeStyleFieldID ?? 0),
            ["categoryName"] = change.CategoryName,
            ["name"] = change.Name,
            ["value"] = change.Value,
            ["entail"] = change.Entail
        })),
        ["deletedAttributeIds"] = new JArray(plan.Deletions.Select(attribute => attribute.ID))
    };

    /// <summary>
    /// Values of up to 120 characters are shown as they are. A longer value, say 500 characters, is
    /// replaced by a character-count text for 500.
    /// </summary>
    private static string PreviewAttributeValue(string value) =>
        value.Length <= 120
            ? value
            : RuntimeWebMain.AI.Actions.AiActionLocalization.CharacterCount(value.Length);

    /// <summary>
    /// For planned test case variants only the character count is ever shown, even for short
    /// values.
    /// </summary>
    private static string PreviewPromotedAttributeValue(string capabilityId, string value) =>
        capabilityId == "project.planned-test-case-variant.promoted-attributes.update"
            ? RuntimeWebMain.AI.Actions.AiActionLocalization.CharacterCount(value.Length)
            : PreviewAttributeValue(value);

    private static string PromotedAttributeEntityType(string capabilityId) =>
        capabilityId == "project.planned-test-case-variant.promoted-attributes.update"
            ? "planned-test-case-variant-promoted-attribute"
            : "custom-attribute";

    /// <summary>
    /// Copy and move share PrepareTestUnitParentChange. Copy passes allowDuplicate true.
    /// </summary>
    private AiActionPreviewHandle PrepareTestUnitCopy(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor,
        string? idempotencyKey,
        JObject arguments) =>
        PrepareTestUnitParentChange(project, user, actor, idempotencyKey, arguments, allowDuplicate: true);

    /// <summary>
    /// Move passes allowDuplicate false and otherwise takes the same path as copy.
    /// </summary>
    private AiActionPreviewHandle PrepareTestUnitMove(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor,
        string? idempotencyKey,
        JObject arguments) =>
        PrepareTestUnitParentChange(project, user, actor, idempotencyKey, arguments, allowDuplicate: false);
}
