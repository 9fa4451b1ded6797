using SybeNix.RuntimeClientServerShared.ExternalTools;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    /// <summary>
    /// A user-defined tool of the project's tools menu, from a stored line "Title:=CommandLine"
    /// (a line without ":=" is both). A title "-" with no other command line separates groups.
    /// </summary>
    public class UserTool
    {
        public string Title { get; set; }

        public string CommandLine { get; set; }

        /// <summary>
        /// Whether the local bridge runs the tool: its command line is a bridge configuration naming the action, as an
        /// external tool's startup code is.
        /// </summary>
        public bool IsLocalBridgeTool =>
            LocalBridgeExternalToolConfiguration.Parse(CommandLine).Status == LocalBridgeExternalToolParseStatus.Structured;

        public string LocalBridgeActionId => LocalBridgeExternalToolConfiguration.Parse(CommandLine).Configuration?.ActionId;
    }

    /// <summary>
    /// A link of the web client's tools menu, from a stored line "Title:=Url" (a line without ":=" is both).
    /// </summary>
    public class WebUserTool
    {
        public string Title { get; set; }

        public string Url { get; set; }
    }
}
