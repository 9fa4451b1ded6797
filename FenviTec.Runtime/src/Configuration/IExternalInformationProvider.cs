/*
 * Declares the services an editor takes from its host: per-user per-workstation values, text
 * modules, placeholder expansion and deleting temporary files at exit.
 */
namespace FenviTec.Runtime.Configuration
{
    public interface IExternalInformationProvider
    {
        void SavePerUserPerWorkstationValue(string name, string value);

        string RestorePerUserPerWorkstationValue(string name, string fallBackTo);

        TextModuleInfo[] GetTextModules();

        string ExpandPlaceholders(string text);

        void RememberTemporaryFileToDeleteUponExit(string filePath);
    }
}
