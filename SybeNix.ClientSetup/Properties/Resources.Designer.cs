namespace SybeNix.ClientSetup.Properties
{
    // Strongly typed access to Resources.resx (only the entries the code names).
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("SybeNix.ClientSetup.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ClientSetup_SR_HelpMessage => ResourceManager.GetString("ClientSetup_SR_HelpMessage", Culture);
        internal static string ClientSetup_SR_HelpMessageTitle => ResourceManager.GetString("ClientSetup_SR_HelpMessageTitle", Culture);
        internal static string ClientSetup_SR_Program_NotifyAboutError_AnErrorHasOccurred => ResourceManager.GetString("ClientSetup_SR_Program_NotifyAboutError_AnErrorHasOccurred", Culture);
    }
}
