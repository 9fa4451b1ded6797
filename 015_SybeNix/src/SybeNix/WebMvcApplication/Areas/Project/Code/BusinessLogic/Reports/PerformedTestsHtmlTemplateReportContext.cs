namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

public sealed class PerformedTestsHtmlTemplateReportContext
{
    public string ReportKind { get; set; }
    public SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase ScopeObject { get; set; }
}
