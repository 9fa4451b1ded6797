/*
 * Holds what an edit form for one test run shows: title, state, dates, environment and the choices
 * for each, plus dynamic attributes and information items. State is an int, and its options come
 * as id and text pairs. Dates stay plain strings rather than DateTime values.
 * ExpectedEditFingerprint has no default and also appears on the matching update request.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsTestRunEditInfoViewModel
{
    public string ExpectedEditFingerprint { get; set; }

    public int TestRunId { get; set; }

    public string Title { get; set; } = string.Empty;

    public int State { get; set; }

    public string DateStarted { get; set; }

    public string DateFinished { get; set; }

    public string ValidFrom { get; set; }

    public string ValidTo { get; set; }

    public string Environment { get; set; } = string.Empty;

    public string[] Environments { get; set; } = System.Array.Empty<string>();

    public List<PerformedTestsSelectItemViewModel> States { get; set; } = new List<PerformedTestsSelectItemViewModel>();

    public List<AttributeViewModel> DynamicAttributes { get; set; } = new List<AttributeViewModel>();

    public List<PerformedTestsInformationItemViewModel> InformationItems { get; set; } = new List<PerformedTestsInformationItemViewModel>();
}
