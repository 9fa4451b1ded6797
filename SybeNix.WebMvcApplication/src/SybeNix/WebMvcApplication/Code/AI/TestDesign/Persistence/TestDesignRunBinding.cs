namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

/// <summary>Binds one model output to the immutable test-situation facts it was generated from.</summary>
public sealed record TestDesignRunBinding(
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    int TestCaseId,
    string TestCaseReference,
    string TestCaseTitle,
    string ObjectVersion,
    string ContractVersion,
    string PrimarySourceId,
    string OutputLanguage,
    string? Focus,
    bool IsContextTruncated,
    IReadOnlyList<TestDesignRunSourceBinding> Sources,
    DateTime CreatedUtc);

/// <summary>Binds one evidence source that contributed to a generated test design.</summary>
public sealed record TestDesignRunSourceBinding(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);
