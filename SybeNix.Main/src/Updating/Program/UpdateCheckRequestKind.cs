namespace SybeNix.Main.Updating.Program
{
    /// <summary>
    /// Which kind of request do we have?
    /// </summary>
    enum UpdateCheckRequestKind
    {
        /// <summary>
        /// This is a request coming from auto update says this is fine
        /// </summary>
        Automatic,
        
        /// <summary>
        /// This is a request coming from the manual update check from the menu, and always set to "dont ask again", since this is where it is kept.
        /// </summary>
        Manual,

        /// <summary>
        /// We tried to install something silently, and it fails, so we want to activate the manual download
        /// </summary>
        AcceptedDownload,

        /// <summary>
        /// The regular, automatic check: it sends the versions the user declined.
        /// </summary>
        Regular = Automatic
    }
}
