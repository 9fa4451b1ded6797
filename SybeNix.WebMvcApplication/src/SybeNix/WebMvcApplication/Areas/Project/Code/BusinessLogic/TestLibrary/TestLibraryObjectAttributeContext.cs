namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;

/// <summary>
/// Web-only domain model for editing attributes on a single test library object.
/// </summary>
public sealed record TestLibraryObjectAttributeContext(
    int Id,
    int AttributeStyleFieldId,
    string CategoryName,
    string Name,
    string Value,
    bool Entail,
    bool IsDirect
)
{
    /// <summary>
    /// Attribute provenance metadata.
    /// </summary>
    public AttributeProvenanceMetadata? Metadata { get; init; }
}

/// <summary>
/// Web-only metadata describing a candidate attribute field (style field) for editing.
/// </summary>
public sealed record TestLibraryAvailableAttributeFieldContext(
    int Id,
    string Title,
    string Name,
    string DefaultValue,
    bool AllowMultipleInstances
);

/// <summary>
/// Web-only submission model for attribute updates.
/// </summary>
public sealed record TestLibraryObjectAttributeInput(
    int Id,
    int AttributeStyleFieldId,
    string CategoryName,
    string Name,
    string Value,
    bool Entail
);

/// <summary>
/// Web-only planning unit that can represent an update/add/remove of an attribute.
/// </summary>
public sealed record TestLibraryObjectAttributeChange(
    Runtime.Code.BusinessLogic.Attributes.Attribute? Existing,
    AttributeStyleField? StyleField,
    string CategoryName,
    string Name,
    string Value,
    bool Entail,
    TestLibraryObjectAttributeChangeKind Kind
);
