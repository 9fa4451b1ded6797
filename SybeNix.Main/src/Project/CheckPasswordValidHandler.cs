/*
 * Callback given a user name and password that returns true or false.
 */
namespace SybeNix.Main.Project
{
    public delegate bool CheckPasswordValidHandler(string userName, string password);
}
