/*
 * Immutable records that describe a defect form: field definitions with their choices, entered
 * values, attachable files, and a context that bundles these with the parent item and its
 * permission flags. Being records, they compare by value.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker
{
    public sealed record DefectFieldChoice(string Key, string Label);

    /// <summary>
    /// Choices lists the allowed options for a field; Type is a plain string.
    /// </summary>
    public sealed record DefectFieldDefinition(
        string Key,
        string Label,
        string Type,
        bool Required,
        bool ReadOnly,
        string DefaultValue,
        System.Collections.Generic.IReadOnlyList<DefectFieldChoice> Choices);

    public sealed record DefectFieldValue(string Key, string Value);

    public sealed record DefectAttachmentOption(int Id, string Name, string Extension, long ByteLength);

    /// <summary>
    /// The Can flags only carry permissions; nothing here enforces them.
    /// </summary>
    public sealed record DefectWorkflowContext(
        string ParentKind,
        int ParentId,
        string ParentTitle,
        string ParentPath,
        bool CanCreate,
        bool CanComment,
        bool CanRefreshStatus,
        System.Collections.Generic.IReadOnlyList<DefectFieldDefinition> Fields,
        bool AttachmentsConfigured,
        bool AttachmentsRequired,
        System.Collections.Generic.IReadOnlyList<DefectAttachmentOption> Attachments,
        System.Collections.Generic.IReadOnlyList<DefectLinkContextItem> Links);
}
