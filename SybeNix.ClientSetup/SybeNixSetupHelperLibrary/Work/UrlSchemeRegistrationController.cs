using Microsoft.Win32;
using SybeNixSetupHelperLibrary.Helper;

namespace SybeNixSetupHelperLibrary.Work
{
    /// <summary>
    /// Registers the "garravio://" links to project items for the current user: the shell hands
    /// such a link to the client in the applications folder.
    /// </summary>
    public static class UrlSchemeRegistrationController
    {
        public const string Scheme = "garravio";

        public static void Register(string applicationsFolderPath)
        {
            using (var schemeKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + Scheme))
            {
                schemeKey.SetValue(string.Empty, "URL:SybeNix Management");
                schemeKey.SetValue("URL Protocol", string.Empty);
                RegisterFileExtensionController.RegisterOpenCommand(schemeKey, applicationsFolderPath);
            }
            QuickLogger.Log("Registered the URL scheme '{0}'.", Scheme);
        }
    }
}
