/*
 * Checks a user's rights to create test units and test cases in a project, and creates them. Each
 * Create method first runs the matching Can check and returns Denied if it fails. A test unit is
 * stored and may then get a group permission. A test case gets default variants and is stored
 * inside a version change begun for the user.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class TestLibraryCreateService
{
  public bool CanCreateTestUnit(Runtime.Code.BusinessLogic.Projects.Project project,
    User user, TestUnit parentUnit = null)
  {
    // A unit under a parent needs both visibility of the parent and the right to add beneath it,
    // while a root unit only needs the root-level add right.
    if (parentUnit != null)
    {
      var treeController = new TestUnitTreeController(project, user);
      var actionsController = new TestUnitUserActionsController(project, user);
      return treeController.CanViewTestUnit(parentUnit) && actionsController.CanAddTestUnit(parentUnit);
    }

    var rootController = new TestUnitRootUserActionsController(project, user);
    return rootController.CanAddNewTestUnit();
  }

  public bool CanCreateTestCase(Runtime.Code.BusinessLogic.Projects.Project project,
    User user, TestUnit parentUnit, bool isQuick = false)
  {
    var treeController = new TestUnitTreeController(project, user);
    if (!treeController.CanViewTestUnit(parentUnit))
    {
      return false;
    }

    var actionsController = new TestUnitUserActionsController(project, user);
    // Quick and ordinary test cases are governed by separate add rights on the parent unit.
    return isQuick ? actionsController.CanAddQuickTestCase(parentUnit) : actionsController.CanAddTestCase(parentUnit);
  }

  public TestLibraryCreateResult<TestUnit> CreateTestUnit(Runtime.Code.BusinessLogic.Projects.Project project,
    User user, TestUnit parentUnit, string title)
  {
    // parentUnit may be null here, and the unit is then created at root level.
    if (!CanCreateTestUnit(project, user, parentUnit))
    {
      return TestLibraryCreateResult<TestUnit>.Denied();
    }

    var unit = project.TestUnitManager.CreateNewTestUnit();
    unit.Parent = parentUnit;
    unit.Title = title;
    unit.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
    unit.Store();
    // Runs after Store for every new unit, and the helper itself decides whether a permission is
    // added.
    AddPermissionsForNewRootTestUnit(project, user, unit);
    return TestLibraryCreateResult<TestUnit>.Created(unit);
  }

  public TestLibraryCreateResult<TestCase> CreateTestCase(Runtime.Code.BusinessLogic.Projects.Project project,
    User user, TestUnit parentUnit, string title, bool isQuick)
  {
    if (!CanCreateTestCase(project, user, parentUnit, isQuick))
    {
      return TestLibraryCreateResult<TestCase>.Denied();
    }

    var testCase = project.TestCaseManager.CreateNewTestCase();
    testCase.TestUnit = parentUnit;
    testCase.Title = title;
    if (isQuick)
    {
      testCase.IsQuick = true;
      testCase.QuickStyle = parentUnit.EffectiveDefaultQuickStyleForNewTestCases;
      // Returns before the version change begins and before Store is called, when the parent has
      // no effective default quick style.
      if (testCase.QuickStyle == null)
      {
        return TestLibraryCreateResult<TestCase>.MissingQuickStyle();
      }
    }

    // Begin may yield null, hence the null-conditional Complete. Complete is only reached after
    // Store returns, and the using declaration disposes the change at method exit either way.
    using var versionChange = TestLibraryVersionChange.Begin(testCase, user);
    TestCaseController.CreateDefaultVariants(testCase, parentUnit.EffectiveDefaultTestVariantPreset);
    testCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestCase));
    testCase.Store();
    versionChange?.Complete();
    return TestLibraryCreateResult<TestCase>.Created(testCase);
  }

  private static void AddPermissionsForNewRootTestUnit(Runtime.Code.BusinessLogic.Projects.Project project,
    User user, TestUnit unit)
  {
    // Only root units in projects with user management enabled get a permission.
    if (!DBObjectBase.IsNullOrEmpty(unit.Parent) || project.Settings.IsUserManagementDisabled)
    {
      return;
    }

    var rootTreeItemController = new RootTestUnitTreeItemController(project, user);
    if (!rootTreeItemController.IsOnlyProjectManager())
    {
      return;
    }

    // Picks the user's project manager group that sorts first by name; for example, groups Beta
    // and Alpha that both have that role give Alpha.
    var group = user.Groups
      .Where(candidate => candidate.Role == UserRole.ProjectManager)
      .OrderBy(candidate => candidate.Name)
      .FirstOrDefault();
    if (group == null)
    {
      return;
    }

    var permission = project.ObjectPermissionManager.CreateNewObjectPermission();
    // Grants read and write on the new unit to that group, with Entail set.
    permission.AllowedPermissions = AllowedObjectPermissions.Read | AllowedObjectPermissions.Write;
    permission.Entail = true;
    permission.UserGroup = group;
    permission.Object = unit;
    permission.Store();
  }
}
