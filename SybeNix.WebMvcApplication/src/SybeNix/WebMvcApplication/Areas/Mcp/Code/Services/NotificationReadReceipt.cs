namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// The outcome of acknowledging notifications through the API.
    ///
    /// UnreadCleared is the number of unread rows cleared, or null when no
    /// count is available.
    /// </summary>
    public sealed record NotificationReadReceipt(bool MarkedRead, int? UnreadCleared)
    {
        /// <summary>
        /// The names the MCP tool writes the receipt with: Changed is MarkedRead, MarkedCount is
        /// UnreadCleared.
        /// </summary>
        public NotificationReadReceipt(bool Changed, long? MarkedCount)
            : this(Changed, (int?)MarkedCount)
        {
        }
    }
}
