/*
 * Reads a library baseline from the source project into a portable form for import. Problems that
 * only affect one test case are recorded on that item as blocker codes rather than failing the
 * whole read. ReadSourceCore works inside one review transaction: it loads the baseline, resolves
 * the selections, then checks each distinct selected test case for identities, unsupported
 * features, variant structure and image references, and loads its captured assets under a byte cap
 * shared by all items. Normalize validates a request and gives it a canonical order. The image
 * helpers find HTML and Markdown image references and match them to captured assets.
 */
using System.Data;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using Path = System.IO.Path;

public static partial class ProjectStandardImportService
{
    /// <summary>
    /// Structural faults throw: a baseline from another project, a selected case missing from the
    /// baseline, unreadable content, or assets over the size cap. Portability problems instead
    /// become blockers on the returned item, so the caller can see every item's status.
    /// </summary>
    static ProjectStandardImportService.PortableSource ReadSourceCore(Project source, User user, ProjectStandardImportRequest request)
    {
        // The using declaration disposes the transaction when the method returns. The same
        // transaction serves the unit read and each live identity lookup.
        using var transaction = new ReleaseReviewTransaction(source);
        var baseline = LibraryBaselineService.Get(source, user, request.SourceBaselineId);
        if (baseline.ProjectID != source.UniqueID) throw Error("SourceInvalid");
        var units = ReadSourceUnits(source, transaction, baseline, request);
        var selections = ResolveSelections(baseline, request, units);
        var items = new List<ProjectStandardImportService.PortableItem>();
        // The running total is never reset per item, so the 256,000,000-byte cap applies to the
        // whole read.
        long total = 0;
        // DistinctBy keeps the first selection for each source test case. A case mapped to several
        // targets is therefore read and loaded only once.
        foreach (var selection in selections.DistinctBy(i => i.SourceTestCaseId))
        {
            var item = baseline.Items.SingleOrDefault(i => i.ObjectType == "TestCases" && i.ObjectID == selection.SourceTestCaseId) ?? throw Error("SourceInvalid");
            var identity = baseline.Sources.SingleOrDefault(s => s.ObjectType == "TestCases" && s.ObjectID == item.ObjectID);
            var blockers = new List<string>();
            // A missing, unparsable or empty identity leaves sourceIdentity as Guid.Empty. The
            // item is still built, but it carries SourceIdentityMissing.
            if (!Guid.TryParse(identity?.ReferenceID, out var sourceIdentity) || sourceIdentity == Guid.Empty) blockers.Add("SourceIdentityMissing");
            var current = transaction.Value("SELECT [UniqueID] FROM [TestCases] WHERE [ID]=@ID", ("@ID", item.ObjectID));
            // A null result, meaning no live row, adds nothing here. If the identity was missing
            // and the row exists, this check also fires, so both codes appear.
            if (current != null && Guid.TryParse(Convert.ToString(current), out var currentIdentity) && currentIdentity != sourceIdentity) blockers.Add("SourceIdentityChanged");
            var content = JsonConvert.DeserializeObject<LibraryBaselineItemContent>(item.ContentJson) ?? throw Error("SourceInvalid");
            var snapshot = content.TestCase;
            ValidatePortableImageReferences(item, content, blockers);
            var variantIdentities = new Dictionary<int, Guid>();
            // When there is no snapshot, the variant checks below are skipped, but the assets are
            // still loaded and counted.
            if (content.Quick != null || snapshot == null) blockers.Add("QuickNotSupported");
            Dictionary<string, byte[]> assets;
            if (snapshot != null)
            {
                if (snapshot.Variants.Any(v => v.DataBinding != null)) blockers.Add("DataBindingNotSupported");
                // Exactly one primary variant is allowed; zero or two primaries both give
                // VariantStructureInvalid.
                if (snapshot.Variants.Count(v => v.IsPrimary) != 1) blockers.Add("VariantStructureInvalid");
                if (content.VariantDefinitions == null) blockers.Add("VariantDefinitionsMissing");
                foreach (var variant in snapshot.Variants)
                {
                    // Each variant's identity is looked up by variant ID. Only valid, non-empty
                    // GUIDs go into variantIdentities.
                    var identityHistory = baseline.Sources.SingleOrDefault(s => s.ObjectType == "TestCaseVariants" && s.ObjectID == variant.ID)?.ReferenceID;
                    if (!Guid.TryParse(identityHistory, out var variantIdentity) || variantIdentity == Guid.Empty) blockers.Add("VariantIdentityMissing");
                    else variantIdentities.Add(variant.ID, variantIdentity);
                }
                if ((content.VariantDefinitions != null) && content.VariantDefinitions.Any(v => v.UniqueID == Guid.Empty || v.Values.Any(value => value.UniqueID == Guid.Empty))) blockers.Add("VariantIdentityMissing");
                foreach (var definition in content.VariantDefinitions ?? [])
                    foreach (var image in HtmlConversionHelper.GetContainedImageFileNames(definition.DescriptionHtml))
                        if (!item.Assets.Any(asset => asset.Kind == "definition-inline" && asset.Context == "TestVariants:" + definition.ID.ToString() && (asset.OriginalReference.Equals(image, StringComparison.OrdinalIgnoreCase) || asset.FileName.Equals(Path.GetFileName(image), StringComparison.OrdinalIgnoreCase)))) blockers.Add("DefinitionImageMaterializationRequired");
            }
            assets = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            foreach (var asset in item.Assets)
            {
                // A rejected asset is skipped, so its bytes are never fetched or counted.
                if (asset.Availability != "captured" || asset.Kind is not ("inline" or "attachment" or "definition-inline" or "attribute-inline")) { blockers.Add("AssetNotPortable"); continue; }
                // The name must be bare and have an extension. For "img/a.png", GetFileName
                // returns "a.png", which differs from the name, so it is rejected.
                if (Path.GetFileName(asset.FileName) != asset.FileName || String.IsNullOrEmpty(Path.GetExtension(asset.FileName))) { blockers.Add("AssetNameInvalid"); continue; }
                var bytes = LibraryBaselineService.GetAsset(source, user, baseline.Summary.ID, asset.ID).Content;
                // Exceeding the cap throws instead of adding a blocker, which aborts the whole
                // read.
                total += bytes.Length; if (total > 256_000_000) throw Error("AssetLimitExceeded"); assets.Add(asset.ID, bytes);
            }
            items.Add(new ProjectStandardImportService.PortableItem(item, content, sourceIdentity, assets, variantIdentities, [.. blockers.Distinct()]));
        }
        return new ProjectStandardImportService.PortableSource(baseline.ProjectID, baseline.Summary.ID, [.. items]) { Units = units, Selections = selections };
    }
    static ProjectStandardImportRequest Normalize(Project source, Project target, ProjectStandardImportRequest request)
        => Normalize(source.UniqueID, target, request);
    static ProjectStandardImportRequest Normalize(Guid sourceId, Project target, ProjectStandardImportRequest request)
    {
        // A source case may appear several times with different targets, and a null target is
        // allowed. However, two items with the same source and both targets null form a duplicate
        // pair and are rejected. Each target ID may be used only once.
        if (sourceId == target.UniqueID || sourceId == Guid.Empty || target.UniqueID == Guid.Empty || request == null || request.OperationId == Guid.Empty || request.SourceBaselineId == Guid.Empty || request.TargetTestUnitId <= 0 || request.Items == null || request.Items.Length > 200 || request.SourceTestUnitIds == null || request.SourceTestUnitIds.Length > 200 || (request.Items.Length + request.SourceTestUnitIds.Length) == 0 || request.SourceTestUnitIds.Any(id => id <= 0) || request.SourceTestUnitIds.Distinct().Count() != request.SourceTestUnitIds.Length || request.ConflictHandling is not ("import" or "skip" or "rename") || request.Items.Any(i => i == null || i.SourceTestCaseId <= 0 || i.TargetTestCaseId is < 1) || request.Items.Where(i => i.TargetTestCaseId.HasValue).Select(i => i.TargetTestCaseId!.Value).Distinct().Count() != request.Items.Count(i => i.TargetTestCaseId.HasValue) || request.Items.Select(i => (i.SourceTestCaseId, i.TargetTestCaseId)).Distinct().Count() != request.Items.Length || request.NamePrefix == null || request.NameSuffix == null || request.NamePrefix.Length > 100 || request.NameSuffix.Length > 100)
            throw Error("Invalid");
        // Sorting the unit IDs, then the items by source ID and then by target ID (null as 0),
        // makes requests that differ only in order come out identical.
        return request with { SourceTestUnitIds = [.. request.SourceTestUnitIds.Order()], Items = [.. request.Items.OrderBy(i => i.SourceTestCaseId).ThenBy(i => i.TargetTestCaseId ?? 0)] };
    }
    /// <summary>
    /// The hash covers the Newtonsoft JSON serialization encoded as UTF-8. Values whose
    /// serialization differs, even only in member order, hash differently.
    /// </summary>
    static string Hash(object value) => TestCaseVersionService.Hash(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
    static ProjectStandardImportException Error(string code, Exception inner = null) => new(code, inner);
    /// <summary>
    /// Each text group is checked against its own asset kind and context. Top-level descriptions
    /// and snapshot texts use "inline" with any context. Definitions use "definition-inline" scoped
    /// to "TestVariants:" plus the definition ID. WYSIWYG attributes use "attribute-inline" scoped
    /// to "Attributes:" plus the source attribute ID.
    /// </summary>
    static void ValidatePortableImageReferences(LibraryBaselineItem item, LibraryBaselineItemContent content, List<string> blockers)
    {
        ValidateImageTexts([content.DescriptionRaw, content.EffectiveDescriptionHtml], item, "inline", null, "InlineImageMaterializationRequired", blockers);
        foreach (var definition in content.VariantDefinitions ?? [])
            ValidateImageTexts([definition.DescriptionRaw, definition.DescriptionHtml], item, "definition-inline", "TestVariants:" + definition.ID.ToString(), "DefinitionImageMaterializationRequired", blockers);
        var snapshot = content.TestCase;
        if (snapshot == null) return;
        ValidateImageTexts(Texts(snapshot), item, "inline", null, "InlineImageMaterializationRequired", blockers);

        foreach (var attribute in SnapshotAttributes(snapshot).Where(a => a.Type == "SimpleHtmlWysiwygEditor"))
            ValidateImageTexts([attribute.Value], item, "attribute-inline", "Attributes:" + attribute.SourceAttributeID.ToString(), "AttributeImageMaterializationRequired", blockers);
    }
    /// <summary>
    /// References are deduplicated ignoring case, so one missing image adds its code once per call.
    /// A reference is portable only when it is the images placeholder, a slash, and a plain file
    /// name. For example, placeholder plus "/sub/a.png" fails because GetFileName yields "a.png".
    /// An img tag without a src yields an empty string, which fails the prefix test.
    /// </summary>
    static void ValidateImageTexts(IEnumerable<string> texts, LibraryBaselineItem item, string kind, string context, string missingCode, List<string> blockers)
    {
        const string prefix = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/";
        foreach (var reference in texts.SelectMany(ImageReferences).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (!reference.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { blockers.Add("InlineImageNotPortable"); continue; }
            var name = reference[prefix.Length..];
            if (String.IsNullOrWhiteSpace(name) || Path.GetFileName(name) != name || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) blockers.Add("InlineImageNotPortable");
            else if (!item.Assets.Any(asset => asset.Kind == kind && (context == null || asset.Context == context) && asset.FileName.Equals(name, StringComparison.OrdinalIgnoreCase))) blockers.Add(missingCode);
        }
    }
    /// <summary>
    /// Yields references in three forms. The first is HTML img tags, with a quoted or unquoted src.
    /// The second is inline Markdown images, with optional angle brackets and a title. The third is
    /// reference-style Markdown definitions, yielded only when some image uses their label. All
    /// results are HTML-decoded.
    /// </summary>
    static IEnumerable<string> ImageReferences(string text)
    {
        foreach (Match match in Regex.Matches(text, @"<img\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
        {
            var source = Regex.Match(match.Value, @"\bsrc\s*=\s*(?:[""'](?<url>[^""']*)[""']|(?<url>[^\s>]+))", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            yield return source.Success ? WebUtility.HtmlDecode(source.Groups["url"].Value) : "";
        }
        foreach (Match match in Regex.Matches(text, @"!\[[^\]]*\]\(\s*<?(?<url>[^\s)>]+)>?(?:\s+[^)]*)?\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) yield return WebUtility.HtmlDecode(match.Groups["url"].Value);
        // In "![Logo][l]" the label is "l". For "![Logo][]" or "![Logo]" the alt "Logo" is used
        // instead. The lookahead excludes inline "(url)" images, which the previous loop already
        // covered.
        var labels = Regex.Matches(text, @"!\[(?<alt>[^\]]*)\](?:\[(?<label>[^\]]*)\])?(?!\()", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Cast<Match>().Select(match => match.Groups["label"].Success && match.Groups["label"].Value.Length > 0 ? match.Groups["label"].Value : match.Groups["alt"].Value).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Multiline mode lets the caret match each line, with up to three leading spaces. For
        // example, "[l]: x.png" yields "x.png" only when the text has an image labelled "l",
        // compared ignoring case.
        foreach (Match match in Regex.Matches(text, @"^\s{0,3}\[(?<label>[^\]]+)\]:\s*<?(?<url>[^\s>]+)>?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant))
            if (labels.Contains(match.Groups["label"].Value)) yield return WebUtility.HtmlDecode(match.Groups["url"].Value);
    }
}
