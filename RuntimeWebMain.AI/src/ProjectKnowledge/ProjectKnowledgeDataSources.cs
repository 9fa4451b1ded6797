namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>Reads one governed entity from project-local or trusted admin/global data.</summary>
public interface IProjectKnowledgeDataSource
{
    /// <summary>Returns a data set with sensitive fields already removed.</summary>
    ProjectKnowledgeDataSet Read(string entity, CancellationToken cancellationToken);
}

/// <summary>Creates a typed relation between two already-read entities.</summary>
public interface IProjectKnowledgeRelationDataSource
{
    /// <summary>Returns unambiguous target matches keyed by source identity.</summary>
    ProjectKnowledgeRelationDataSet ReadRelation(
        ProjectKnowledgeDataSet sourceDataSet,
        ProjectKnowledgeDataSet targetDataSet,
        CancellationToken cancellationToken);
}
