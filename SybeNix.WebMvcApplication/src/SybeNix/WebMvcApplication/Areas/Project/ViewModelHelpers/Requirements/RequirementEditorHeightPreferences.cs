/*
 * Loads and saves per-user, per-project heights for requirement detail editors: the description
 * editor and the HTML WYSIWYG dynamic attribute editors. Every incoming editor key is first
 * normalized by TryNormalizeEditorKey to a canonical form. That form is combined with the
 * project's unique ID to make a storage key in the user's DynamicSettings. Stored values are
 * invariant-culture integer strings, and every height read from settings or written to them passes
 * through ClampHeight, so stored heights stay between 160 and 900. ApplyDynamicAttributeHeights is
 * the bulk entry point that overwrites EditorHeight on attribute view models.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;

public static class RequirementEditorHeightPreferences
{
    /// <summary>
    /// Canonical key for the description editor; matching ignores case, but normalization always
    /// yields this lowercase form.
    /// </summary>
    public const string DescriptionKey = "description";

    /// <summary>
    /// Dynamic attribute keys are this prefix followed by a positive integer attribute ID, e.g.
    /// "dynamicAttribute:42".
    /// </summary>
    public const string DynamicAttributeKeyPrefix = "dynamicAttribute:";

    /// <summary>
    /// Lower bound for stored and loaded heights; ClampHeight uses the same value.
    /// </summary>
    public const int MinHeight = 160;

    public const int MaxHeight = 900;

    /// <summary>
    /// Fallback for the description editor and for any key that is not a dynamic attribute key.
    /// </summary>
    public const int DefaultDescriptionHeight = 320;

    /// <summary>
    /// Fallback for dynamic attribute editors when there is no stored value and no positive
    /// default.
    /// </summary>
    public const int DefaultDynamicAttributeHeight = 220;

    public static void ApplyDynamicAttributeHeights(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        IEnumerable<AttributeViewModel> attributes)
    {
        // Only attributes whose TypeString exactly matches "SimpleHtmlWysiwygEditor"
        // (case-sensitive) are touched. The current EditorHeight is the default, so an attribute
        // with no stored value keeps its height, clamped. An EditorHeight of 0 becomes 220 for a
        // positive ID, or 160 for an ID that fails normalization.
        foreach (AttributeViewModel attribute in attributes.Where<AttributeViewModel>((Func<AttributeViewModel, bool>) (x => string.Equals(x.TypeString, "SimpleHtmlWysiwygEditor", StringComparison.Ordinal))))
            attribute.EditorHeight = RequirementEditorHeightPreferences.LoadHeight(project, user, RequirementEditorHeightPreferences.CreateDynamicAttributeKey(attribute.ID), attribute.EditorHeight);
    }

    public static bool TryNormalizeEditorKey(string? editorKey, out string normalizedKey)
    {
        normalizedKey = string.Empty;
        if (string.IsNullOrWhiteSpace(editorKey))
            return false;
        // Trimming lets padded keys such as " description " match; the dynamic form is tried
        // first.
        string? nullable = editorKey?.Trim();
        if (RequirementEditorHeightPreferences.TryNormalizeDynamicAttributeKey(nullable, out normalizedKey))
            return true;
        // The description match ignores case, so "Description" normalizes to "description";
        // anything else yields an empty key and false.
        normalizedKey = !string.Equals(nullable, "description", StringComparison.OrdinalIgnoreCase) ? string.Empty : "description";
        return normalizedKey.Length > 0;
    }

    public static int LoadHeight(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string editorKey)
    {
        string normalizedKey;
        // An unrecognized key returns 320 without touching settings; a valid key falls back to its
        // own default, which is 220 for dynamic attributes.
        return !RequirementEditorHeightPreferences.TryNormalizeEditorKey(editorKey, out normalizedKey) ? 320 : RequirementEditorHeightPreferences.LoadHeightByNormalizedKey(project, user, normalizedKey, RequirementEditorHeightPreferences.GetDefaultHeight(normalizedKey));
    }

    public static int LoadHeight(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string editorKey, int defaultHeight)
    {
        string normalizedKey;
        // A non-positive defaultHeight is replaced by the key's own default. For an invalid key
        // the given default is only clamped, so 0 becomes 160.
        return !RequirementEditorHeightPreferences.TryNormalizeEditorKey(editorKey, out normalizedKey) ? RequirementEditorHeightPreferences.ClampHeight(defaultHeight) : RequirementEditorHeightPreferences.LoadHeightByNormalizedKey(project, user, normalizedKey, defaultHeight > 0 ? defaultHeight : RequirementEditorHeightPreferences.GetDefaultHeight(normalizedKey));
    }

    private static int LoadHeightByNormalizedKey(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string normalizedKey,
        int defaultHeight)
    {
        int result;
        // A missing setting gives null, which int.TryParse rejects, as it does non-numeric or
        // overflowing text; all of these fall back to the clamped default. A stored "1200" loads
        // as 900.
        return int.TryParse(user.DynamicSettings[(object) RequirementEditorHeightPreferences.CreateStorageKey(project, normalizedKey)]?.ToString(), NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture, out result) ? RequirementEditorHeightPreferences.ClampHeight(result) : RequirementEditorHeightPreferences.ClampHeight(defaultHeight);
    }

    public static int SaveHeight(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string editorKey,
        int height)
    {
        string normalizedKey;
        // Invalid keys are never persisted; 320 is returned instead.
        if (!RequirementEditorHeightPreferences.TryNormalizeEditorKey(editorKey, out normalizedKey))
            return 320;
        int num = RequirementEditorHeightPreferences.ClampHeight(height);
        user.DynamicSettings[(object) RequirementEditorHeightPreferences.CreateStorageKey(project, normalizedKey)] = (object) num.ToString((IFormatProvider) CultureInfo.InvariantCulture);
        user.DynamicSettings.Flush();
        // The clamped value is both stored and returned, so the caller sees the effective height,
        // e.g. 50 becomes 160.
        return num;
    }

    public static int ClampHeight(int height)
    {
        return Math.Clamp(height, 160, 900);
    }

    public static int GetDefaultHeight(string editorKey)
    {
        if (RequirementEditorHeightPreferences.IsDynamicAttributeKey(editorKey))
            return 220;
        string normalizedKey;
        // Every key that is not a dynamic attribute key gets 320, whether or not it is recognized.
        return !RequirementEditorHeightPreferences.TryNormalizeEditorKey(editorKey, out normalizedKey) ? 320 : 320;
    }

    public static string CreateDynamicAttributeKey(int attributeId)
    {
        return string.Format("{0}{1}", RequirementEditorHeightPreferences.DynamicAttributeKeyPrefix, attributeId);
    }

    private static string CreateStorageKey(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string editorKey)
    {
        // Keys are scoped per project through its unique ID string, and per user because they live
        // in that user's DynamicSettings.
        return "WebClient.Requirements.DetailEditorHeight." + ((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase) project).UniqueIDAsString + "." + editorKey;
    }

    private static bool TryNormalizeDynamicAttributeKey(string editorKey, out string normalizedKey)
    {
        normalizedKey = string.Empty;
        // The prefix match ignores case, but the rebuilt key always uses the canonical prefix.
        if (!editorKey.StartsWith(RequirementEditorHeightPreferences.DynamicAttributeKeyPrefix, StringComparison.OrdinalIgnoreCase))
            return false;
        string s = editorKey.Substring(RequirementEditorHeightPreferences.DynamicAttributeKeyPrefix.Length);
        int result;
        // NumberStyles.Integer accepts a sign and surrounding whitespace, so
        // "DYNAMICATTRIBUTE:+007" normalizes to "dynamicAttribute:7". Zero, negative and
        // overflowing IDs are rejected.
        if (!int.TryParse(s, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture, out result) || result <= 0)
            return false;
        normalizedKey = RequirementEditorHeightPreferences.CreateDynamicAttributeKey(result);
        return true;
    }

    private static bool IsDynamicAttributeKey(string editorKey)
    {
        string normalizedKey;
        return RequirementEditorHeightPreferences.TryNormalizeDynamicAttributeKey(editorKey, out normalizedKey);
    }
}
