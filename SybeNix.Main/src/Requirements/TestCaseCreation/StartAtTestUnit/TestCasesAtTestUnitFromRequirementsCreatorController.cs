/*
 * Creates test cases under a destination test unit from a set of requirement chapters. Each
 * chapter is passed in turn to TestCaseFromRequirementsCreatorController.DoCreate, and the
 * combined counts and first test case are copied into this controller's result type.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
public sealed class TestCasesAtTestUnitFromRequirementsCreatorController(Project project, Cancelable cancelable)
{
  private readonly Project _project = project;
  private readonly Cancelable _cancelable = cancelable;

  public TestCasesAtTestUnitFromRequirementsCreatorResult Create(TestCasesAtTestUnitFromRequirementsCreatorInformation infos)
  {
    var result = new TestCasesAtTestUnitFromRequirementsCreatorResult();
    // When ReqChapters is null, the result keeps its defaults: FirstTestCase null, and
    // SuccessCount and FailedCount zero.
    if (infos.ReqChapters != null)
    {
      var resultForRequirements = new TestCaseFromRequirementsCreatorResult();
      var pseudoParents = new List<int>();
      foreach (var reqChapter in infos.ReqChapters)
      {
        // The same resultForRequirements, passed by ref, and the same pseudoParents list are
        // reused for every chapter, so the counts add up across all chapters rather than
        // restarting.
        TestCaseFromRequirementsCreatorController.DoCreate(pseudoParents, _project, _cancelable, ref resultForRequirements, infos.Destination, reqChapter, infos.KeepTreeStructure);
      }
      result.FailedCount = resultForRequirements.FailedCount;
      result.FirstTestCase = resultForRequirements.FirstTestCase;
      result.SuccessCount = resultForRequirements.SuccessCount;
    }
    return result;
  }
}

/// <summary>
/// Input for Create, where Destination is the target test unit.
/// </summary>
public sealed class TestCasesAtTestUnitFromRequirementsCreatorInformation
{
  public TestUnit? Destination { get; set; }
  public ReqChapter[]? ReqChapters { get; set; }
  public bool KeepTreeStructure { get; set; }
}
