// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside ProjectStandardImportService.LineageRecords.cs.
  private sealed partial record AttributeOwnership(int Version, Guid ProjectId,
    Guid ObjectUniqueId, OwnedAttribute[] Items);
