/*
 * Supplies localized strings for the result status filter from this assembly's resources, using
 * the current UI culture, and builds a one-line summary caption of a filter.
 */
using System.Globalization;
using System.Resources;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.Main;

internal static class ResultStatusFilterText
{
    private static readonly ResourceManager Manager = new(
        "SybeNix.Main.Main.ResultStatusFilterText",
        typeof(ResultStatusFilterText).Assembly);

    internal static string Get(string key) =>
        Manager.GetString(key, CultureInfo.CurrentUICulture);

    /// <summary>
    /// An inactive filter gives All, and an invalid one gives UnavailableSelection. Otherwise the
    /// names are listed in filter order, unknown ids are formatted with MissingDefinition, and
    /// NoResult comes last.
    /// </summary>
    internal static string Caption(
        ResultStatusFilter filter,
        IEnumerable<TestResult> definitions)
    {
        if (!filter.IsActive)
            return Get("All");
        if (filter.HasInvalidSelection)
            return Get("UnavailableSelection");
        var names = definitions.ToDictionary(item => item.ID, item => item.Name);
        var values = filter.ResultDefinitionIds.Select(id => names.TryGetValue(id, out var name)
            ? name
            : string.Format(Get("MissingDefinition"), id)).ToList();
        if (filter.IncludeNoResult)
            values.Add(Get("NoResult"));
        return string.Join(", ", values);
    }
}
