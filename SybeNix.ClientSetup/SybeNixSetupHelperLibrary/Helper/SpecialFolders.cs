using System;

namespace SybeNixSetupHelperLibrary.Helper
{
    /// <summary>
    /// The shell's special folders the setup places shortcuts in.
    /// </summary>
    public static class SpecialFolders
    {
        public enum PhysicalLocation
        {
            /// <summary>The start menu programs folder of all users.</summary>
            ProgramsCommon,

            /// <summary>The start menu programs folder of the current user.</summary>
            Programs,
        }

        /// <summary>
        /// An empty string where the system has no such folder.
        /// </summary>
        public static string GetSpecialFolderPath(PhysicalLocation location)
        {
            return Environment.GetFolderPath(location == PhysicalLocation.ProgramsCommon
                ? Environment.SpecialFolder.CommonPrograms
                : Environment.SpecialFolder.Programs);
        }
    }
}
