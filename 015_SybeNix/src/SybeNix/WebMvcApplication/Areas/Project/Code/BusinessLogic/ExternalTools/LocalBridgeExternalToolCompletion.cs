namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;

public sealed class LocalBridgeExternalToolCompletion
{
    public bool AppendOutputToRemarks { get; set; }
    public bool AppendErrorToRemarks { get; set; }
}
