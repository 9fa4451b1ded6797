/*
 * Exposes a project name, a logo image string, an element's ID and name, and a cumulated result
 * name.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public interface IReportingResultContainerAware
    {
        string ProjectName { get; }
        string LogoImageBase64 { get; }
        int ElementID { get; }
        string ElementName { get; }
        string CumulatedResultName { get; }
    }
}
