// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using WebReportParameterType = SybeNix.PlugInConnector.Specific.Reporting.Web.WebReportParameterType;

public static class WebReportParameterTypeNames
{
    extension(WebReportParameterType)
    {
        public static WebReportParameterType String => WebReportParameterType.Text;
        public static WebReportParameterType Choice => WebReportParameterType.Select;
        public static WebReportParameterType MultiChoice => WebReportParameterType.MultiSelect;
        public static WebReportParameterType ChoiceList => WebReportParameterType.MultiSelect;
    }
}
