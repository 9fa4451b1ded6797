/*
 * String constants name the kinds of attribute-bearing item, with a test for requirement kinds; a
 * record pairs a kind with its item, title, URL and test case.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public static class TestLibraryAttributeKinds
{
  public const string Unit = "unit";

  public const string Case = "case";

  public const string CaseVariant = "case-variant";

  public const string PlannedCaseVariant = "planned-case-variant";

  public const string RequirementFolder = "requirement-folder";

  public const string RequirementDocument = "requirement-document";

  public const string RequirementChapter = "requirement-chapter";

  /// <summary>
  /// The `is … or …` pattern needs these values to be constants; it returns true only for the
  /// folder, document and chapter kinds, so null or any other string gives false.
  /// </summary>
  internal static bool IsRequirement(string kind) =>
    kind is
      RequirementFolder or
      RequirementDocument or
      RequirementChapter;
}

public sealed record TestLibraryAttributeTarget(
  string Kind,
  IAttributeAware Item,
  string Title,
  string Url,
  TestCase TestCase);
