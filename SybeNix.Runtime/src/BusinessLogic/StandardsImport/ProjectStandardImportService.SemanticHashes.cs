/*
 * Computes a content-based identity hash for a test case, so that an item from an import source
 * and a local test case can be compared. SourceSemanticHash and LocalSemanticHash each build a
 * TestCaseVersionSnapshot and replace image file names in its texts with content hashes. Each then
 * passes the snapshot and an identically shaped variant-definition map to SemanticHash.
 * SemanticHash changes the snapshot in place: it blanks non-portable fields, gives assets
 * content-derived names, adds the referenced definitions to each variant and hashes the resulting
 * JSON. ReadSource wraps source reading and turns library baseline errors into import errors.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using Path = System.IO.Path;

public static partial class ProjectStandardImportService
{
    /// <summary>
    /// Inline attribute assets are matched to attributes when the asset Context equals
    /// "Attributes:" plus the attribute's SourceAttributeID. For example, Context "Attributes:7"
    /// rewrites only attributes whose SourceAttributeID is 7, replacing the asset file name with
    /// its ContentHash so that the file names chosen in the source do not affect the hash.
    /// </summary>
    private static string SourceSemanticHash(PortableItem item, ProjectStandardImportRequest request)
    {
        TestCaseVersionSnapshot snapshot = MaterializedSnapshot(item, request);
        foreach (LibraryBaselineAsset asset in item.Item.Assets.Where(a => a.Kind == "attribute-inline"))
            foreach (TestCaseVersionAttribute attribute in SnapshotAttributes(snapshot).Where(a => asset.Context == "Attributes:" + a.SourceAttributeID))
                attribute.Value = RenameImageText(attribute.Value, asset.FileName, asset.ContentHash);
        // A null VariantDefinitions passes null on, and SemanticHash then uses an empty map.
        // ToDictionary throws on duplicate IDs. The anonymous shape must match the one in
        // LocalSemanticHash so that both sides serialize the same way.
        return SemanticHash(snapshot, item.Content.VariantDefinitions?.ToDictionary(d => d.ID, d =>
            new { d.Name, DescriptionRaw = NormalizeDefinitionImages(d.DescriptionRaw, null, item, d.ID), DescriptionHtml = NormalizeDefinitionImages(d.DescriptionHtml, null, item, d.ID), Values = d.Values.Select(v => new { v.ID, v.Name }).ToArray() }));
    }

    private static string LocalSemanticHash(TestCase item)
    {
        TestCaseVersionSnapshot snapshot = TestCaseVersionService.Snapshot(item);
        // Only SimpleHtmlWysiwygEditor attributes are scanned. Each image name, deduplicated
        // case-insensitively, becomes the hash of its file under Attachments/HtmlImages/Attribute.
        // An absent file becomes the literal "missing", so the result is still deterministic.
        foreach (TestCaseVersionAttribute attribute in SnapshotAttributes(snapshot).Where(a => a.Type == "SimpleHtmlWysiwygEditor"))
            foreach (string file in HtmlConversionHelper.GetContainedImageFileNames(attribute.Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                string path = SafeAssetPath(Path.Combine(item.Project.BaseFolderPath.FullName, "Attachments", "HtmlImages", "Attribute"), file);
                string hash = File.Exists(path) ? TestCaseVersionService.Hash(File.ReadAllBytes(path)) : "missing";
                attribute.Value = RenameImageText(attribute.Value, file, hash);
            }

        // TestCase.Attachments includes dynamic links; hash only persisted files and keep
        // links as external assets.
        List<TestCaseVersionAsset> assets = [];
        foreach (Attachment attachment in item.Attachments)
        {
            if (attachment.IsDynamicallyLinked)
            {
                assets.Add(new TestCaseVersionAsset
                {
                    Kind = "external",
                    ID = attachment.ID.ToString(),
                    DisplayName = attachment.UserReadableName
                });
                continue;
            }

            // A name with a directory part, such as "sub/a.png", fails the first check, and a name
            // with characters that are invalid in file names fails the second. Either case aborts
            // the hash with AssetNameInvalid.
            if (Path.GetFileName(attachment.FileName) != attachment.FileName || attachment.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw Error("AssetNameInvalid");
            string path = Path.Combine(item.Project.BaseFolderPath.FullName, "Attachments", "TestCases", attachment.FileName);
            // A file on disk takes precedence over the in-memory Content. If neither exists, the
            // asset is marked Missing with an empty hash and zero length.
            byte[]? data = File.Exists(path) ? File.ReadAllBytes(path) : attachment.Content;
            assets.Add(new TestCaseVersionAsset
            {
                ID = attachment.ID.ToString(),
                Kind = "attachment",
                FileName = attachment.FileName,
                DisplayName = attachment.UserReadableName,
                Remarks = attachment.Remarks,
                AttachmentType = (int)attachment.Type,
                ContentHash = data == null ? "" : TestCaseVersionService.Hash(data),
                Length = data?.LongLength ?? 0,
                Missing = data == null
            });
        }
        // Image names come from every text in Texts and are deduplicated case-insensitively, so
        // "a.png" and "A.PNG" yield one inline asset. Only plain file names are accepted.
        foreach (var file in Texts(snapshot).SelectMany(HtmlConversionHelper.GetContainedImageFileNames).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (Path.GetFileName(file) != file)
                throw Error("AssetNameInvalid");
            string path = Path.Combine(item.Project.BaseFolderPath.FullName, "Attachments", "HtmlImages", "TestCase", file);
            byte[]? data = File.Exists(path) ? File.ReadAllBytes(path) : null;
            assets.Add(new TestCaseVersionAsset
            {
                ID = file,
                Kind = "inline",
                FileName = file,
                ContentHash = data == null ? "" : TestCaseVersionService.Hash(data),
                Length = data?.LongLength ?? 0,
                Missing = data == null
            });
        }
        snapshot.Assets = assets.ToArray();
        // The definition map covers every test variant in the project, projected to the same Name,
        // descriptions and Values shape as the source side.
        return SemanticHash(snapshot, item.Project.TestVariantManager.GetAllTestVariants().ToDictionary(d => d.ID, d =>
            new { d.Name, DescriptionRaw = NormalizeDefinitionImages(d.GetDescriptionRaw(default), d, null, null), DescriptionHtml = NormalizeDefinitionImages(d.GetDescription(default), d, null, null), Values = d.Values.Select(v => new { v.ID, v.Name }).ToArray() }));
    }

    /// <summary>
    /// The snapshot is modified in place, so callers must not reuse it after hashing.
    /// </summary>
    private static string SemanticHash<T>(TestCaseVersionSnapshot snapshot, Dictionary<int, T>? definitions)
    {
        // Only portable semantic content participates in identity.
        snapshot.Requirements = [];
        snapshot.Dependencies = [];
        snapshot.DependencyProvenance = "";
        snapshot.EffectiveAttributes = [];
        snapshot.EstimatedDurationMinutes = 0;
        // Tags are sorted ordinally so that their stored order does not change the hash.
        snapshot.Tags = snapshot.Tags.Order(StringComparer.Ordinal).ToArray();
        // Inline image references in all texts are renamed to the image's content hash, and the
        // label fields are cleared so that only the bytes identify the image.
        foreach (TestCaseVersionAsset asset in snapshot.Assets)
            if (asset.Kind == "inline")
            {
                RenameImage(snapshot, asset.FileName, asset.ContentHash);
                asset.DisplayName = "";
                asset.Remarks = "";
            }
        // This must run after the renaming above, which still needs the original FileName.
        // Afterwards, two assets with identical bytes share the same ID and FileName, and every
        // missing asset gets an empty ID.
        foreach (TestCaseVersionAsset asset in snapshot.Assets)
        {
            asset.ID = asset.ContentHash;
            asset.FileName = asset.ContentHash;
        }
        JObject json = JObject.FromObject(snapshot);
        // Variant-local identifiers and titles are reset so that only content is compared. The
        // definitions are then embedded per variant.
        foreach (JToken variant in (JArray)json["Variants"]!)
        {
            variant["ID"] = 0;
            variant["VariantValueIDs"] = "";
            variant["Title"] = "";
            variant["EffectiveAttributes"] = new JArray();
            // For each definition, only the values this variant references are kept, ordered by
            // ID, and definitions left with no values are dropped. For example, ValueIDs [5,3] and
            // a definition "OS" with values 1, 3 and 5 give "OS" with values 3 and 5. The
            // surviving definitions are ordered by Name.
            HashSet<int> values = variant["ValueIDs"]!.Values<int>().ToHashSet();
            variant["DefinitionContext"] = new JArray(JObject.FromObject(definitions ?? new()).Properties()
                .Select(property =>
                {
                    JObject definition = (JObject)property.Value.DeepClone();
                    definition["Values"] = new JArray(((JArray)definition["Values"]!)
                        .Where(value => values.Contains(value["ID"]!.Value<int>()))
                        .OrderBy(value => value["ID"]!.Value<int>()));
                    return definition;
                })
                .Where(definition => definition["Values"]!.HasValues)
                .OrderBy(definition => definition["Name"]!.ToString(), StringComparer.Ordinal));
        }
        // Non-inline assets are all kept, while inline assets collapse to one entry per content
        // hash. The final order is Kind, then ContentHash, then DisplayName, all ordinal, so the
        // input order cannot affect the hash.
        json["Assets"] = JArray.FromObject(snapshot.Assets.Where(asset => asset.Kind != "inline")
            .Concat(snapshot.Assets.Where(asset => asset.Kind == "inline").DistinctBy(asset => asset.ContentHash))
            .OrderBy(asset => asset.Kind, StringComparer.Ordinal).ThenBy(asset => asset.ContentHash, StringComparer.Ordinal).ThenBy(asset => asset.DisplayName, StringComparer.Ordinal));
        return Hash(json);
    }

    /// <summary>
    /// This must list the same twelve variant fields that RenameImage rewrites, plus the two
    /// description fields. Otherwise an image could be collected as an asset while its reference
    /// keeps the old name.
    /// </summary>
    private static IEnumerable<string> Texts(TestCaseVersionSnapshot snapshot) =>
        new[] { snapshot.DescriptionRaw, snapshot.DescriptionHtml }.Concat(snapshot.Variants.SelectMany(v => new[] {
            v.PrerequisitesRaw, v.PrerequisitesHtml, v.StepsRaw, v.StepsHtml, v.ExpectedRaw, v.ExpectedHtml,
            v.EffectivePrerequisitesRaw, v.EffectivePrerequisitesHtml, v.EffectiveStepsRaw, v.EffectiveStepsHtml,
            v.EffectiveExpectedRaw, v.EffectiveExpectedHtml }));

    /// <summary>
    /// Every description and variant text, including the Effective copies, is rewritten, so each
    /// reference to oldName in the snapshot becomes newName.
    /// </summary>
    private static void RenameImage(TestCaseVersionSnapshot snapshot, string oldName, string newName)
    {
        string Rename(string? value) => RenameImageText(value, oldName, newName);
        snapshot.DescriptionRaw = Rename(snapshot.DescriptionRaw);
        snapshot.DescriptionHtml = Rename(snapshot.DescriptionHtml);
        foreach (TestCaseVersionVariant variant in snapshot.Variants)
        {
            variant.PrerequisitesRaw = Rename(variant.PrerequisitesRaw);
            variant.PrerequisitesHtml = Rename(variant.PrerequisitesHtml);
            variant.StepsRaw = Rename(variant.StepsRaw);
            variant.StepsHtml = Rename(variant.StepsHtml);
            variant.ExpectedRaw = Rename(variant.ExpectedRaw);
            variant.ExpectedHtml = Rename(variant.ExpectedHtml);
            variant.EffectivePrerequisitesRaw = Rename(variant.EffectivePrerequisitesRaw);
            variant.EffectivePrerequisitesHtml = Rename(variant.EffectivePrerequisitesHtml);
            variant.EffectiveStepsRaw = Rename(variant.EffectiveStepsRaw);
            variant.EffectiveStepsHtml = Rename(variant.EffectiveStepsHtml);
            variant.EffectiveExpectedRaw = Rename(variant.EffectiveExpectedRaw);
            variant.EffectiveExpectedHtml = Rename(variant.EffectiveExpectedHtml);
        }
    }

    private static string RenameImageText(string? value, string oldName, string newName)
    {
        return TestCaseVersionService.RenameImageReference(value, oldName, newName);
    }

    /// <summary>
    /// Top-level and per-variant attributes, both plain and effective, are combined. Distinct keeps
    /// repeated entries from being rewritten twice.
    /// </summary>
    private static IEnumerable<TestCaseVersionAttribute> SnapshotAttributes(TestCaseVersionSnapshot snapshot) =>
        snapshot.Attributes.Concat(snapshot.EffectiveAttributes).Concat(snapshot.Variants.SelectMany(v => v.Attributes.Concat(v.EffectiveAttributes))).Distinct();

    private static PortableSource ReadSource(Project source, User user, ProjectStandardImportRequest request)
    {
        // A "Forbidden" code is kept as is, while any other LibraryBaselineException becomes
        // SourceInvalid. The original exception is passed along with the new error.
        try { return ReadSourceCore(source, user, request); }
        catch (LibraryBaselineException ex) { throw Error(ex.Code == "Forbidden" ? "Forbidden" : "SourceInvalid", ex); }
    }
}
