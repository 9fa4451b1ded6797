/*
 * Serializes where a trashed object came from: its parent's id, the parent test environment's plan
 * id, retest keys and the group grants on the object, taken from the payload's ObjectPermissions
 * rows. MatchesParent later checks a candidate parent against those stored ids.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>
/// Capture serializes this record to JSON, and RetestCreationKeys is left out of the JSON entirely
/// when null.
/// </summary>
internal sealed record ProjectTrashOrigin(
    Guid? ParentUniqueId,
    ProjectTrashOriginGrant[] Grants,
    Guid? PlanUniqueId = null,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string[] RetestCreationKeys = null)
{
    internal bool MatchesParent(DBObjectBase parent)
    {
        // When a plan id was stored, the parent must also be a test environment under that plan;
        // an empty parent never matches.
        if (!parent.IsEmpty
            && parent.UniqueID == ParentUniqueId
            && (!PlanUniqueId.HasValue
                || (parent is TestEnvironment environment
                    && environment.TestPlan?.UniqueID == PlanUniqueId)))
        {
            return true;
        }

        return false;
    }

    internal static string Capture(
        Project project,
        ProjectTrashPayload payload,
        string kind,
        int objectId,
        ProjectTrashLocation original)
    {
        var parent = ProjectTrashAccess.Load(project, original) as DBObjectBase;
        // SingleOrDefault throws if the payload holds more than one ObjectPermissions table; with
        // none, the grant list stays empty.
        ProjectTrashTable acls = payload.Tables.SingleOrDefault(item => item.Name == "ObjectPermissions");
        var grants = new List<ProjectTrashOriginGrant>();

        if (acls != null)
        {
            int objectColumn = Array.IndexOf(acls.Columns, "ObjectID");
            int typeColumn = Array.IndexOf(acls.Columns, "ObjectType");
            int groupColumn = Array.IndexOf(acls.Columns, "GroupID");
            int permissionColumn = Array.IndexOf(acls.Columns, "AllowedPermissions");
            string typeName = ProjectTrashSubtree.TableFor(kind);

            foreach (object[] objectPermission in acls.Rows)
            {
                // A row counts only if its ObjectID equals objectId as a boxed int, its ObjectType
                // names the kind's table, and its GroupID is an int.
                if (!Equals(objectPermission[objectColumn], objectId)
                    || !Equals(objectPermission[typeColumn], typeName)
                    || objectPermission[groupColumn] is not int groupId)
                {
                    continue;
                }

                grants.Add(new(
                    groupId,
                    (AllowedObjectPermissions)Convert.ToInt32(objectPermission[permissionColumn])));
            }
        }

        Guid? planUniqueId = (parent as TestEnvironment)?.TestPlan?.UniqueID,
            newParentUniqueId = parent?.UniqueID;

        return JsonSerializer.Serialize(
            new ProjectTrashOrigin(
                newParentUniqueId,
                grants.ToArray(),
                planUniqueId,
                ProjectTrashRetestReservations.Keys(payload)));
    }
}
