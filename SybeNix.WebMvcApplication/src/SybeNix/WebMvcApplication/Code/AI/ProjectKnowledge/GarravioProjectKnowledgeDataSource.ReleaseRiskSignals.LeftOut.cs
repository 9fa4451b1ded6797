// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside GarravioProjectKnowledgeDataSource.ReleaseRiskSignals.cs.
    private sealed record ReleaseRiskProjectionData(
      ProjectKnowledgeDataSet RequirementData,
      ProjectKnowledgeDataSet TestCaseData,
      ProjectKnowledgeDataSet HistoryData,
      ProjectKnowledgeDataSet ResultData,
      ProjectKnowledgeDataSet PlannedData,
      ProjectKnowledgeRelationDataSet RelationData,
      ProjectKnowledgeDataSet ChangeData,
      IReadOnlyList<ProjectReleaseRiskObject> Requirements,
      IReadOnlyList<ProjectReleaseRiskObject> TestCases,
      IReadOnlyList<ProjectHistoryPoint> History,
      IReadOnlyList<ProjectReleaseRiskResult> Results) {
      /// <summary>
      /// Init-only rather than positional, so it is set afterwards with a `with` expression; it is
      /// true when the user holds the admin or project-manager role.
      /// </summary>
      public bool ChangeIntelligenceAuthorized { get; init; }

      /// <summary>
      /// Stays null unless the user holds the admin or project-manager role.
      /// </summary>
      public ProjectReleaseRiskChangeCoverage ChangeCoverage { get; init; }
    }

    private sealed record ReleaseRiskProjectionSet(
      bool StoredDocumentIsValid,
      bool HasExplicitContexts,
      ReleaseRiskProjectionData Data,
      IReadOnlyList<ProjectReleaseRiskProjection> Projections) {
      /// <summary>
      /// Both flags false, null Data and no projections; the reader checks the validity flag and
      /// the null Data and returns an empty signal list with a manual-repair note.
      /// </summary>
      public static ReleaseRiskProjectionSet Invalid => new(false, false, null, []);
    }
