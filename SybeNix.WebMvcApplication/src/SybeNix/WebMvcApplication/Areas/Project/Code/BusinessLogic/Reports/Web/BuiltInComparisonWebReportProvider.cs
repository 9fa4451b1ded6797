/*
 * Base for built-in web reports that compare result distributions across two or more candidates
 * supplied by a subclass. GetParameters offers the candidates as a required choice list. Generate
 * checks the format and the selection, builds a full dashboard for each selected candidate, and
 * tabulates one row per result with one column per candidate. The export helper then renders that
 * table as html, pdf or xlsx. Subclasses supply the constructor arguments, the parameter title and
 * the candidate list.
 */
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal abstract class BuiltInComparisonWebReportProvider : IWebReportProvider
{
    protected BuiltInComparisonWebReportProvider(string key, string title, string category, string parameterKey)
    {
        Descriptor = new WebReportDescriptor(key, title, new[] { category }, new[] { "html", "pdf", "xlsx" });
        ParameterKey = parameterKey;
    }

    public WebReportDescriptor Descriptor { get; }

    protected string ParameterKey { get; }

    protected abstract string ParameterTitle { get; }

    public IReadOnlyList<WebReportParameterDefinition> GetParameters(IWebReportContext context)
    {
        // Each choice value is the candidate Id as text, which Generate parses back.
        WebReportParameterChoice[] choices = GetCandidates(context)
            .Select(x => new WebReportParameterChoice(x.Id.ToString(), x.Title))
            .ToArray();
        // The first two candidates are preselected, or fewer when fewer exist.
        return new[]
        {
            new WebReportParameterDefinition(
                ParameterKey,
                ParameterTitle,
                WebReportParameterType.ChoiceList,
                true,
                choices,
                choices.Take(2).Select(x => x.Value).ToArray(),
                BuiltInWebReportText.SelectAtLeastTwo)
        };
    }

    public WebReportResult Generate(IWebReportContext context, WebReportRequest request)
    {
        // The format is matched case-insensitively against the three formats set in the
        // constructor.
        if (!Descriptor.Formats.Contains(request.Format, StringComparer.OrdinalIgnoreCase))
            throw new ArgumentException("Unsupported report format '" + request.Format + "'.", nameof(request));

        IReadOnlyList<Candidate> candidates = GetCandidates(context);
        // ToDictionary throws when two candidates share an Id.
        Dictionary<int, Candidate> byId = candidates.ToDictionary(x => x.Id);
        // A value that does not parse becomes 0, and Distinct collapses repeats. For example,
        // ["3","3","x"] becomes [3,0], which is rejected below unless some candidate has Id 0.
        int[] selectedIds = request.GetValues(ParameterKey)
            .Select(value => int.TryParse(value, out int id) ? id : 0)
            .Distinct()
            .ToArray();
        // The selection needs at least two distinct Ids, and every one of them must belong to a
        // current candidate.
        if (selectedIds.Length < 2 || selectedIds.Any(id => !byId.ContainsKey(id)))
            throw new ArgumentException(BuiltInWebReportText.SelectAtLeastTwo);

        // These casts throw InvalidCastException if the context holds other types.
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = (SybeNix.Runtime.Code.BusinessLogic.Projects.Project)context.Project;
        User user = (User)context.User;
        Candidate[] selected = selectedIds.Select(id => byId[id]).ToArray();
        // A separate helper builds each candidate's dashboard, and a null dashboard aborts the
        // whole report.
        var dashboards = selected.Select(candidate => new
        {
            Candidate = candidate,
            Dashboard = new PerformedTestsDashboardViewModelHelper(project, user)
                .CreateFullReportDashboard(candidate.ScopeObject)
                ?? throw new InvalidOperationException("The comparison report data is not available.")
        }).ToArray();
        BuiltInWebReportDocument document = CreateDocument(context, dashboards.Select(x => (x.Candidate, x.Dashboard)).ToArray());
        return BuiltInWebReportExportHelper.CreateResult(
            document,
            request.Format,
            context.BaseUrl,
            $"{project.TitleIntelligent} - {context.ContextTitle} - {Descriptor.Title}");
    }

    protected abstract IReadOnlyList<Candidate> GetCandidates(IWebReportContext context);

    private BuiltInWebReportDocument CreateDocument(
        IWebReportContext context,
        IReadOnlyList<(Candidate Candidate, PerformedTestsDashboardViewModel Dashboard)> dashboards)
    {
        // The rows are the case-insensitive union of result labels from all dashboards, sorted, so
        // a result seen by only one candidate still gets a row.
        string[] results = dashboards
            .SelectMany(x => x.Dashboard.ResultDistribution.Select(y => y.Result))
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();

        var columns = new List<BuiltInWebReportColumn>
        {
            new BuiltInWebReportColumn("result", BuiltInWebReportText.Result)
        };
        // There is one column per candidate, in selection order, keyed by its Id.
        columns.AddRange(dashboards.Select(x => new BuiltInWebReportColumn(x.Candidate.Id.ToString(), x.Candidate.Title)));
        IReadOnlyList<IReadOnlyList<string>> rows = results
            .Select(result =>
            {
                List<string> values = new List<string> { result };
                values.AddRange(dashboards.Select(x => FormatDistribution(x.Dashboard, result)));
                return (IReadOnlyList<string>)values;
            })
            .ToArray();
        // The header lists each candidate's title with its cumulated row count.
        var parameters = dashboards
            .Select(x => new KeyValuePair<string, string>(x.Candidate.Title, x.Dashboard.CumulatedRowCount.ToString()))
            .ToArray();

        return new BuiltInWebReportDocument(
            Descriptor.Title,
            context.ContextTitle,
            parameters,
            new[]
            {
                new BuiltInWebReportSection(
                    BuiltInWebReportText.Results,
                    columns,
                    rows)
            });
    }

    private static string FormatDistribution(PerformedTestsDashboardViewModel dashboard, string result)
    {
        PerformedTestsDashboardResultDistributionItemViewModel? item = dashboard.ResultDistribution
            .FirstOrDefault(x => string.Equals(x.Result, result, StringComparison.CurrentCultureIgnoreCase));
        // A result a dashboard lacks shows as "0 (0 %)". Otherwise, Count 3 with Percent 37.5
        // gives "3 (37.5 %)", and Percent 40.0 prints as "40".
        return item == null ? "0 (0 %)" : $"{item.Count} ({item.Percent:0.##} %)";
    }

    /// <summary>
    /// ScopeObject is what CreateFullReportDashboard receives for this candidate.
    /// </summary>
    protected sealed record Candidate(int Id, string Title, object ScopeObject);
}
