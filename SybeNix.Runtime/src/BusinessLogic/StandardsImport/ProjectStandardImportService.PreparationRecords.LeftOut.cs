// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside ProjectStandardImportService.PreparationRecords.cs.
   private sealed partial record PortableSource(
      Guid Actor,
      Guid SourceProjectId,
      PortableItem[] Items,
      PortableUnit[] Units,
      ProjectStandardImportSelection[] Selections);
