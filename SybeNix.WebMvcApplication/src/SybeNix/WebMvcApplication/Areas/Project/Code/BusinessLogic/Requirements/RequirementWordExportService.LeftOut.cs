// Left out of the build: second copies of types that build elsewhere with all these members, kept beside RequirementWordExportService.cs.
    public enum RequirementWordExportCode
    {
        Succeeded,
        RequirementsDisabled,
        NotFound,
        Forbidden,
        RestrictedSubtree,
        UnsupportedFormat,
        GenerationFailed
    }

    public sealed record RequirementWordExportTarget(
        string Kind,
        int Id,
        int DocumentId,
        string Title,
        string VisualPath,
        int ChapterCount,
        string Fingerprint)
    {
        public bool IsChapter => Kind == RequirementWordExportService.ChapterKind;

        public string KindResourceText => IsChapter ? WebUiRes.UiRequirementChapter_78341250 : WebUiRes.UiRequirements_E1BB1EEC;
    }


    public sealed record RequirementWordExportArtifact(
        RequirementWordExportTarget Target,
        string NormalizedFormat,
        string FileName,
        string ContentType,
        byte[] Content,
        string ContentFingerprint);
