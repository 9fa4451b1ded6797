namespace SybeNix.Main.CommandRouting
{
    public enum UICommandResult
    {
        /// <summary>
        /// Stops the routing at this target.
        /// </summary>
        WasProcessed,
        /// <summary>
        /// Passes the command on to the next target.
        /// </summary>
        ContinueRouting,
        /// <summary>
        /// The target executed the command: as <see cref="WasProcessed"/>.
        /// </summary>
        CommandExecuted = WasProcessed
    }
}
