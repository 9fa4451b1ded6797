/*
 * Turns AI-requested edits and removals of object permissions into stored previews that need an
 * explicit commit later. Each prepare method checks the JSON arguments and loads the permission
 * context of the target item. It finds the assignment by permission ID and runs the business-layer
 * validation. It then gives the preview store a normalized argument object, a fingerprint of the
 * context and a preview of the changes. ObjectPermissionArguments writes the keys that
 * ReadStoredObjectPermissionInput reads back, and the committing flag on the require and ensure
 * helpers turns not-found outcomes into conflicts once a preview is being committed.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService {
  /// <summary>
  /// Updates one existing assignment. The group comes from that assignment, not from the arguments,
  /// so only its read and full-access flags and its entail value can change.
  /// </summary>
  private AiActionPreviewHandle PrepareObjectPermissionUpdate(Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
    EnsureProperties(arguments, "itemKind", "itemId", "permissionId", "read", "fullAccess", "entail");
    // includeGroup is false, so groupId in the input stays 0 and the assignment's group is used
    // instead.
    var input=ReadObjectPermissionInput(arguments, includePermission: true, includeGroup: false);
    var context=RequireObjectPermissionContext(project, user, input.Kind, input.TargetId);
    var assignment=RequireObjectPermissionAssignment(context, input.PermissionId);
    // Validation gets the group of the existing assignment together with the requested mask and
    // entail value.
    var validation=ObjectPermissions.ValidateSave(project, user, input.Kind, input.TargetId, input.PermissionId, assignment.GroupId, input.AllowedPermissions, input.Entail);
    EnsureObjectPermissionValidation(validation);
    var changes=CreateObjectPermissionChanges(assignment.AllowedPermissions, assignment.Entail, input.AllowedPermissions, input.Entail, assignment.IsInherited);
    var changesCount=changes.Count;
    // An inherited assignment counts as one affected object even with no flag change, since saving
    // makes it direct. A direct assignment with no changed rows counts as zero.
    var preview=ObjectPermissionPreview(
      operation: "update",
      title: context.Target.Title,
      summary: assignment.IsInherited
        ? AiActionLocalization.PreviewOverrideObjectPermission(assignment.GroupName, context.Target.Title)
        : AiActionLocalization.PreviewUpdateObjectPermission(assignment.GroupName, context.Target.Title),
      affected: assignment.IsInherited || changesCount>0 ? 1 : 0,
      changes: changes);
    // The stored arguments carry the resolved group ID and the mask as an int, which is the shape
    // ReadStoredObjectPermissionInput expects.
    return _previewStore.Prepare(new(
      actor,
      "project.object-permission.update",
      key,
      ObjectPermissionArguments(input.Kind, input.TargetId, input.PermissionId, assignment.GroupId, input.AllowedPermissions, input.Entail),
      ObjectPermissionFingerprint(context),
      preview,
      PreviewLifetime));
  }

  /// <summary>
  /// Unlike the update, validation runs before the context is loaded, so a failed delete check is
  /// reported before the target or assignment lookups run.
  /// </summary>
  private AiActionPreviewHandle PrepareObjectPermissionDelete(Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
    EnsureProperties(arguments, "itemKind", "itemId", "permissionId");
    var input=ReadObjectPermissionDeleteInput(arguments);
    var validation=ObjectPermissions.ValidateDelete(project, user, input.Kind, input.TargetId, input.PermissionId);
    EnsureObjectPermissionValidation(validation);
    var context=RequireObjectPermissionContext(project, user, input.Kind, input.TargetId);
    var assignment=RequireObjectPermissionAssignment(context, input.PermissionId);
    // The stored arguments hold the assignment's current mask and entail value. The preview has an
    // empty change list and one affected object.
    return _previewStore.Prepare(new(
      actor,
      "project.object-permission.delete",
      key,
      ObjectPermissionArguments(input.Kind, input.TargetId, input.PermissionId, assignment.GroupId, assignment.AllowedPermissions, assignment.Entail),
      ObjectPermissionFingerprint(context),
      ObjectPermissionPreview("delete", context.Target.Title, AiActionLocalization.PreviewDeleteObjectPermission(assignment.GroupName, context.Target.Title), 1, new JArray()),
      PreviewLifetime));
  }

  /// <summary>
  /// Builds the mask from two booleans. Read true and fullAccess false gives Read, both true gives
  /// Read | FullAccess, and both false gives None. IDs that are not requested stay 0.
  /// </summary>
  private static ObjectPermissionInput ReadObjectPermissionInput(JObject arguments, bool includePermission, bool includeGroup)  {
    var kind=ReadObjectPermissionKind(arguments);
    var targetId=ReadPositiveId(arguments, "itemId");
    var permissionId=includePermission ? ReadPositiveId(arguments, "permissionId") : 0;
    var groupId=includeGroup ? ReadPositiveId(arguments, "userGroupId") : 0;
    var read=ReadObjectPermissionBoolean(arguments, "read");
    var fullAccess=ReadObjectPermissionBoolean(arguments, "fullAccess");
    var entail=ReadObjectPermissionBoolean(arguments, "entail");
    var allowedPermissions=(read ? AllowedObjectPermissions.Read : AllowedObjectPermissions.None)
      | (fullAccess ? AllowedObjectPermissions.FullAccess : AllowedObjectPermissions.None);
    return new(kind, targetId, permissionId, groupId, (int)allowedPermissions, entail);
  }

  private static ObjectPermissionInput ReadObjectPermissionDeleteInput(JObject arguments) {
    return new(ReadObjectPermissionKind(arguments), ReadPositiveId(arguments, "itemId"), ReadPositiveId(arguments, "permissionId"), 0, 0, false);
  }

  /// <summary>
  /// Reads back arguments in the shape written by ObjectPermissionArguments, taking the mask as one
  /// number instead of two booleans.
  /// </summary>
  private static ObjectPermissionInput ReadStoredObjectPermissionInput(JObject arguments) {
    return new(
      ReadObjectPermissionKind(arguments),
      ReadPositiveId(arguments, "itemId"),
      ReadPositiveId(arguments, "permissionId", allowText: true),
      ReadPositiveId(arguments, "userGroupId"),
      ReadObjectPermissionMask(arguments),
      ReadObjectPermissionBoolean(arguments, "entail"));
  }

  /// <summary>
  /// A missing, null or non-string value, or a kind outside SupportedKinds, fails with
  /// InvalidArguments.
  /// </summary>
  private static string ReadObjectPermissionKind(JObject arguments) {
    var value=arguments["itemKind"];
    if(value?.Type!=JTokenType.String) {
      throw new AiActionException(AiActionErrorCode.InvalidArguments);
    }
    var kind=value.Value<string>() ?? string.Empty;
    if(!ProjectObjectPermissionService.SupportedKinds.Contains(kind)) {
      throw new AiActionException(AiActionErrorCode.InvalidArguments);
    }
    return kind;
  }

  /// <summary>
  /// Only a JSON boolean is accepted; a string such as "true" or a number is rejected.
  /// </summary>
  private static bool ReadObjectPermissionBoolean(JObject arguments, string name) {
    var value=arguments[name];
    if(value?.Type!=JTokenType.Boolean) {
      throw new AiActionException(AiActionErrorCode.InvalidArguments);
    }
    return value.Value<bool>();
  }

  private static int ReadObjectPermissionMask(JObject arguments) {
    var value=arguments["allowedPermissions"];
    // The token must be an integer from 0 to 3. Parsing as long rejects integers too large for
    // long, and the range check rejects the rest before Value<int> converts the value.
    if(value?.Type!=JTokenType.Integer || !long.TryParse(value.ToString(), out var mask) || mask<0 || mask>3) {
      throw new AiActionException(AiActionErrorCode.InvalidArguments);
    }
    return value.Value<int>();
  }

  private static JObject ObjectPermissionArguments(string kind, int targetId, int permissionId, int groupId, int allowedPermissions, bool entail) {
    return new() {
      ["itemKind"]=kind,
      ["itemId"]=targetId,
      ["permissionId"]=permissionId,
      ["userGroupId"]=groupId,
      ["allowedPermissions"]=allowedPermissions,
      ["entail"]=entail
    };
  }

  /// <summary>
  /// If no context is built, the target is resolved again only to learn why, and that code picks
  /// the error. Committing turns not-found codes into Conflict.
  /// </summary>
  private static ProjectObjectPermissionContext RequireObjectPermissionContext(Project project, User user, string kind, int targetId, bool committing=false) {
    var context=ObjectPermissions.CreateContext(project, user, kind, targetId);
    if(context is not null) {
      return context;
    }
    var resolution=ObjectPermissions.ResolveTarget(project, user, kind, targetId);
    throw new AiActionException(ObjectPermissionError(resolution.Code, committing), ObjectPermissionErrorMessage(resolution.Code));
  }

  private static ProjectObjectPermissionAssignment RequireObjectPermissionAssignment(ProjectObjectPermissionContext context, int permissionId, bool committing=false) {
    // Matches by assignment Id, not by group. A missing match is NotFound while preparing and
    // Conflict while committing.
    var assignment=context.Assignments.FirstOrDefault(item => item.Id==permissionId);
    if(assignment is null) {
      throw new AiActionException(committing ? AiActionErrorCode.Conflict : AiActionErrorCode.NotFound, AiActionLocalization.ObjectPermissionNotFound);
    }
    return assignment;
  }

  /// <summary>
  /// Makes one row each for read, full access and entail, plus a source row for inherited
  /// assignments, then drops rows whose before and after texts are equal. For example, Read to Read
  /// | FullAccess with entail false both times and no inheritance leaves only the
  /// permissionFullAccess row.
  /// </summary>
  private static JArray CreateObjectPermissionChanges(int beforePermissions, bool beforeEntail, int afterPermissions, bool afterEntail, bool inherited) {
    var before=(AllowedObjectPermissions)beforePermissions;
    var after=(AllowedObjectPermissions)afterPermissions;
    var changes=new JArray {
      Change("permissionRead", PermissionFlagText(before, AllowedObjectPermissions.Read), PermissionFlagText(after, AllowedObjectPermissions.Read)),
      Change("permissionFullAccess", PermissionFlagText(before, AllowedObjectPermissions.FullAccess), PermissionFlagText(after, AllowedObjectPermissions.FullAccess)),
      Change("permissionEntail", ObjectPermissionBooleanText(beforeEntail), ObjectPermissionBooleanText(afterEntail))
    };
    if(inherited) {
      changes.Add(Change("permissionSource", AiActionLocalization.ObjectPermissionInherited, AiActionLocalization.ObjectPermissionDirect));
    }
    // Rows are compared by their localized texts with an ordinal comparison, so only rows whose
    // displayed text differs remain.
    return new(changes.Children<JObject>().Where(change => {
      var before=change["before"]?.Value<string>();
      var after=change["after"]?.Value<string>();
      return !string.Equals(before, after, System.StringComparison.Ordinal);
    }));
  }

  private static JObject ObjectPermissionPreview(string operation, string title, string summary, int affected,  JArray changes) {
    return new() {
      ["summary"]=summary,
      ["operation"]=operation,
      ["entityType"]="project-object-permission",
      ["title"]=title,
      ["affectedObjectCount"]=affected,
      ["riskClass"]=AiActionRiskClass.ApprovalGatedWrite.ToString(),
      ["requiresExplicitCommit"]=true,
      ["changes"]=changes
    };
  }

  /// <summary>
  /// Hashes the target's fields, every assignment and every available group into one value. Both
  /// lists are sorted by Id first, so their order does not change the hash, while an edit to any
  /// listed field does.
  /// </summary>
  private static string ObjectPermissionFingerprint(ProjectObjectPermissionContext context) {
    return HashFingerprint(
      context.Target.Kind,
      context.Target.Id.ToString(CultureInfo.InvariantCulture),
      context.Target.Title,
      context.Target.Path,
      context.Target.TypeCaption,
      context.Target.AllowEntail.ToString(CultureInfo.InvariantCulture),
      HashFingerprint(context.Assignments.OrderBy(item => item.Id).Select(item => string.Join("|",
        item.Id,
        item.GroupId,
        item.GroupName,
        item.GroupCategory,
        item.AllowedPermissions,
        item.Entail,
        item.IsInherited,
        item.SourceKind,
        item.SourceId,
        item.SourceTitle)).ToArray()),
      HashFingerprint(context.AvailableGroups.OrderBy(item => item.Id).Select(item => string.Join("|",
        item.Id,
        item.Name,
        item.Category,
        item.IsActive)).ToArray()));
  }

  private static void EnsureObjectPermissionValidation(ProjectObjectPermissionValidation validation, bool committing=false) {
    if(validation.IsSuccess) {
      return;
    }
    throw new AiActionException(ObjectPermissionError(validation.Code, committing), ObjectPermissionErrorMessage(validation.Code));
  }

  /// <summary>
  /// Mutation results only come up during commit, so not-found and duplicate codes here always map
  /// to Conflict.
  /// </summary>
  private static void EnsureObjectPermissionMutation(ProjectObjectPermissionMutationResult result) {
    if(result.IsSuccess) {
      return;
    }
    throw new AiActionException(ObjectPermissionError(result.Code, committing: true), ObjectPermissionErrorMessage(result.Code));
  }

  /// <summary>
  /// Denied maps to Denied. A missing target, group or permission is NotFound while preparing and
  /// Conflict while committing. DuplicateGroup is Conflict only when committing, and every other
  /// code, including DuplicateGroup while preparing, is InvalidArguments.
  /// </summary>
  private static AiActionErrorCode ObjectPermissionError(ProjectObjectPermissionCode code, bool committing) {
    return code switch {
      ProjectObjectPermissionCode.Denied=>AiActionErrorCode.Denied,
      ProjectObjectPermissionCode.TargetNotFound or ProjectObjectPermissionCode.GroupNotFound or ProjectObjectPermissionCode.PermissionNotFound
        =>committing ? AiActionErrorCode.Conflict : AiActionErrorCode.NotFound,
      ProjectObjectPermissionCode.DuplicateGroup when committing=>AiActionErrorCode.Conflict,
      _=>AiActionErrorCode.InvalidArguments
    };
  }

  private static string ObjectPermissionErrorMessage(ProjectObjectPermissionCode code) {
    return code switch {
      ProjectObjectPermissionCode.TargetNotFound=>AiActionLocalization.ObjectPermissionTargetNotFound,
      ProjectObjectPermissionCode.GroupNotFound=>AiActionLocalization.ObjectPermissionGroupNotFound,
      ProjectObjectPermissionCode.PermissionNotFound=>AiActionLocalization.ObjectPermissionNotFound,
      ProjectObjectPermissionCode.DuplicateGroup=>AiActionLocalization.DuplicateObjectPermission,
      _=>AiActionLocalization.InvalidObjectPermission
    };
  }

  /// <summary>
  /// True when any bit of the flag is set in value. For value Read and flag FullAccess the result
  /// is the not-granted text.
  /// </summary>
  private static string PermissionFlagText(AllowedObjectPermissions value, AllowedObjectPermissions flag) {
    return ObjectPermissionBooleanText((value & flag)!=AllowedObjectPermissions.None);
  }

  private static string ObjectPermissionBooleanText(bool value) {
    return value ? AiActionLocalization.ObjectPermissionGranted : AiActionLocalization.ObjectPermissionNotGranted;
  }

  /// <summary>
  /// Unit and case kinds link to the test library, folder and requirement parent kinds to
  /// requirements, and any other kind to the performed-tests page focused on that item.
  /// </summary>
  private static string ObjectPermissionTargetUrl(string kind, int id) {
    return kind switch {
      "unit" or "case"=>$"/project/test-library/{kind}/{id}",
      "folder" or RequirementDocumentParentKind or RequirementChapterParentKind=>$"/project/requirements/{kind}/{id}",
      _=>$"/project/performed-tests?focusKind={kind}&focusId={id}"
    };
  }
}
