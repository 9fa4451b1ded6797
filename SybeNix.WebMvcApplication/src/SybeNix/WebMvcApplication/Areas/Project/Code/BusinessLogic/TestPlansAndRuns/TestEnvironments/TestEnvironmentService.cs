/*
 * Checks whether a user may edit a test environment and applies a rename and description change,
 * reporting the outcome as a result code instead of throwing. Update runs the existence,
 * permission, value validation and sibling-name uniqueness checks in that order. It stores only
 * when the name or description actually differs. ValidateValues and IsNameAvailable are static and
 * need no stored item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
  using Project=SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

  /// <summary>Owns environment rename validation and persistence for API and UI callers.</summary>
  public sealed class TestEnvironmentService
  {
    /// <summary>
    /// These limits count characters of the trimmed name and of the raw, untrimmed description.
    /// </summary>
    public const int MaximumNameLength=10000;
    public const int MaximumDescriptionLength=1000000;

    public bool CanUpdate(Project project,User user,TestEnvironment item)
    {
      // Admins skip the test plan visibility check but still need to pass the edit action check
      // below.
      if(DBObjectBase.IsNullOrEmpty(item)||DBObjectBase.IsNullOrEmpty(item.TestPlan)
        ||(!UserManager.UserHasRole(user,UserRole.ADMIN)
        &&!new TestPlanTreeController(project,user).CanViewTestPlan(item.TestPlan)))
        return false;
      return new TestEnvironmentUserActionsController(project,user).CanEditTestEnvironment(item);
    }

    public TestEnvironmentResult Update(Project project,User user,
      TestEnvironment item,string name,string descriptionHtml)
    {
      // The item must exist in the project's manager by ID; a deleted or unknown item gives
      // TargetNotFound before any permission check.
      if(DBObjectBase.IsNullOrEmpty(item)||project.TestEnvironmentManager.GetTestEnvironmentByID(item.ID)==null)
        return TestEnvironmentResult.Failure(TestEnvironmentCode.TargetNotFound);
      if(!CanUpdate(project,user,item)) return TestEnvironmentResult.Failure(TestEnvironmentCode.Denied);
      var validation=ValidateValues(name,descriptionHtml,out string normalizedName,out string description);
      if(validation!=TestEnvironmentCode.Succeeded) return TestEnvironmentResult.Failure(validation);
      // Uniqueness is checked among the plan's environments excluding this item's own ID, so
      // keeping the same name or changing only its case passes.
      if(!IsNameAvailable(normalizedName,item.ID,
        item.TestPlan.TestEnvironments.Select(candidate=>(candidate.ID,candidate.Name))))
        return TestEnvironmentResult.Failure(TestEnvironmentCode.DuplicateName);
      // The comparison is ordinal, so a case-only rename counts as a change. The changed flag is
      // returned to the caller, and nothing is stored when both values match.
      bool changed=!string.Equals(item.Name??string.Empty,normalizedName,StringComparison.Ordinal)
        ||!string.Equals(item.DescriptionRaw??string.Empty,description,StringComparison.Ordinal);
      if(changed)
      {
        item.Name=normalizedName;
        item.DescriptionRaw=description;
        item.Store();
      }
      return TestEnvironmentResult.Success(item,changed);
    }

    public static TestEnvironmentCode ValidateValues(string name,string descriptionHtml,
      out string normalizedName,out string description)
    {
      normalizedName=(name??string.Empty).Trim();
      description=descriptionHtml??string.Empty;
      // A whitespace-only name trims to empty and fails with NameRequired. Name checks run before
      // the description check, so only the first failure is reported.
      if(normalizedName.Length==0) return TestEnvironmentCode.NameRequired;
      if(normalizedName.Length>MaximumNameLength) return TestEnvironmentCode.NameTooLong;
      return description.Length>MaximumDescriptionLength?TestEnvironmentCode.DescriptionTooLong
        :TestEnvironmentCode.Succeeded;
    }

    public static bool IsNameAvailable(string name,int currentId,
      IEnumerable<(int ID,string Name)> siblings)
    {
      string normalized=(name??string.Empty).Trim();
      // Example: the name " Lab " with sibling (5, "lab") and currentId 7 is unavailable, while
      // with currentId 5 it is available. An empty or whitespace-only name is never available.
      return normalized.Length>0&&!siblings.Any(candidate=>candidate.ID!=currentId
        &&(candidate.Name??string.Empty).Trim().Equals(normalized,
          StringComparison.OrdinalIgnoreCase));
    }
  }
}
