/*
 * Describes the project-governance data the AI project-knowledge feature exposes as five entities:
 * project users, user groups, project configuration, email templates and per-object group
 * permissions. Each entity definition has a snake_case key, a localized label, its field list and
 * its allowed operations. Every field goes through the private Field helper, so all fields get the
 * same fixed flags and only searchability varies. Callers get the catalog from Entities, and the
 * two static operation lists are shared by every definition that uses them.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

internal static class ProjectKnowledgeGovernanceCatalog
{
   /// <summary>
   /// Operation set for the user, user group, email template and object permission entities. This
   /// one list instance is passed to four definitions, so editing it changes what all four allow.
   /// </summary>
   private static readonly IReadOnlyList<ProjectKnowledgeOperation> Operations =
   [
      ProjectKnowledgeOperation.Count,
      ProjectKnowledgeOperation.List,
      ProjectKnowledgeOperation.Search,
      ProjectKnowledgeOperation.Group
   ];

   /// <summary>
   /// Operations without Search, used only by project_configuration. This matches its fields: none
   /// is declared searchable, since each is an Identifier or a Boolean.
   /// </summary>
   private static readonly IReadOnlyList<ProjectKnowledgeOperation> ConfigurationOperations =
   [
      ProjectKnowledgeOperation.Count,
      ProjectKnowledgeOperation.List,
      ProjectKnowledgeOperation.Group
   ];

   /// <summary>
   /// Builds the entities in a fixed order: users, groups, configuration, email templates, object
   /// permissions. In each Field call the first argument is the machine name and the second the
   /// localized label. A trailing true marks a String field as searchable, so project_user is
   /// searchable on name, category and groups but not on isActive or lastLoginUtc.
   /// </summary>
   public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities()
   {
      // The collection expression builds a new list and new definition objects on every call. Only
      // the two operation lists inside are shared static instances.
      return
      [
         new ProjectKnowledgeEntityDefinition(
            "project_user",
            ProjectKnowledgeLocalization.ProjectUser,
            [
               Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
               Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, true),
               Field("isActive", ProjectKnowledgeLocalization.Active, ProjectKnowledgeFieldType.Boolean),
               Field("lastLoginUtc", ProjectKnowledgeLocalization.LastLogin, ProjectKnowledgeFieldType.DateTime),
               Field("category", ProjectKnowledgeLocalization.Category, ProjectKnowledgeFieldType.String, true),
               Field("groups", ProjectKnowledgeLocalization.Groups, ProjectKnowledgeFieldType.String, true)
            ],
            Operations
         ),
         new ProjectKnowledgeEntityDefinition(
            "project_user_group",
            ProjectKnowledgeLocalization.ProjectUserGroup,
            [
               Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
               Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, true),
               Field("role", ProjectKnowledgeLocalization.Role, ProjectKnowledgeFieldType.String, true),
               Field("isActive", ProjectKnowledgeLocalization.Active, ProjectKnowledgeFieldType.Boolean),
               Field("category", ProjectKnowledgeLocalization.Category, ProjectKnowledgeFieldType.String, true),
               Field("description", ProjectKnowledgeLocalization.Description, ProjectKnowledgeFieldType.String, true),
               Field("memberCount", ProjectKnowledgeLocalization.MemberCount, ProjectKnowledgeFieldType.Integer)
            ],
            Operations
         ),
         new ProjectKnowledgeEntityDefinition(
            "project_configuration",
            ProjectKnowledgeLocalization.ProjectConfiguration,
            [
               Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
               Field("userManagementDisabled", ProjectKnowledgeLocalization.UserManagementDisabled, ProjectKnowledgeFieldType.Boolean),
               Field("requirementsEnabled", ProjectKnowledgeLocalization.RequirementsEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("reviewsEnabled", ProjectKnowledgeLocalization.ReviewsEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("testContainersEnabled", ProjectKnowledgeLocalization.TestContainersEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("testCaseDependenciesEnabled", ProjectKnowledgeLocalization.DependenciesEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("testVariantsEnabled", ProjectKnowledgeLocalization.TestVariantsEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("changeLogEnabled", ProjectKnowledgeLocalization.ChangeLogEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("testTimerEnabled", ProjectKnowledgeLocalization.TestTimerEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("attachmentInheritanceEnabled", ProjectKnowledgeLocalization.AttachmentInheritanceEnabled, ProjectKnowledgeFieldType.Boolean),
               Field("filteringDuringTestRunAllowed", ProjectKnowledgeLocalization.FilteringDuringTestRunAllowed, ProjectKnowledgeFieldType.Boolean),
               Field("emptyTestResultsAllowed", ProjectKnowledgeLocalization.EmptyTestResultsAllowed, ProjectKnowledgeFieldType.Boolean),
               Field("dashboardVisible", ProjectKnowledgeLocalization.DashboardVisible, ProjectKnowledgeFieldType.Boolean)
            ],
            ConfigurationOperations
         ),
         new ProjectKnowledgeEntityDefinition(
            "email_template",
            ProjectKnowledgeLocalization.EmailTemplate,
            [
               Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
               Field("name", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String, true),
               Field("subject", ProjectKnowledgeLocalization.Subject, ProjectKnowledgeFieldType.String, true),
               Field("content", ProjectKnowledgeLocalization.Content, ProjectKnowledgeFieldType.String, true)
            ],
            Operations
         ),
         new ProjectKnowledgeEntityDefinition(
            "project_object_permission",
            ProjectKnowledgeLocalization.ProjectObjectPermission,
            [
               Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.Identifier),
               Field("objectType", ProjectKnowledgeLocalization.ObjectType, ProjectKnowledgeFieldType.String, true),
               Field("objectId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
               Field("objectTitle", ProjectKnowledgeLocalization.ObjectTitle, ProjectKnowledgeFieldType.String, true),
               Field("groupId", ProjectKnowledgeLocalization.ParentId, ProjectKnowledgeFieldType.Identifier),
               Field("groupName", ProjectKnowledgeLocalization.Groups, ProjectKnowledgeFieldType.String, true),
               Field("permission", ProjectKnowledgeLocalization.Permission, ProjectKnowledgeFieldType.String, true),
               Field("entail", ProjectKnowledgeLocalization.Entail, ProjectKnowledgeFieldType.Boolean)
            ],
            Operations
         )
      ];
   }

   /// <summary>
   /// Fixes three constructor flags to true for every governance field and lets only searchable
   /// vary. Because searchable defaults to false, every Identifier, Boolean, DateTime and Integer
   /// field in this catalog ends up non-searchable.
   /// </summary>
   private static ProjectKnowledgeFieldDefinition Field(
      string name,
      string displayName,
      ProjectKnowledgeFieldType type,
      bool searchable = false)
   {
      // Searchable goes into the last constructor position, after the three fixed true values. The
      // history catalog's helper passes false in the third of those positions instead, so the two
      // helpers are not interchangeable.
      return new ProjectKnowledgeFieldDefinition(name, displayName, type, true, true, true, searchable);
   }
}
