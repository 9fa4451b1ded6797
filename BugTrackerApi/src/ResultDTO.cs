namespace BugTrackerApi
{
    /// <summary>
    /// A success flag with a message, as the JSON replies carry them.
    /// </summary>
    public sealed record ResultDTO<TSuccess, TMessage>(TSuccess Success, TMessage Message);

    public sealed record ResultDTO<TSuccess, TMessage, TValue>(TSuccess Success, TMessage Message, TValue Value);
}
