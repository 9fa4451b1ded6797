/*
 * Checks a user's edited selection of generated test data sets against a completed, current
 * snapshot and returns a reviewed design limited to that selection. The edits are merged into a
 * copy of the full result, serialized, and run back through the response parser and validator, so
 * edited values pass the same checks as model output. Every rejection throws the one exception
 * built by Invalid.
 */
using System.Text.Json;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed record TestDesignSelectedDataSet(
    string DataSetId,
    string ExpectedValidity,
    IReadOnlyList<TestDesignSelectedValue> Values);

public sealed record TestDesignSelectedValue(string VariableId, string ClassId, string Value);

public sealed record TestDesignReviewedSelection(TestDesignRunBinding Binding, TestDesignValidationResult Design);

public sealed record TestDesignExportFile(byte[] Content, string ContentType, string FileName, int DataSetCount);

public sealed class TestDesignReviewValidator
{
    private TestDesignResponseParser parser;
    private TestDesignValidator validator;

    public TestDesignReviewValidator(TestDesignResponseParser parser, TestDesignValidator validator)
    {
        this.parser = parser;
        this.validator = validator;
    }

    public TestDesignReviewedSelection Validate(
        TestDesignExecutionSnapshot snapshot,
        TestDesignSelection selection)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        ArgumentNullException.ThrowIfNull(selection);
        // Only a completed, non-outdated execution with a stored design can be edited.
        if (snapshot.Status != AiExecutionStatus.Completed || snapshot.IsOutdated || snapshot.Design == null)
        {
            throw Invalid();
        }

        var source = snapshot.Design.Result;
        // The selection must hold 1 to 24 sets and no more sets than the design has. For example,
        // 25 sets fail even if the source has 30.
        if (selection.DataSets == null || selection.DataSets.Count < 1 || selection.DataSets.Count > 24 || selection.DataSets.Count > source.DataSets.Count)
        {
            throw Invalid();
        }

        var sourceById = source.DataSets.ToDictionary(item => item.DataSetId, StringComparer.Ordinal);
        var selected = new Dictionary<string, TestDesignSelectedDataSet>(StringComparer.Ordinal);
        foreach (var edit in selection.DataSets)
        {
            // Each edit needs a non-blank id that is not repeated (TryAdd fails on a repeat) and
            // exists in the source. Its validity must equal the original enum name, ignoring case,
            // so validity cannot be changed.
            if (edit == null || string.IsNullOrWhiteSpace(edit.DataSetId)
                || !selected.TryAdd(edit.DataSetId, edit)
                || !sourceById.TryGetValue(edit.DataSetId, out var original)
                || !string.Equals(edit.ExpectedValidity, original.ExpectedValidity.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                throw Invalid();
            }

            ValidateShape(edit, original);
        }

        // Unselected sets stay unchanged and in their original order, so revalidation sees the
        // whole design rather than only the edited sets.
        var edited = CopyResult(source, source.DataSets.Select(item => selected.TryGetValue(item.DataSetId, out var edit) ? ApplyEdit(item, edit) : item).ToArray());
        var sourceIds = snapshot.Binding.Sources.Select(source => source.SourceId).ToHashSet(StringComparer.Ordinal);
        // Revalidation is checked against the source ids and primary source of the snapshot's
        // binding.
        var revalidated = parser.Parse(AiContractJson.Serialize(edited), sourceIds, snapshot.Binding.PrimarySourceId);
        var validation = validator.Validate(revalidated);
        var selectedIds = selected.Keys.ToHashSet(StringComparer.Ordinal);
        // After validation, the result is cut back to the selected ids, so the export holds only
        // what the user chose.
        var bounded = CopyResult(validation.Result, validation.Result.DataSets.Where(item => selectedIds.Contains(item.DataSetId)).ToArray());
        // Warnings without a DataSetId apply to the whole design and are always kept.
        var warnings = validation.Warnings.Where(item => item.DataSetId == null || selectedIds.Contains(item.DataSetId)).ToArray();
        return new TestDesignReviewedSelection(snapshot.Binding, new TestDesignValidationResult { Result = bounded, Warnings = warnings });
    }

    private static void ValidateShape(
        TestDesignSelectedDataSet edit,
        TestDesignDataSet source)
    {
        // Equal counts, no repeated variables and only known variables together mean the edit
        // covers exactly the source's variables.
        if (edit.Values == null || edit.Values.Count != source.Values.Count)
        {
            throw Invalid();
        }

        var values = source.Values.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var value in edit.Values)
        {
            // Each value must keep its original ClassId and be non-null and at most 500 characters
            // long. Only the value text itself may change.
            if (value == null || !seen.Add(value.VariableId) || !values.TryGetValue(value.VariableId, out var original)
                || !string.Equals(value.ClassId, original.ClassId, StringComparison.Ordinal) || value.Value == null || value.Value.Length > 500)
            {
                throw Invalid();
            }
        }
    }

    private static TestDesignDataSet ApplyEdit(TestDesignDataSet source, TestDesignSelectedDataSet edit)
    {
        // The indexer below cannot miss, because ValidateShape has already ensured every source
        // variable appears in the edit.
        var values = edit.Values.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
        return new TestDesignDataSet
        {
            DataSetId = source.DataSetId,
            ExpectedValidity = source.ExpectedValidity,
            Techniques = source.Techniques,
            Rationale = source.Rationale,
            Values = source.Values.Select(item => new TestDesignDataSetValue
            {
                VariableId = item.VariableId,
                ClassId = item.ClassId,
                Value = values[item.VariableId].Value
            }).ToArray(),
            SourceIds = source.SourceIds
        };
    }

    /// <summary>
    /// Copies every top-level field but the data sets, so the parsed, validated and bounded results
    /// keep the source's summary, variables and classes.
    /// </summary>
    private static TestDesignModelResult CopyResult(TestDesignModelResult source, IReadOnlyList<TestDesignDataSet> dataSets)
    {
        return new TestDesignModelResult
        {
            ContractVersion = source.ContractVersion,
            Summary = source.Summary,
            Techniques = source.Techniques,
            Variables = source.Variables,
            EquivalenceClasses = source.EquivalenceClasses,
            DataSets = dataSets,
            RequiresHumanDecision = source.RequiresHumanDecision
        };
    }

    private static TestDesignResponseException Invalid()
    {
        return new TestDesignResponseException("Die bearbeiteten Testdaten sind ungültig oder nicht mehr aktuell.", null);
    }
}
