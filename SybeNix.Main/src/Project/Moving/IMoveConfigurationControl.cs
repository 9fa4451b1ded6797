using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

namespace SybeNix.Main.Project.Moving
{
    /// <summary>
    /// A control that edits one way of moving a project.
    /// </summary>
    public interface IMoveConfigurationControl
    {
        /// <summary>
        /// The configuration 
        /// </summary>
        IMoveConfiguration Configuration { get; set; }

        /// <summary>
        /// Is this control valid, can what it does be executed, return true or false, set focus, etc.?
        /// </summary>
        bool IsValid(bool ignoreDatabase);

        /// <summary>
        /// Save the settings of this control as default user settings
        /// </summary>
        void SaveSettings();

        /// <summary>
        /// Restore the settings of this control with default user settings
        /// </summary>
        void RestoreSettings();

        /// <summary>
        /// Is this the same configuration as the other one?
        /// </summary>
        bool IsSameAs(IMoveConfigurationControl other);
    }
}
