/*
 * Gives the defect workflow title and description, both forwarded from WorkflowText.
 */
namespace SybeNix.WebMvcApplication.Localization;

public static class DefectWorkflowLocalization
{
    public static string Title => WorkflowText.DefectWorkflow_Title;
    public static string Description => WorkflowText.DefectWorkflow_Description;
}
