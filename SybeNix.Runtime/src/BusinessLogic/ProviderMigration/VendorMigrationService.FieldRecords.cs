/*
 * Declares private record types the migration class uses for field mapping: a per-field binding
 * and a bundle that groups bindings with their results, diagnostics, candidates and options under
 * one root test unit.
 */
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
    private sealed partial record FolderState;

    /// <summary>
    /// Pairs a source field with a target name, type and action; Style and Existing may be null,
    /// and Values maps strings to strings.
    /// </summary>
    private sealed record FieldBinding(
        string Source,
        string Name,
        string Type,
        string Action,
        AttributeStyle? Style,
        AttributeStyleField? Existing,
        Dictionary<string, string> Values);

    /// <summary>
    /// Records compare by value, but its arrays compare by reference, not by their contents.
    /// </summary>
    private sealed record PreparedFields(
        TestUnit Root,
        FieldBinding[] Bindings,
        VendorMigrationFieldResult[] Results,
        VendorMigrationDiagnostic[] Diagnostics,
        VendorMigrationFieldCandidate[] Candidates,
        VendorMigrationFieldOptions Options);
}
