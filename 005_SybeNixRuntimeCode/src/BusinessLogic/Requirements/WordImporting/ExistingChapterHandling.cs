namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    /// <summary>
    /// OverwriteExisting is 0, so it is the value of any unset field.
    /// </summary>
    public enum ExistingChapterHandling
    {
        OverwriteExisting,
        SkipExisting,
        IgnoreExisting,
        // The web import's names: existing chapters are overwritten, or the imported ones are
        // added beside them (with the requested numbering, i.e. under new numbers).
        Overwrite = OverwriteExisting,
        RequestedNumbering = IgnoreExisting,
        Rename = IgnoreExisting
    }
}
