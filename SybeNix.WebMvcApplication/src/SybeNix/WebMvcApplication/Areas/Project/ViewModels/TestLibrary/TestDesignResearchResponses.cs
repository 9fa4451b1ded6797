/*
 * Immutable records for test-design data: variables with constraints, classes tied to a variable
 * by VariableId, and data sets with techniques and values, each listing SourceIds.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed record TestDesignVariableResponse(
    string VariableId,
    string Name,
    string Description,
    string DataTypeCode,
    string DataTypeCaption,
    TestDesignConstraintsResponse Constraints,
    IReadOnlyList<string> SourceIds
);

/// <summary>
/// Minimum and Maximum are strings whatever the data type, each with its own inclusive flag; the
/// length bounds are nullable.
/// </summary>
public sealed record TestDesignConstraintsResponse(
    string Minimum,
    string Maximum,
    bool MinimumInclusive,
    bool MaximumInclusive,
    int? MinimumLength,
    int? MaximumLength,
    IReadOnlyList<string> AllowedValues
);

/// <summary>
/// VariableId is a plain string, matched against a TestDesignVariableResponse.VariableId.
/// </summary>
public sealed record TestDesignClassResponse(
    string ClassId,
    string VariableId,
    string KindCode,
    string KindCaption,
    string Label,
    string Rationale,
    IReadOnlyList<string> RepresentativeValues,
    IReadOnlyList<string> SourceIds
);

public sealed record TestDesignDataSetResponse(
    string DataSetId,
    string ExpectedValidityCode,
    string ExpectedValidityCaption,
    IReadOnlyList<TestDesignTechniqueResponse> Techniques,
    string Rationale,
    IReadOnlyList<TestDesignDataSetValueResponse> Values,
    IReadOnlyList<string> SourceIds
);
