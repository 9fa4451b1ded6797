namespace SybeNix.WebMain.App_Start
{
    /// <summary>
    /// Users sign in with the project's own user management (the log-in page); no external sign-in provider is
    /// registered.
    /// </summary>
    public static class AuthConfig
    {
        public static void RegisterOpenAuth()
        {
        }
    }
}
