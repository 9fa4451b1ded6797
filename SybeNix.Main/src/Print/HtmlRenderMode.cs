namespace SybeNix.Main.Print
{
    /// <summary>
    /// Decide what we want to use to print
    /// </summary>
    public enum HtmlRenderMode
    {
        /// <summary>
        /// Print to paper, usually A4 (very old stuff, not used since long, should be replaced by generic stuff)
        /// </summary>
        PrintToPaper,
    }
}
