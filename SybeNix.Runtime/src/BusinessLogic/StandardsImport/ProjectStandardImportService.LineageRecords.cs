/*
 * Declares private records, nested in the partial import service, that carry a portable unit's
 * preparation state and the lineage fields linking target projects, areas and objects back to
 * their source.
 */
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService {
  /// <summary>
  /// Pairs a portable source unit with its key, its target test unit, a skip flag, a preview and a
  /// separate permission unit.
  /// </summary>
  private sealed record PreparedUnit(PortableUnit Source, string Key, TestUnit Target,
    bool Skip, ProjectStandardImportContainerPreview Preview, TestUnit PermissionUnit);
  private sealed partial record OriginRecord(Guid Target, string Key);
  private sealed record Lineage(int Version, Guid TargetProject, Guid SourceProject, Guid SourceObject,
    Guid TargetArea, int TargetId, Guid TargetObject, Guid BaselineId, string SourceHash,
    string AppliedHash, string RevisionId, Dictionary<Guid, Guid> Variants) {
    /// <summary>
    /// These init-only properties sit outside the positional constructor, so they are set by object
    /// initializer and stay 0 or null when omitted.
    /// </summary>
    public int SourceTestCaseId { get; init; }
    public string NamePrefix { get; init; }
    public string NameSuffix { get; init; }
  }
  /// <summary>
  /// Holds the same first seven fields as Lineage, without baseline, hashes, revision or variant
  /// map.
  /// </summary>
  private sealed record ContainerLineage(int Version, Guid TargetProject, Guid SourceProject,
    Guid SourceObject, Guid TargetArea, int TargetId, Guid TargetObject);
}
