/*
 * Turns AI-action outcomes, previews and status labels into user-facing text by mapping each one
 * to a resource key and filling that key's placeholders. Every public member resolves its text
 * through Get, which looks the key up for the current UI culture and falls back to the key itself,
 * or through Format, which passes the looked-up template and the member's arguments to
 * string.Format under the same culture. Many members choose between two to four keys from their
 * inputs, such as an Unchanged key when a position or count does not move, or a Singular key when
 * a count is exactly 1. Quality-lens texts are handed to QualityLensLocalization instead. The
 * class holds no fields, so each result depends only on the arguments, the current UI culture and
 * the resources.
 */
using System.Globalization;
using System.Collections.Concurrent;
using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.Localization;
namespace RuntimeWebMain.AI.Actions;

/// <summary>Renders controlled AI-action identities through the shared runtime resources.</summary>
public static class AiActionLocalization {
    /// <summary>
    /// The key is built from the enum value's name, so a member named Foo is looked up as
    /// AiActionErrorFoo. A value with no named member prints as its number, and when no resource
    /// has the built key, Get returns that key text unchanged.
    /// </summary>
    public static string Error(AiActionErrorCode code) => Get($"AiActionError{code}");
    /// <summary>
    /// Format fills placeholders by position in the order the values are passed, so title is {0}
    /// here. Each resource template must use only the indexes its method supplies: an index past
    /// the passed values makes string.Format throw a FormatException. A missing resource yields the
    /// bare key, which has no placeholders, so the values are silently dropped.
    /// </summary>
    public static string PreviewCreateRootTestUnit(string title) => Format("AiActionPreviewCreateRootTestUnit", title);
    /// <summary>
    /// The new item's title is {0} and the parent's title is {1}; the test-case creation preview
    /// below uses the same order.
    /// </summary>
    public static string PreviewCreateChildTestUnit(string title, string parentTitle) => Format("AiActionPreviewCreateChildTestUnit", title, parentTitle);
    public static string PreviewCreateTestCase(string title, string parentTitle) => Format("AiActionPreviewCreateTestCase", title, parentTitle);
    /// <summary>
    /// Both titles are passed, old first, so the template can show the rename from {0} to {1}.
    /// </summary>
    public static string PreviewUpdateTestUnit(string oldTitle, string newTitle) => Format("AiActionPreviewUpdateTestUnit", oldTitle, newTitle);
    public static string PreviewUpdateTestCase(string oldTitle, string newTitle) => Format("AiActionPreviewUpdateTestCase", oldTitle, newTitle);
    /// <summary>
    /// Copy and move previews pass the moved item's title first and the destination's title second.
    /// </summary>
    public static string PreviewCopyTestUnit(string title, string targetTitle) => Format("AiActionPreviewCopyTestUnit", title, targetTitle);
    public static string PreviewCopyTestCase(string title, string targetTitle) => Format("AiActionPreviewCopyTestCase", title, targetTitle);
    public static string PreviewMoveTestUnit(string title, string targetTitle) => Format("AiActionPreviewMoveTestUnit", title, targetTitle);
    public static string PreviewMoveTestCase(string title, string targetTitle) => Format("AiActionPreviewMoveTestCase", title, targetTitle);
    /// <summary>
    /// When before equals after, the Unchanged key is used and only title and before are passed;
    /// for example before 3 and after 3 give the Unchanged text with 3, while before 3 and after 5
    /// give the normal key with title, 3 and 5. Positions are shown exactly as passed, with no
    /// shift between zero- and one-based counting.
    /// </summary>
    public static string PreviewReorderTestUnit(string title, int before, int after) => before == after ? Format("AiActionPreviewReorderTestUnitUnchanged", title, before) : Format("AiActionPreviewReorderTestUnit", title, before, after);
    /// <summary>
    /// Same before-equals-after rule as the test-unit reorder preview, with the test-case keys.
    /// </summary>
    public static string PreviewReorderTestCase(string title, int before, int after) => before == after ? Format("AiActionPreviewReorderTestCaseUnchanged", title, before) : Format("AiActionPreviewReorderTestCase", title, before, after);
    /// <summary>
    /// count is passed as {1} with no singular or plural choice, so one key serves a count of 1 and
    /// of many.
    /// </summary>
    public static string PreviewDeleteTestUnit(string title, int count) => Format("AiActionPreviewDeleteTestUnit", title, count);
    public static string PreviewDeleteTestCase(string title) => Format("AiActionPreviewDeleteTestCase", title);
    /// <summary>
    /// Result messages after an action carry only the title; the preview methods above carry the
    /// extra counts and targets.
    /// </summary>
    public static string CreatedTestUnit(string title) => Format("AiActionCreatedTestUnit", title);
    public static string CreatedTestCase(string title) => Format("AiActionCreatedTestCase", title);
    public static string UpdatedTestUnit(string title) => Format("AiActionUpdatedTestUnit", title);
    public static string UpdatedTestCase(string title) => Format("AiActionUpdatedTestCase", title);
    public static string CopiedTestUnit(string title) => Format("AiActionCopiedTestUnit", title);
    public static string CopiedTestCase(string title) => Format("AiActionCopiedTestCase", title);
    public static string MovedTestUnit(string title) => Format("AiActionMovedTestUnit", title);
    public static string MovedTestCase(string title) => Format("AiActionMovedTestCase", title);
    /// <summary>
    /// The final position is inserted as given and formatted under the current UI culture.
    /// </summary>
    public static string ReorderedTestUnit(string title, int position) => Format("AiActionReorderedTestUnit", title, position);
    public static string ReorderedTestCase(string title, int position) => Format("AiActionReorderedTestCase", title, position);
    public static string DeletedTestUnit(string title) => Format("AiActionDeletedTestUnit", title);
    public static string DeletedTestCase(string title) => Format("AiActionDeletedTestCase", title);
    /// <summary>
    /// The Unchanged key is chosen only when added, updated and removed add up to zero, and then
    /// only title is passed. For example 2, 0 and 1 sum to 3, so the full template receives title,
    /// 2, 0 and 1.
    /// </summary>
    public static string PreviewReplaceTestCaseVariants(string title, int added, int updated, int removed) => added + updated + removed == 0 ? Format("AiActionPreviewReplaceTestCaseVariantsUnchanged", title) : Format("AiActionPreviewReplaceTestCaseVariants", title, added, updated, removed);
    public static string ReplacedTestCaseVariants(string title, int count) => Format("AiActionReplacedTestCaseVariants", title, count);
    /// <summary>
    /// There is no unchanged variant here, so a changedFieldCount of zero still renders the normal
    /// key with 0.
    /// </summary>
    public static string PreviewUpdateTestCaseVariantTexts(string title, int changedFieldCount) => Format("AiActionPreviewUpdateTestCaseVariantTexts", title, changedFieldCount);
    public static string UpdatedTestCaseVariantTexts(string title) => Format("AiActionUpdatedTestCaseVariantTexts", title);
    /// <summary>
    /// Same zero-sum rule as the variant replacement preview: only when all three counts add up to
    /// zero is the Unchanged key used with just the title.
    /// </summary>
    public static string PreviewReplaceQuickRows(string title, int added, int updated, int removed) => added + updated + removed == 0 ? Format("AiActionPreviewReplaceQuickRowsUnchanged", title) : Format("AiActionPreviewReplaceQuickRows", title, added, updated, removed);
    public static string ReplacedQuickRows(string title, int count) => Format("AiActionReplacedQuickRows", title, count);
    public static string PreviewUpdatePromotedAttributes(string title, int changed) => Format("AiActionPreviewUpdatePromotedAttributes", title, changed);
    public static string UpdatedPromotedAttributes(string title) => Format("AiActionUpdatedPromotedAttributes", title);
    /// <summary>
    /// Unlike the replace previews, this has no Unchanged key, so three zero counts still render
    /// the full template with 0, 0 and 0.
    /// </summary>
    public static string PreviewApplyObjectAttributes(string title, int added, int updated, int removed) => Format("AiActionPreviewApplyObjectAttributes", title, added, updated, removed);
    public static string AppliedObjectAttributes(string title) => Format("AiActionAppliedObjectAttributes", title);
    /// <summary>
    /// changed picks the key. The Unchanged key receives only the two titles, so impactCount is
    /// dropped: changed false with impactCount 4 renders text without the 4.
    /// </summary>
    public static string PreviewLinkRequirement(string testCaseTitle, string chapterTitle, int impactCount, bool changed) => changed ? Format("AiActionPreviewLinkRequirement", testCaseTitle, chapterTitle, impactCount) : Format("AiActionPreviewLinkRequirementUnchanged", testCaseTitle, chapterTitle);
    /// <summary>
    /// Same choice as the link preview: impactCount appears only when changed is true.
    /// </summary>
    public static string PreviewUnlinkRequirement(string testCaseTitle, string chapterTitle, int impactCount, bool changed) => changed ? Format("AiActionPreviewUnlinkRequirement", testCaseTitle, chapterTitle, impactCount) : Format("AiActionPreviewUnlinkRequirementUnchanged", testCaseTitle, chapterTitle);
    public static string LinkedRequirement(string testCaseTitle, string chapterTitle) => Format("AiActionLinkedRequirement", testCaseTitle, chapterTitle);
    public static string UnlinkedRequirement(string testCaseTitle, string chapterTitle) => Format("AiActionUnlinkedRequirement", testCaseTitle, chapterTitle);
    /// <summary>
    /// Fixed labels are read through Get without Format, so braces in their resource text are shown
    /// literally and cannot cause a format error.
    /// </summary>
    public static string RequirementLinked => Get("AiActionRequirementLinked");
    public static string RequirementNotLinked => Get("AiActionRequirementNotLinked");
    /// <summary>
    /// Source is {0} and target is {1} in both keys; changed only selects the wording.
    /// </summary>
    public static string PreviewCreateTestCaseDependency(string source, string target, bool changed) => changed ? Format("AiActionPreviewCreateTestCaseDependency", source, target) : Format("AiActionPreviewCreateTestCaseDependencyUnchanged", source, target);
    /// <summary>
    /// Deletion has no unchanged variant, so this key is used regardless of whether the dependency
    /// exists.
    /// </summary>
    public static string PreviewDeleteTestCaseDependency(string source, string target) => Format("AiActionPreviewDeleteTestCaseDependency", source, target);
    /// <summary>
    /// When before equals after, the Unchanged key gets target and before; otherwise the normal key
    /// gets target, before and after.
    /// </summary>
    public static string PreviewReorderTestCaseDependency(string target, int before, int after) => before == after ? Format("AiActionPreviewReorderTestCaseDependencyUnchanged", target, before) : Format("AiActionPreviewReorderTestCaseDependency", target, before, after);
    public static string CreatedTestCaseDependency(string source, string target) => Format("AiActionCreatedTestCaseDependency", source, target);
    public static string DeletedTestCaseDependency(string source, string target) => Format("AiActionDeletedTestCaseDependency", source, target);
    public static string ReorderedTestCaseDependency(string target, int position) => Format("AiActionReorderedTestCaseDependency", target, position);
    /// <summary>
    /// Fixed labels, resolved per call in the current UI culture.
    /// </summary>
    public static string DependencyAbsent => Get("AiActionDependencyAbsent");
    public static string DependencyRemoved => Get("AiActionDependencyRemoved");
    /// <summary>
    /// bytes is a long and is formatted by string.Format under the current UI culture, so any digit
    /// grouping or unit comes from a format written in the resource template.
    /// </summary>
    public static string PreviewUploadAttachment(string attachment, string testCase, long bytes) => Format("AiActionPreviewUploadAttachment", attachment, testCase, bytes);
    public static string PreviewUpdateAttachment(string attachment, string testCase) => Format("AiActionPreviewUpdateAttachment", attachment, testCase);
    public static string PreviewDeleteAttachment(string attachment, string testCase) => Format("AiActionPreviewDeleteAttachment", attachment, testCase);
    public static string UploadedAttachment(string attachment, string testCase) => Format("AiActionUploadedAttachment", attachment, testCase);
    public static string UpdatedAttachment(string attachment, string testCase) => Format("AiActionUpdatedAttachment", attachment, testCase);
    public static string DeletedAttachment(string attachment, string testCase) => Format("AiActionDeletedAttachment", attachment, testCase);
    /// <summary>
    /// The parent's title is {1} for folders, documents and chapters alike.
    /// </summary>
    public static string PreviewCreateRequirementFolder(string title, string parent) => Format("AiActionPreviewCreateRequirementFolder", title, parent);
    public static string PreviewCreateRequirementDocument(string title, string parent) => Format("AiActionPreviewCreateRequirementDocument", title, parent);
    public static string PreviewCreateRequirementChapter(string title, string parent) => Format("AiActionPreviewCreateRequirementChapter", title, parent);
    /// <summary>
    /// Requirement update previews name only the item, with no list of changed fields.
    /// </summary>
    public static string PreviewUpdateRequirementFolder(string title) => Format("AiActionPreviewUpdateRequirementFolder", title);
    public static string PreviewUpdateRequirementDocument(string title) => Format("AiActionPreviewUpdateRequirementDocument", title);
    public static string PreviewUpdateRequirementChapter(string title) => Format("AiActionPreviewUpdateRequirementChapter", title);
    public static string CreatedRequirementFolder(string title) => Format("AiActionCreatedRequirementFolder", title);
    public static string CreatedRequirementDocument(string title) => Format("AiActionCreatedRequirementDocument", title);
    public static string CreatedRequirementChapter(string title) => Format("AiActionCreatedRequirementChapter", title);
    public static string UpdatedRequirementFolder(string title) => Format("AiActionUpdatedRequirementFolder", title);
    public static string UpdatedRequirementDocument(string title) => Format("AiActionUpdatedRequirementDocument", title);
    public static string UpdatedRequirementChapter(string title) => Format("AiActionUpdatedRequirementChapter", title);
    public static string AttachmentAbsent => Get("AiActionAttachmentAbsent");
    public static string AttachmentRemoved => Get("AiActionAttachmentRemoved");
    /// <summary>
    /// count is inserted as {0}; there is no singular key, so 1 and many share the same wording.
    /// </summary>
    public static string CharacterCount(int count) => Format("AiActionCharacterCount", count);
    /// <summary>
    /// Fixed labels with no placeholders.
    /// </summary>
    public static string RootLevel => Get("AiActionRootLevel");
    public static string NewCopy => Get("AiActionNewCopy");
    /// <summary>
    /// These six members return whatever QualityLensLocalization produces, so their texts do not go
    /// through this class's Get or Format and are not affected by changes to them.
    /// </summary>
    public static string PreviewCreateQualityLens(string title) => QualityLensLocalization.PreviewCreate(title);
    public static string PreviewUpdateQualityLens(string title) => QualityLensLocalization.PreviewUpdate(title);
    public static string PreviewDeleteQualityLens(string title) => QualityLensLocalization.PreviewDelete(title);
    public static string CreatedQualityLens(string title) => QualityLensLocalization.Created(title);
    public static string UpdatedQualityLens(string title) => QualityLensLocalization.Updated(title);
    public static string DeletedQualityLens(string title) => QualityLensLocalization.Deleted(title);
    /// <summary>
    /// Release contexts, change manifests, change mappings and knowledge guidelines each follow the
    /// same six-member pattern, passing only the title.
    /// </summary>
    public static string PreviewCreateReleaseContext(string title) => Format("AiActionPreviewCreateReleaseContext", title);
    public static string PreviewUpdateReleaseContext(string title) => Format("AiActionPreviewUpdateReleaseContext", title);
    public static string PreviewDeleteReleaseContext(string title) => Format("AiActionPreviewDeleteReleaseContext", title);
    public static string CreatedReleaseContext(string title) => Format("AiActionCreatedReleaseContext", title);
    public static string UpdatedReleaseContext(string title) => Format("AiActionUpdatedReleaseContext", title);
    public static string DeletedReleaseContext(string title) => Format("AiActionDeletedReleaseContext", title);
    public static string PreviewCreateChangeManifest(string title) => Format("AiActionPreviewCreateChangeManifest", title);
    public static string PreviewUpdateChangeManifest(string title) => Format("AiActionPreviewUpdateChangeManifest", title);
    public static string PreviewDeleteChangeManifest(string title) => Format("AiActionPreviewDeleteChangeManifest", title);
    public static string CreatedChangeManifest(string title) => Format("AiActionCreatedChangeManifest", title);
    public static string UpdatedChangeManifest(string title) => Format("AiActionUpdatedChangeManifest", title);
    public static string DeletedChangeManifest(string title) => Format("AiActionDeletedChangeManifest", title);
    /// <summary>
    /// Same create, update and delete pattern with the change-mapping keys.
    /// </summary>
    public static string PreviewCreateChangeMapping(string title) => Format("AiActionPreviewCreateChangeMapping", title);
    public static string PreviewUpdateChangeMapping(string title) => Format("AiActionPreviewUpdateChangeMapping", title);
    public static string PreviewDeleteChangeMapping(string title) => Format("AiActionPreviewDeleteChangeMapping", title);
    public static string CreatedChangeMapping(string title) => Format("AiActionCreatedChangeMapping", title);
    public static string UpdatedChangeMapping(string title) => Format("AiActionUpdatedChangeMapping", title);
    public static string DeletedChangeMapping(string title) => Format("AiActionDeletedChangeMapping", title);
    /// <summary>
    /// Same pattern for knowledge guidelines; each key receives the title as {0}.
    /// </summary>
    public static string PreviewCreateKnowledgeGuideline(string title) => Format("AiActionPreviewCreateKnowledgeGuideline", title);
    public static string PreviewUpdateKnowledgeGuideline(string title) => Format("AiActionPreviewUpdateKnowledgeGuideline", title);
    public static string PreviewDeleteKnowledgeGuideline(string title) => Format("AiActionPreviewDeleteKnowledgeGuideline", title);
    public static string CreatedKnowledgeGuideline(string title) => Format("AiActionCreatedKnowledgeGuideline", title);
    public static string UpdatedKnowledgeGuideline(string title) => Format("AiActionUpdatedKnowledgeGuideline", title);
    public static string DeletedKnowledgeGuideline(string title) => Format("AiActionDeletedKnowledgeGuideline", title);
    /// <summary>
    /// Looks the key up in the shared Resources for CurrentUICulture; ResourceManager falls back
    /// through parent cultures to the neutral resources. When nothing is found, the null is
    /// replaced by the key itself, so a missing resource shows up as its key rather than as null.
    /// </summary>
    static string Get(string name) => Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
    /// <summary>
    /// The same CurrentUICulture both selects the template and formats the values, so the language
    /// and the number conventions match. The int, long and bool arguments are boxed into the params
    /// array before formatting.
    /// </summary>
    static string Format(string name, params object[] values) => string.Format(CultureInfo.CurrentUICulture, Get(name), values);

    /// <summary>
    /// Note the negation: when changed is false the Unchanged key is used. Both keys receive issue
    /// and owner, so only the wording differs.
    /// </summary>
    public static string PreviewLinkDefect(string issue, string owner, bool changed)
      => !changed ? Format("AiActionPreviewLinkDefectUnchanged", issue, owner)
        : Format("AiActionPreviewLinkDefect", issue, owner);

    /// <summary>
    /// Unlinking has no unchanged variant.
    /// </summary>
    public static string PreviewUnlinkDefect(string issue, string owner)
      => Format("AiActionPreviewUnlinkDefect", issue, owner);

    /// <summary>
    /// Same negated choice as the link preview, used for the result message.
    /// </summary>
    public static string LinkedDefect(string issue, string owner, bool changed)
      => !changed ? Format("AiActionLinkedDefectUnchanged", issue, owner)
        : Format("AiActionLinkedDefect", issue, owner);

    public static string UnlinkedDefect(string issue, string owner)
      => Format("AiActionUnlinkedDefect", issue, owner);

    /// <summary>
    /// Fixed labels, resolved through Get like the other status words.
    /// </summary>
    public static string DefectLinkAbsent => Get("AiActionDefectLinkAbsent");
    public static string DefectLinkRemoved => Get("AiActionDefectLinkRemoved");

    /// <summary>
    /// Two checks pick one of four keys: fields 1 and attachments 1 give OneFieldOneAttachment;
    /// fields 1 alone gives OneField; attachments 1 alone gives OneAttachment; anything else gives
    /// the plain key. All four receive owner, fields and attachments. For example fields 3 with
    /// attachments 1 gives OneAttachment, and 0 with 0 gives the plain key, so zero uses the plural
    /// wording.
    /// </summary>
    public static string PreviewCreateDefect(string owner, int fields, int attachments) =>
      Format(fields == 1
        ? attachments == 1
          ? "AiActionPreviewCreateDefectOneFieldOneAttachment"
          : "AiActionPreviewCreateDefectOneField"
        : attachments == 1
          ? "AiActionPreviewCreateDefectOneAttachment"
          : "AiActionPreviewCreateDefect",
        owner, fields, attachments);

    /// <summary>
    /// Same four-way choice as the defect creation preview, driven by characters and attachments.
    /// For example characters 1 with attachments 2 gives OneCharacter, and all four keys receive
    /// issue, owner, characters and attachments.
    /// </summary>
    public static string PreviewAddDefectComment(string issue, string owner, int characters, int attachments) =>
      Format(characters == 1
        ? attachments == 1
          ? "AiActionPreviewAddDefectCommentOneCharacterOneAttachment"
          : "AiActionPreviewAddDefectCommentOneCharacter"
        : attachments == 1
          ? "AiActionPreviewAddDefectCommentOneAttachment"
          : "AiActionPreviewAddDefectComment",
        issue, owner, characters, attachments);

    /// <summary>
    /// before and after are inserted as the given status strings, with no translation here.
    /// </summary>
    public static string PreviewRefreshDefectStatus(string issue, string before, string after)
      => Format("AiActionPreviewRefreshDefectStatus", issue, before, after);

    /// <summary>
    /// Either warning flag selects the WithWarning key, and only issue and owner are passed, so the
    /// text does not say which warning applied. With both flags false the plain key is used.
    /// </summary>
    public static string CreatedDefect(string issue, string owner, bool backlinkWarning, bool statusWarning)
      => Format(backlinkWarning || statusWarning
        ? "AiActionCreatedDefectWithWarning"
        : "AiActionCreatedDefect", issue, owner);

    /// <summary>
    /// Only the issue is named; the comment text and its length are not included.
    /// </summary>
    public static string AddedDefectComment(string issue) => Format("AiActionAddedDefectComment", issue);

    /// <summary>
    /// changed selects the key; both receive the issue and the resulting state.
    /// </summary>
    public static string RefreshedDefectStatus(string issue, string state, bool changed)
      => Format(changed ? "AiActionRefreshedDefectStatus"
          : "AiActionRefreshedDefectStatusUnchanged", issue, state);

    /// <summary>
    /// A separate message for an external defect that exists but whose link was not recorded; only
    /// the issue is passed.
    /// </summary>
    public static string ExternalDefectCreatedButLinkFailed(string issue)
      => Format("AiActionExternalDefectCreatedButLinkFailed", issue);

    /// <summary>
    /// Fixed labels for defect creation and comment states.
    /// </summary>
    public static string DefectNotCreated => Get("AiActionDefectNotCreated");
    public static string DefectWillBeCreated => Get("AiActionDefectWillBeCreated");
    public static string DefectCommentAdded => Get("AiActionDefectCommentAdded");

    /// <summary>
    /// All object-permission messages pass the group as {0} and the target as {1}.
    /// </summary>
    public static string PreviewCreateObjectPermission(string group, string target)
      => Format("AiActionPreviewCreateObjectPermission", group, target);

    public static string PreviewUpdateObjectPermission(string group, string target)
      => Format("AiActionPreviewUpdateObjectPermission", group, target);

    public static string PreviewOverrideObjectPermission(string group, string target)
      => Format("AiActionPreviewOverrideObjectPermission", group, target);

    public static string PreviewDeleteObjectPermission(string group, string target)
      => Format("AiActionPreviewDeleteObjectPermission", group, target);

    public static string CreatedObjectPermission(string group, string target)
      => Format("AiActionCreatedObjectPermission", group, target);

    public static string UpdatedObjectPermission(string group, string target)
      => Format("AiActionUpdatedObjectPermission", group, target);

    /// <summary>
    /// The result text for an override, matching the override preview above.
    /// </summary>
    public static string OverrodeObjectPermission(string group, string target)
      => Format("AiActionOverrodeObjectPermission", group, target);

    public static string DeletedObjectPermission(string group, string target)
      => Format("AiActionDeletedObjectPermission", group, target);

    /// <summary>
    /// Fixed error and status labels for object permissions, resolved without arguments.
    /// </summary>
    public static string ObjectPermissionTargetNotFound => Get("AiActionObjectPermissionTargetNotFound");
    public static string ObjectPermissionGroupNotFound => Get("AiActionObjectPermissionGroupNotFound");
    public static string ObjectPermissionNotFound => Get("AiActionObjectPermissionNotFound");
    public static string DuplicateObjectPermission => Get("AiActionDuplicateObjectPermission");
    public static string InvalidObjectPermission => Get("AiActionInvalidObjectPermission");
    public static string ObjectPermissionGranted => Get("AiActionObjectPermissionGranted");
    public static string ObjectPermissionNotGranted => Get("AiActionObjectPermissionNotGranted");
    /// <summary>
    /// Labels for whether a permission is held directly or inherited.
    /// </summary>
    public static string ObjectPermissionDirect => Get("AiActionObjectPermissionDirect");
    public static string ObjectPermissionInherited => Get("AiActionObjectPermissionInherited");
    /// <summary>
    /// context is {1}; there is no count here.
    /// </summary>
    public static string PreviewUpdatePlannedTestUnit(string title, string context) => Format("AiActionPreviewUpdatePlannedTestUnit", title, context);
    /// <summary>
    /// A count of exactly 1 selects the Singular key; 0 and anything else use the plural key.
    /// Values are title, target and count, in that order.
    /// </summary>
    public static string PreviewCopyPlannedTestUnit(string title, string target, int count) => Format(count == 1 ? "AiActionPreviewCopyPlannedTestUnitSingular" : "AiActionPreviewCopyPlannedTestUnit", title, target, count);
    public static string PreviewMovePlannedTestUnit(string title, string target) => Format("AiActionPreviewMovePlannedTestUnit", title, target);
    /// <summary>
    /// Unlike the test-unit reorder preview, there is no Unchanged key, so equal before and after
    /// still render the normal text with both numbers.
    /// </summary>
    public static string PreviewReorderPlannedTestUnit(string title, int before, int after) => Format("AiActionPreviewReorderPlannedTestUnit", title, before, after);
    /// <summary>
    /// Singular key only for a count of exactly 1. Here count is {1} and context is {2}, the
    /// reverse of the copy preview's target-then-count order.
    /// </summary>
    public static string PreviewDeletePlannedTestUnit(string title, int count, string context) => Format(count == 1 ? "AiActionPreviewDeletePlannedTestUnitSingular" : "AiActionPreviewDeletePlannedTestUnit", title, count, context);
    public static string PreviewUpdatePlannedTestCase(string title, string context) => Format("AiActionPreviewUpdatePlannedTestCase", title, context);
    /// <summary>
    /// Same singular rule and title, target, count order as the planned test-unit copy preview.
    /// </summary>
    public static string PreviewCopyPlannedTestCase(string title, string target, int count) => Format(count == 1 ? "AiActionPreviewCopyPlannedTestCaseSingular" : "AiActionPreviewCopyPlannedTestCase", title, target, count);
    public static string PreviewMovePlannedTestCase(string title, string target) => Format("AiActionPreviewMovePlannedTestCase", title, target);
    public static string PreviewReorderPlannedTestCase(string title, int before, int after) => Format("AiActionPreviewReorderPlannedTestCase", title, before, after);
    /// <summary>
    /// Same singular rule and title, count, context order as the planned test-unit deletion
    /// preview.
    /// </summary>
    public static string PreviewDeletePlannedTestCase(string title, int count, string context) => Format(count == 1 ? "AiActionPreviewDeletePlannedTestCaseSingular" : "AiActionPreviewDeletePlannedTestCase", title, count, context);
    /// <summary>
    /// Planned-item result messages carry only the title, plus the new position for reordering.
    /// </summary>
    public static string UpdatedPlannedTestUnit(string title) => Format("AiActionUpdatedPlannedTestUnit", title);
    public static string CopiedPlannedTestUnit(string title) => Format("AiActionCopiedPlannedTestUnit", title);
    public static string MovedPlannedTestUnit(string title) => Format("AiActionMovedPlannedTestUnit", title);
    public static string ReorderedPlannedTestUnit(string title, int position) => Format("AiActionReorderedPlannedTestUnit", title, position);
    public static string DeletedPlannedTestUnit(string title) => Format("AiActionDeletedPlannedTestUnit", title);
    public static string UpdatedPlannedTestCase(string title) => Format("AiActionUpdatedPlannedTestCase", title);
    public static string CopiedPlannedTestCase(string title) => Format("AiActionCopiedPlannedTestCase", title);
    public static string MovedPlannedTestCase(string title) => Format("AiActionMovedPlannedTestCase", title);
    public static string ReorderedPlannedTestCase(string title, int position) => Format("AiActionReorderedPlannedTestCase", title, position);
    public static string DeletedPlannedTestCase(string title) => Format("AiActionDeletedPlannedTestCase", title);
    /// <summary>
    /// Eleven values fill fixed indexes: {0} target; {1} and {2} unit count and its noun; {3} and
    /// {4} case count and its noun; {5} and {6} matching variants and their noun; {7} and {8}
    /// filtered cases and their noun; {9} and {10} the does-not-match and is-omitted phrases. Nouns
    /// and phrases are looked up before formatting. For example units 1, cases 0, variants 5 and
    /// filtered 1 give TestUnitSingular, TestCasePlural, VariantCopyPlural, TestCaseSingular and
    /// both singular phrases.
    /// </summary>
    public static string PreviewAddPlannedTestContentFromLibrary(string target, int unitCount, int caseCount,
	      int matchingVariantCount, int filteredCaseCount)
	      => Format("AiActionPreviewAddPlannedTestContentFromLibrary", target,
	        unitCount, CountedNoun(unitCount, "AiActionTestUnitSingular", "AiActionTestUnitPlural"),
	        caseCount, CountedNoun(caseCount, "AiActionTestCaseSingular", "AiActionTestCasePlural"),
	        matchingVariantCount,
	        CountedNoun(matchingVariantCount, "AiActionVariantCopySingular", "AiActionVariantCopyPlural"),
	        filteredCaseCount,
	        CountedNoun(filteredCaseCount, "AiActionTestCaseSingular", "AiActionTestCasePlural"),
	        Get(filteredCaseCount == 1 ? "AiActionDoesNotMatchSingular" : "AiActionDoesNotMatchPlural"),
	        Get(filteredCaseCount == 1 ? "AiActionIsOmittedSingular" : "AiActionIsOmittedPlural"));
    /// <summary>
    /// Five values: target, then each count followed by its singular or plural noun.
    /// </summary>
    public static string AddedPlannedTestContentFromLibrary(string target, int unitCount, int caseCount)
	      => Format("AiActionAddedPlannedTestContentFromLibrary", target,
	        unitCount, CountedNoun(unitCount, "AiActionTestUnitSingular", "AiActionTestUnitPlural"),
	        caseCount, CountedNoun(caseCount, "AiActionTestCaseSingular", "AiActionTestCasePlural"));
    /// <summary>
    /// Only a count of exactly 1 picks the singular key; 0 and negative counts pick the plural one.
    /// It returns the looked-up word only, so callers pass the number itself as a separate value
    /// just before it.
    /// </summary>
    private static string CountedNoun(int count, string singularKey, string pluralKey)
	      => Get(count == 1 ? singularKey : pluralKey);
    /// <summary>
    /// Seven values: title, then template case count, run-copy count and run count, each followed
    /// by its noun. For example 2, 1 and 3 give TemplateCasePlural, TestRunCopySingular and
    /// TestRunPlural.
    /// </summary>
    public static string PreviewSynchronizePlannedTestCases(string title, int templateCaseCount, int testRunCaseCount, int testRunCount)
        => Format("AiActionPreviewSynchronizePlannedTestCases", title, templateCaseCount, CountedNoun(templateCaseCount, "AiActionTemplateCaseSingular", "AiActionTemplateCasePlural"), testRunCaseCount, CountedNoun(testRunCaseCount, "AiActionTestRunCopySingular", "AiActionTestRunCopyPlural"), testRunCount, CountedNoun(testRunCount, "AiActionTestRunSingular", "AiActionTestRunPlural"));
    /// <summary>
    /// Same as the preview but without the test run count and its noun, so five values.
    /// </summary>
    public static string SynchronizedPlannedTestCases(string title, int templateCaseCount, int testRunCaseCount)
        => Format("AiActionSynchronizedPlannedTestCases", title, templateCaseCount, CountedNoun(templateCaseCount, "AiActionTemplateCaseSingular", "AiActionTemplateCasePlural"), testRunCaseCount, CountedNoun(testRunCaseCount, "AiActionTestRunCopySingular", "AiActionTestRunCopyPlural"));
    /// <summary>
    /// The source project is {0}, followed by the unit and case counts with their nouns.
    /// </summary>
    public static string PreviewProjectTestLibraryImport(string sourceProject, int unitCount, int caseCount)
	      => Format("AiActionPreviewProjectTestLibraryImport", sourceProject,
	        unitCount, CountedNoun(unitCount, "AiActionTestUnitSingular", "AiActionTestUnitPlural"),
	        caseCount, CountedNoun(caseCount, "AiActionTestCaseSingular", "AiActionTestCasePlural"));
    /// <summary>
    /// No project name here, so the unit count starts at {0}.
    /// </summary>
    public static string ImportedProjectTestLibrary(int unitCount, int caseCount)
	      => Format("AiActionImportedProjectTestLibrary",
	        unitCount, CountedNoun(unitCount, "AiActionTestUnitSingular", "AiActionTestUnitPlural"),
	        caseCount, CountedNoun(caseCount, "AiActionTestCaseSingular", "AiActionTestCasePlural"));
    /// <summary>
    /// The changed-field count is the only value, with no singular key.
    /// </summary>
    public static string PreviewUpdateProjectPresentationSettings(int changedFieldCount)
	      => Format("AiActionPreviewUpdateProjectPresentationSettings", changedFieldCount);
    /// <summary>
    /// A fixed label, exposed as a property like the other argument-free texts.
    /// </summary>
    public static string UpdatedProjectPresentationSettings => Get("AiActionUpdatedProjectPresentationSettings");
    /// <summary>
    /// Same shape as the test-case attachment preview, with the requirement item as {1} and bytes
    /// as {2}.
    /// </summary>
    public static string PreviewUploadRequirementAttachment(string attachment, string requirementItem, long bytes) => Format("AiActionPreviewUploadRequirementAttachment", attachment, requirementItem, bytes);
    public static string PreviewUpdateRequirementAttachment(string attachment, string requirementItem) => Format("AiActionPreviewUpdateRequirementAttachment", attachment, requirementItem);
    public static string PreviewDeleteRequirementAttachment(string attachment, string requirementItem) => Format("AiActionPreviewDeleteRequirementAttachment", attachment, requirementItem);
    public static string UploadedRequirementAttachment(string attachment, string requirementItem) => Format("AiActionUploadedRequirementAttachment", attachment, requirementItem);
    public static string UpdatedRequirementAttachment(string attachment, string requirementItem) => Format("AiActionUpdatedRequirementAttachment", attachment, requirementItem);
    public static string DeletedRequirementAttachment(string attachment, string requirementItem) => Format("AiActionDeletedRequirementAttachment", attachment, requirementItem);
    /// <summary>
    /// Requirement copy and move previews pass the item's title then the target's title.
    /// </summary>
    public static string PreviewCopyRequirementFolder(string title, string target) => Format("AiActionPreviewCopyRequirementFolder", title, target);
    public static string PreviewMoveRequirementFolder(string title, string target) => Format("AiActionPreviewMoveRequirementFolder", title, target);
    public static string PreviewCopyRequirementDocument(string title, string target) => Format("AiActionPreviewCopyRequirementDocument", title, target);
    public static string PreviewMoveRequirementDocument(string title, string target) => Format("AiActionPreviewMoveRequirementDocument", title, target);
    public static string PreviewCopyRequirementChapter(string title, string target) => Format("AiActionPreviewCopyRequirementChapter", title, target);
    public static string PreviewMoveRequirementChapter(string title, string target) => Format("AiActionPreviewMoveRequirementChapter", title, target);
    /// <summary>
    /// The same before-equals-after rule chooses the Unchanged key for folders, documents and
    /// chapters.
    /// </summary>
    public static string PreviewReorderRequirementFolder(string title, int before, int after) => before == after ? Format("AiActionPreviewReorderRequirementFolderUnchanged", title, before) : Format("AiActionPreviewReorderRequirementFolder", title, before, after);
    public static string PreviewReorderRequirementDocument(string title, int before, int after) => before == after ? Format("AiActionPreviewReorderRequirementDocumentUnchanged", title, before) : Format("AiActionPreviewReorderRequirementDocument", title, before, after);
    public static string PreviewReorderRequirementChapter(string title, int before, int after) => before == after ? Format("AiActionPreviewReorderRequirementChapterUnchanged", title, before) : Format("AiActionPreviewReorderRequirementChapter", title, before, after);
    /// <summary>
    /// count is {1} with no singular key.
    /// </summary>
    public static string PreviewDeleteRequirementFolder(string title, int count) => Format("AiActionPreviewDeleteRequirementFolder", title, count);
    public static string PreviewDeleteRequirementDocument(string title, int count) => Format("AiActionPreviewDeleteRequirementDocument", title, count);
    public static string PreviewDeleteRequirementChapter(string title, int count) => Format("AiActionPreviewDeleteRequirementChapter", title, count);
    /// <summary>
    /// Requirement result messages pass only the title, plus the position for reordering.
    /// </summary>
    public static string CopiedRequirementFolder(string title) => Format("AiActionCopiedRequirementFolder", title);
    public static string MovedRequirementFolder(string title) => Format("AiActionMovedRequirementFolder", title);
    public static string ReorderedRequirementFolder(string title, int position) => Format("AiActionReorderedRequirementFolder", title, position);
    public static string DeletedRequirementFolder(string title) => Format("AiActionDeletedRequirementFolder", title);
    public static string CopiedRequirementDocument(string title) => Format("AiActionCopiedRequirementDocument", title);
    public static string MovedRequirementDocument(string title) => Format("AiActionMovedRequirementDocument", title);
    public static string ReorderedRequirementDocument(string title, int position) => Format("AiActionReorderedRequirementDocument", title, position);
    public static string DeletedRequirementDocument(string title) => Format("AiActionDeletedRequirementDocument", title);
    public static string CopiedRequirementChapter(string title) => Format("AiActionCopiedRequirementChapter", title);
    public static string MovedRequirementChapter(string title) => Format("AiActionMovedRequirementChapter", title);
    public static string ReorderedRequirementChapter(string title, int position) => Format("AiActionReorderedRequirementChapter", title, position);
    public static string DeletedRequirementChapter(string title) => Format("AiActionDeletedRequirementChapter", title);
    /// <summary>
    /// Four counts in the order documents, chapters, overwritten, skipped; none selects a singular
    /// or plural key.
    /// </summary>
    public static string PreviewRequirementWordImport(int documents, int chapters, int overwritten, int skipped) => Format("AiActionPreviewRequirementWordImport", documents, chapters, overwritten, skipped);
    /// <summary>
    /// Three counts: imported, overwritten and skipped.
    /// </summary>
    public static string CompletedRequirementWordImport(int imported, int overwritten, int skipped) => Format("AiActionCompletedRequirementWordImport", imported, overwritten, skipped);
    /// <summary>
    /// The group is {1}.
    /// </summary>
    public static string PreviewStartReview(string title, string group) => Format("AiActionPreviewStartReview", title, group);
    /// <summary>
    /// Only the comment's length is passed, as {2}, not the comment text.
    /// </summary>
    public static string PreviewPerformReview(string title, string state, int commentLength) => Format("AiActionPreviewPerformReview", title, state, commentLength);
    public static string StartedReview(string title) => Format("AiActionStartedReview", title);
    public static string PerformedReview(string title) => Format("AiActionPerformedReview", title);
    public static string PreviewRequirementReviewSettings(string title) => Format("AiActionPreviewRequirementReviewSettings", title);
    public static string UpdatedRequirementReviewSettings(string title) => Format("AiActionUpdatedRequirementReviewSettings", title);
    /// <summary>
    /// The key is the raw state string appended to the prefix, matched as written; state Open looks
    /// up AiActionReviewStateOpen. A state with no matching resource returns the built key
    /// unchanged.
    /// </summary>
    public static string ReviewState(string state) => Get("AiActionReviewState" + state);
    /// <summary>
    /// Predefined test environments pass only the name, plus before and after for reordering.
    /// </summary>
    public static string PreviewCreatePredefinedTestEnvironment(string name) => Format("AiActionPreviewCreatePredefinedTestEnvironment", name);
    public static string PreviewUpdatePredefinedTestEnvironment(string name) => Format("AiActionPreviewUpdatePredefinedTestEnvironment", name);
    /// <summary>
    /// No Unchanged key here, so equal before and after still render both numbers.
    /// </summary>
    public static string PreviewReorderPredefinedTestEnvironment(string name, int before, int after) => Format("AiActionPreviewReorderPredefinedTestEnvironment", name, before, after);
    public static string PreviewDeletePredefinedTestEnvironment(string name) => Format("AiActionPreviewDeletePredefinedTestEnvironment", name);
    public static string PreviewUpdateTestEnvironment(string name) => Format("AiActionPreviewUpdateTestEnvironment", name);
    public static string CreatedPredefinedTestEnvironment(string name) => Format("AiActionCreatedPredefinedTestEnvironment", name);
    public static string UpdatedPredefinedTestEnvironment(string name) => Format("AiActionUpdatedPredefinedTestEnvironment", name);
    public static string ReorderedPredefinedTestEnvironment(string name, int position) => Format("AiActionReorderedPredefinedTestEnvironment", name, position);
    public static string DeletedPredefinedTestEnvironment(string name) => Format("AiActionDeletedPredefinedTestEnvironment", name);
    public static string UpdatedTestEnvironment(string name) => Format("AiActionUpdatedTestEnvironment", name);
    /// <summary>
    /// Both counts are passed as given, with no singular or plural choice.
    /// </summary>
    public static string PreviewUpdateTestEnvironmentPolicy(int overrideCount, int conflictCount) => Format("AiActionPreviewUpdateTestEnvironmentPolicy", overrideCount, conflictCount);
    /// <summary>
    /// A method rather than a property, though it takes no arguments and returns fixed text like
    /// the properties.
    /// </summary>
    public static string UpdatedTestEnvironmentPolicy() => Get("AiActionUpdatedTestEnvironmentPolicy");
    /// <summary>
    /// mode is inserted as given; AllowedTestEnvironmentMode below is the member that maps raw mode
    /// values to labels.
    /// </summary>
    public static string PreviewUpdateAllowedTestEnvironments(string name, string mode, int resetCount) => Format("AiActionPreviewUpdateAllowedTestEnvironments", name, mode, resetCount);
    public static string UpdatedAllowedTestEnvironments(string name, string mode) => Format("AiActionUpdatedAllowedTestEnvironments", name, mode);
    /// <summary>
    /// The match is exact and case-sensitive: "inherit" and "all" have their own keys, and anything
    /// else, including "All" or null, falls through to the Selected label.
    /// </summary>
    public static string AllowedTestEnvironmentMode(string mode) => Get(mode switch {
      "inherit" => "AiActionAllowedTestEnvironmentModeInherit",
      "all" => "AiActionAllowedTestEnvironmentModeAll",
      _ => "AiActionAllowedTestEnvironmentModeSelected"
    });
    /// <summary>
    /// Containers and plans pass the parent as {1} when created; updates pass only the title.
    /// </summary>
    public static string PreviewCreateTestContainer(string title, string parent) => Format("AiActionPreviewCreateTestContainer", title, parent);
    public static string PreviewUpdateTestContainer(string title) => Format("AiActionPreviewUpdateTestContainer", title);
    public static string PreviewCreateTestPlan(string title, string parent) => Format("AiActionPreviewCreateTestPlan", title, parent);
    public static string PreviewUpdateTestPlan(string title) => Format("AiActionPreviewUpdateTestPlan", title);
    public static string CreatedTestContainer(string title) => Format("AiActionCreatedTestContainer", title);
    public static string UpdatedTestContainer(string title) => Format("AiActionUpdatedTestContainer", title);
    public static string CreatedTestPlan(string title) => Format("AiActionCreatedTestPlan", title);
    public static string UpdatedTestPlan(string title) => Format("AiActionUpdatedTestPlan", title);
    /// <summary>
    /// A count of exactly 1 picks the Singular key. Here the order is title, count, target, unlike
    /// the planned-item copy previews, which pass target before count.
    /// </summary>
    public static string PreviewCopyTestContainer(string title, int count, string target) => Format(count == 1 ? "AiActionPreviewCopyTestContainerSingular" : "AiActionPreviewCopyTestContainer", title, count, target);
    public static string PreviewMoveTestContainer(string title, string target) => Format("AiActionPreviewMoveTestContainer", title, target);
    public static string PreviewReorderTestContainer(string title, int before, int after) => Format("AiActionPreviewReorderTestContainer", title, before, after);
    /// <summary>
    /// total alone decides singular or plural; all five counts are still passed, as title, total,
    /// containers, plans, runs and planned.
    /// </summary>
    public static string PreviewDeleteTestContainer(string title, int total, int containers, int plans, int runs, int planned) => Format(total == 1 ? "AiActionPreviewDeleteTestContainerSingular" : "AiActionPreviewDeleteTestContainer", title, total, containers, plans, runs, planned);
    /// <summary>
    /// The permission count is {2}, after the target.
    /// </summary>
    public static string PreviewArchiveTestContainer(string title, string target, int permissions) => Format("AiActionPreviewArchiveTestContainer", title, target, permissions);
    public static string PreviewRestoreTestContainer(string title, string target) => Format("AiActionPreviewRestoreTestContainer", title, target);
    /// <summary>
    /// Same singular rule and title, count, target order as the container copy preview.
    /// </summary>
    public static string PreviewCopyTestPlan(string title, int count, string target) => Format(count == 1 ? "AiActionPreviewCopyTestPlanSingular" : "AiActionPreviewCopyTestPlan", title, count, target);
    public static string PreviewMoveTestPlan(string title, string target) => Format("AiActionPreviewMoveTestPlan", title, target);
    public static string PreviewReorderTestPlan(string title, int before, int after) => Format("AiActionPreviewReorderTestPlan", title, before, after);
    /// <summary>
    /// total alone decides the key; values are title, total, runs and planned.
    /// </summary>
    public static string PreviewDeleteTestPlan(string title, int total, int runs, int planned) => Format(total == 1 ? "AiActionPreviewDeleteTestPlanSingular" : "AiActionPreviewDeleteTestPlan", title, total, runs, planned);
    public static string PreviewArchiveTestPlan(string title, string target, int permissions) => Format("AiActionPreviewArchiveTestPlan", title, target, permissions);
    public static string PreviewRestoreTestPlan(string title, string target) => Format("AiActionPreviewRestoreTestPlan", title, target);
    /// <summary>
    /// Container and plan result messages pass only the title, plus the position for reordering.
    /// </summary>
    public static string CopiedTestContainer(string title) => Format("AiActionCopiedTestContainer", title);
    public static string MovedTestContainer(string title) => Format("AiActionMovedTestContainer", title);
    public static string ReorderedTestContainer(string title, int position) => Format("AiActionReorderedTestContainer", title, position);
    public static string DeletedTestContainer(string title) => Format("AiActionDeletedTestContainer", title);
    public static string ArchivedTestContainer(string title) => Format("AiActionArchivedTestContainer", title);
    public static string RestoredTestContainer(string title) => Format("AiActionRestoredTestContainer", title);
    public static string CopiedTestPlan(string title) => Format("AiActionCopiedTestPlan", title);
    public static string MovedTestPlan(string title) => Format("AiActionMovedTestPlan", title);
    public static string ReorderedTestPlan(string title, int position) => Format("AiActionReorderedTestPlan", title, position);
    public static string DeletedTestPlan(string title) => Format("AiActionDeletedTestPlan", title);
    public static string ArchivedTestPlan(string title) => Format("AiActionArchivedTestPlan", title);
    public static string RestoredTestPlan(string title) => Format("AiActionRestoredTestPlan", title);
    /// <summary>
    /// Five values: title, plan, environment, case count and variant count.
    /// </summary>
    public static string PreviewCreateTestRun(string title, string plan, string environment, int cases, int variants) => Format("AiActionPreviewCreateTestRun", title, plan, environment, cases, variants);
    public static string PreviewUpdateTestRun(string title) => Format("AiActionPreviewUpdateTestRun", title);
    /// <summary>
    /// The clone preview names both the source title and the new title, then environment and case
    /// count.
    /// </summary>
    public static string PreviewCloneTestRun(string title, string newTitle, string environment, int cases) => Format("AiActionPreviewCloneTestRun", title, newTitle, environment, cases);
    public static string PreviewFinishTestRun(string title) => Format("AiActionPreviewFinishTestRun", title);
    public static string PreviewReopenTestRun(string title) => Format("AiActionPreviewReopenTestRun", title);
    /// <summary>
    /// Case and result counts are {1} and {2}.
    /// </summary>
    public static string PreviewDeleteTestRun(string title, int cases, int results) => Format("AiActionPreviewDeleteTestRun", title, cases, results);
    public static string UpdatedTestRun(string title) => Format("AiActionUpdatedTestRun", title);
    public static string CreatedTestRun(string title) => Format("AiActionCreatedTestRun", title);
    public static string ClonedTestRun(string title) => Format("AiActionClonedTestRun", title);
    public static string FinishedTestRun(string title) => Format("AiActionFinishedTestRun", title);
    public static string ReopenedTestRun(string title) => Format("AiActionReopenedTestRun", title);
    public static string DeletedTestRun(string title) => Format("AiActionDeletedTestRun", title);
    /// <summary>
    /// status is inserted as given, not translated here.
    /// </summary>
    public static string PreviewUpdateTestResult(string title, string status) => Format("AiActionPreviewUpdateTestResult", title, status);
    public static string UpdatedTestResult(string title) => Format("AiActionUpdatedTestResult", title);
    /// <summary>
    /// Row and cell counts are {2} and {3}, after title and status.
    /// </summary>
    public static string PreviewUpdateQuickTestResult(string title, string status, int rows, int cells) => Format("AiActionPreviewUpdateQuickTestResult", title, status, rows, cells);
    public static string UpdatedQuickTestResult(string title) => Format("AiActionUpdatedQuickTestResult", title);
    /// <summary>
    /// Fixed labels for a missing result and for active or inactive state.
    /// </summary>
    public static string NoTestResult => Get("AiActionNoTestResult");
    public static string Active => Get("AiActionActive");
    public static string Inactive => Get("AiActionInactive");
    public static string PreviewCreateProjectUserGroup(string title) => Format("AiActionPreviewCreateProjectUserGroup", title);
    public static string PreviewUpdateProjectUserGroup(string title) => Format("AiActionPreviewUpdateProjectUserGroup", title);
    public static string PreviewDeleteProjectUserGroup(string title) => Format("AiActionPreviewDeleteProjectUserGroup", title);
    /// <summary>
    /// A count of exactly 1 picks the key ending in Member; other counts, including 0, pick the one
    /// ending in Members.
    /// </summary>
    public static string PreviewAddProjectUserGroupMembers(string title, int count) => Format(count == 1 ? "AiActionPreviewAddProjectUserGroupMember" : "AiActionPreviewAddProjectUserGroupMembers", title, count);
    public static string PreviewRemoveProjectUserGroupMembers(string title, int count) => Format(count == 1 ? "AiActionPreviewRemoveProjectUserGroupMember" : "AiActionPreviewRemoveProjectUserGroupMembers", title, count);
    public static string CreatedProjectUserGroup(string title) => Format("AiActionCreatedProjectUserGroup", title);
    public static string UpdatedProjectUserGroup(string title) => Format("AiActionUpdatedProjectUserGroup", title);
    public static string DeletedProjectUserGroup(string title) => Format("AiActionDeletedProjectUserGroup", title);
    /// <summary>
    /// Same Member or Members choice for the result messages after adding or removing.
    /// </summary>
    public static string AddedProjectUserGroupMembers(string title, int count) => Format(count == 1 ? "AiActionAddedProjectUserGroupMember" : "AiActionAddedProjectUserGroupMembers", title, count);
    public static string RemovedProjectUserGroupMembers(string title, int count) => Format(count == 1 ? "AiActionRemovedProjectUserGroupMember" : "AiActionRemovedProjectUserGroupMembers", title, count);
    /// <summary>
    /// Project user messages pass only the title.
    /// </summary>
    public static string PreviewCreateProjectUser(string title) => Format("AiActionPreviewCreateProjectUser", title);
    public static string PreviewUpdateProjectUser(string title) => Format("AiActionPreviewUpdateProjectUser", title);
    public static string PreviewDeleteProjectUser(string title) => Format("AiActionPreviewDeleteProjectUser", title);
    public static string CreatedProjectUser(string title) => Format("AiActionCreatedProjectUser", title);
    public static string UpdatedProjectUser(string title) => Format("AiActionUpdatedProjectUser", title);
    public static string DeletedProjectUser(string title) => Format("AiActionDeletedProjectUser", title);
    /// <summary>
    /// Fixed error texts for project users, read through Get with no arguments.
    /// </summary>
    public static string ProjectUserNotFound => Get("AiActionProjectUserNotFound");
    public static string ExternalProjectUserReadOnly => Get("AiActionExternalProjectUserReadOnly");
    public static string InvalidProjectUser => Get("AiActionInvalidProjectUser");

}
