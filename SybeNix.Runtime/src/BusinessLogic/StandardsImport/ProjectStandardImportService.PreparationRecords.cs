/*
 * Private nested records carry import state: a PortableItem holds a baseline item with its
 * content, file bytes, variant identities and blockers; a PreparedItem pairs one with its
 * selection, target test case, hashes and preview; a Preparation groups prepared items under a
 * test unit; a ReceiptRecord wraps a receipt with version, target project, actor and command hash.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
   private sealed partial record OriginRecord;

   private sealed record ReceiptRecord(
      int Version,
      Guid TargetProject,
      Guid Actor,
      string CommandHash,
      ProjectStandardImportReceipt Receipt);

   private sealed record PreparedItem(
      PortableItem Source,
      ProjectStandardImportSelection Selection,
      string Key,
      Lineage Lineage,
      TestCase Target,
      string SourceHash,
      string LocalHash,
      string Head,
      ProjectStandardImportItemPreview Preview)
   {
      /// <summary>
      /// Defaults to an empty string, not null.
      /// </summary>
      internal string NamePrefix { get; init; } = "";
      internal string NameSuffix { get; init; } = "";
      /// <summary>
      /// Null unless set in an initializer.
      /// </summary>
      internal int? ContainerSourceId { get; init; }
      internal bool Skip { get; init; }
   }

   private sealed record Preparation(
      TestUnit Unit,
      PreparedItem[] Items,
      ProjectStandardImportPreview Preview)
   {
      /// <summary>
      /// Defaults to an empty array, so it is never null unless set so.
      /// </summary>
      internal PreparedUnit[] Containers { get; init; } = [];
      /// <summary>
      /// Guid.Empty unless set in an initializer.
      /// </summary>
      internal Guid SourceProjectId { get; init; }
   }

   private sealed record PortableItem(
      LibraryBaselineItem Item,
      LibraryBaselineItemContent Content,
      Guid UniqueId,
      Dictionary<string, byte[]> Bytes,
      Dictionary<int, Guid> VariantIdentities,
      string[] Blockers);

}
