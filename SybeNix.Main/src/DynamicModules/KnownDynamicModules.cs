namespace SybeNix.Main.DynamicModules
{
    /// <summary>
    /// Currently known dynamic modules.
    /// </summary>
    public static class KnownDynamicModules
    {
        /// <summary>
        /// Module with the profiling SDK
        /// </summary>
        public const string ModuleProfilingSdk = "profiling";
    }
}
