namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>Where a knowledge-base full-text search is made from.</summary>
public enum KnowledgeBaseFulltextSearchSource
{
    ProjectChat
}

/// <summary>A knowledge-base full-text search made for one source.</summary>
public sealed record KnowledgeBaseFulltextSearchService(KnowledgeBaseFulltextSearchSource Source);

/// <summary>Makes the knowledge-base full-text searches of one request.</summary>
public sealed class KnowledgeBaseFulltextRuntimeFactory
{
    public KnowledgeBaseFulltextSearchService CreateSearchService(KnowledgeBaseFulltextSearchSource source) => new(source);
}
