/*
 * Holds the outcome of linking a test case to a requirement chapter in two immutable records. The
 * plan record carries the validation outcome and computed impact before saving, and the result
 * record carries the same fields for the response after saving. The plan's factories fix its
 * shape: Succeeded fills every field, while Failed clears the references.
 */
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// 테스트 케이스에 요구사항 표준 챕터를 저장하기 전 검증과 영향 계산 결과입니다.
/// </summary>
public sealed record TestLibraryRequirementLinkPlan(
    TestLibraryRequirementLinkCode Code,
    TestCase? TestCase,
    ReqChapter? RequirementChapter,
    bool IsChanged,
    int ImpactCount)
{
    public TestLibraryRequirementLinkCode Code { get; init; } = Code;

    public TestCase? TestCase { get; init; } = TestCase;

    public ReqChapter? RequirementChapter { get; init; } = RequirementChapter;

    public bool IsChanged { get; init; } = IsChanged;

    public int ImpactCount { get; init; } = ImpactCount;

    /// <summary>
    /// Derived from Code alone; read TestCase and RequirementChapter only when this is true,
    /// because Failed leaves both null.
    /// </summary>
    public bool IsSuccess => Code == TestLibraryRequirementLinkCode.Succeeded;

    public static TestLibraryRequirementLinkPlan Succeeded(
        TestCase testCase,
        ReqChapter chapter,
        bool isChanged,
        int impactCount)
    {
        return new TestLibraryRequirementLinkPlan(
            TestLibraryRequirementLinkCode.Succeeded,
            testCase,
            chapter,
            isChanged,
            impactCount);
    }

    public static TestLibraryRequirementLinkPlan Failed(TestLibraryRequirementLinkCode code)
    {
        // A failure reports no change and zero impact, whatever the failure code is.
        return new TestLibraryRequirementLinkPlan(code, null, null, false, 0);
    }
}

/// <summary>
/// 요구사항 표준 챕터 연결 저장이 끝난 후 화면 응답에 필요한 영향 결과입니다.
/// </summary>
public sealed record TestLibraryRequirementLinkResult(
    TestLibraryRequirementLinkCode Code,
    TestCase? TestCase,
    ReqChapter? RequirementChapter,
    bool IsChanged,
    int ImpactCount)
{
    /// <summary>
    /// Unlike the plan, this record has no IsSuccess or factories, so callers set Code directly.
    /// </summary>
    public TestLibraryRequirementLinkCode Code { get; init; } = Code;

    public TestCase? TestCase { get; init; } = TestCase;

    public ReqChapter? RequirementChapter { get; init; } = RequirementChapter;

    public bool IsChanged { get; init; } = IsChanged;

    public int ImpactCount { get; init; } = ImpactCount;
}
