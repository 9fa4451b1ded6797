namespace Ralvenor.VoyagerLibrary.Core
{
    /// <summary>How a quality lens of the project chat works on its query: searching the project, or refining a result.</summary>
    public enum AiChatQualityLensModes
    {
        Search,
        Refine
    }
}
