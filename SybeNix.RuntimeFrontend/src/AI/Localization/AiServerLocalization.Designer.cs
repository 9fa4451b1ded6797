namespace SybeNix.RuntimeFrontend.AI.Localization
{
    // Strongly typed access to AiServerLocalization.resx (only the entries the code names).
    internal static class AiServerLocalization
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("SybeNix.RuntimeFrontend.AI.Localization.AiServerLocalization", typeof(AiServerLocalization).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AttachmentIncomplete => ResourceManager.GetString("AttachmentIncomplete", Culture);
        internal static string ResponseTooLarge => ResourceManager.GetString("ResponseTooLarge", Culture);
        internal static string RequestFailed => ResourceManager.GetString("RequestFailed", Culture);
    }
}
