namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>
/// The object an HTML template report of the performed-tests area renders, with its report kind
/// (see PerformedTestsHtmlTemplateReportKinds).
/// </summary>
public sealed class PerformedTestsHtmlTemplateReportContext(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase scopeObject, string reportKind)
{
    public string ReportKind { get; } = reportKind;
    public SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase ScopeObject { get; } = scopeObject;
}
