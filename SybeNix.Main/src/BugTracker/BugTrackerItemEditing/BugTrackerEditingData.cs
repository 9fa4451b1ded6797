using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.Main.BugTracker.BugTrackerItemEditing;

/// <summary>
/// Immutable snapshot of the bug‑tracker item editing state.
/// </summary>
public sealed record BugTrackerEditingData(
    bool UseEntryForm,
    bool UploadAttachmentsWithoutForm,
    Dictionary<string, string>? AdvancedSettings,
    string? Summary,
    string? Description,
    AttachmentCollection? Attachments);
