/*
 * Lists the two commands the application accepts from its command line.
 */
namespace SybeNix.Runtime.Code.App
{
    public enum CommandLineCommands
    {
        ExecuteCommand,
        ImportFromLdapDirectory
    }
}
