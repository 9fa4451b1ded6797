using System.Globalization;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// The names through which a knowledge item refers to the objects it is connected to: the field
/// that holds the connected object's id, and the entity of that object.
/// </summary>
public static class ProjectKnowledgeSchemaIdentifiers
{
    public static class RelationData
    {
        public const string ConnectedTestCase = "testCaseId";
        public const string ConnectedTestRun = "testRunId";
        public const string ConnectedTestPlan = "testPlanId";
    }

    public static class ObjectData
    {
        public const string TestCase = ProjectKnowledgeEntities.TestCase;
        public const string TestRun = ProjectKnowledgeEntities.TestRun;
        public const string TestPlan = ProjectKnowledgeEntities.TestPlan;
    }
}

public static class ProjectKnowledgeSupport
{
    /// <summary>
    /// The id of the object of the given entity that the item is connected to: the item's own id
    /// when it is such an object, else the id under the relation field; 0 when the field is missing.
    /// </summary>
    public static long ConnectedObjectRef(ProjectKnowledgeItem item, string relationField, string objectEntity) =>
        Convert.ToInt64(
            item.Values.GetValueOrDefault(item.DocumentType == objectEntity ? "id" : relationField),
            CultureInfo.InvariantCulture);
}
