using Microsoft.Win32;
using SybeNixSetupHelperLibrary.Helper;

namespace SybeNixSetupHelperLibrary.Work
{
    /// <summary>
    /// Registers the project file extension (.ztproj) for the current user, so that opening a
    /// project file starts the client in the applications folder with the file's path.
    /// </summary>
    public static class RegisterFileExtensionController
    {
        public const string FileExtension = ".ztproj";
        public const string ProgId = "SybeNix.Project";

        public static void DoRegisterFileExtension(string applicationsFolderPath)
        {
            using (var extensionKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + FileExtension))
            {
                extensionKey.SetValue(string.Empty, ProgId);
            }

            using (var classKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + ProgId))
            {
                classKey.SetValue(string.Empty, "SybeNix Management project");
                RegisterOpenCommand(classKey, applicationsFolderPath);
            }
            QuickLogger.Log("Registered '{0}' as '{1}'.", FileExtension, ProgId);
        }

        /// <summary>
        /// The icon and the "open" command of a class key: the client with the opened item as its one argument.
        /// </summary>
        internal static void RegisterOpenCommand(RegistryKey classKey, string applicationsFolderPath)
        {
            var clientFilePath = applicationsFolderPath + "sybenix.exe";
            using (var iconKey = classKey.CreateSubKey("DefaultIcon"))
            {
                iconKey.SetValue(string.Empty, $"\"{clientFilePath}\",0");
            }
            using (var commandKey = classKey.CreateSubKey(@"shell\open\command"))
            {
                commandKey.SetValue(string.Empty, $"\"{clientFilePath}\" \"%1\"");
            }
        }
    }
}
