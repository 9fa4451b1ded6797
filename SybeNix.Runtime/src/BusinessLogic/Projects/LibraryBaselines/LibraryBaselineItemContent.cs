/*
 * Settable container for one baseline item's stored content: description, attributes, tags, linked
 * test cases, and optional test-case, quick and variant data. Strings and most arrays start empty,
 * not null.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

public sealed class LibraryBaselineItemContent
{
    public int Version { get; set; } = 1;
    public string TextFormat { get; set; } = ItemTextFormats.Html;
    public LibraryBaselineSource? DescriptionSource { get; set; }
    public LibraryBaselineSource? AttachmentSource { get; set; }
    /// <summary>
    /// Raw and effective descriptions are stored side by side, and nothing here derives one from
    /// the other.
    /// </summary>
    public string DescriptionRaw { get; set; } = "";
    public string EffectiveDescriptionHtml { get; set; } = "";
    public TestCaseVersionAttribute[] Attributes { get; set; } = [];
    public TestCaseVersionAttribute[] EffectiveAttributes { get; set; } = [];
    public string[] Tags { get; set; } = [];
    public TestCaseVersionRelationship[] LinkedTestCases { get; set; } = [];
    public TestCaseVersionSnapshot? TestCase { get; set; }
    public LibraryBaselineQuickContent? Quick { get; set; }
    /// <summary>
    /// Unlike the other arrays, this one stays null until set.
    /// </summary>
    public LibraryBaselineVariantDefinition[]? VariantDefinitions { get; set; }
}

public sealed record LibraryBaselineVariantDefinition(
    int ID,
    Guid UniqueID,
    string Name,
    string DescriptionRaw,
    string DescriptionHtml,
    int OrderPosition,
    LibraryBaselineVariantValueDefinition[] Values);
