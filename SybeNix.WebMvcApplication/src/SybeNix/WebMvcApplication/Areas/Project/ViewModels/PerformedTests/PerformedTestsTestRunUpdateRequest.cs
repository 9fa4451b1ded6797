/*
 * Carries a posted test run edit whose fields mirror the edit info model, including
 * ExpectedEditFingerprint. Dynamic attribute values come back as id and value pairs, and their
 * list stays null when it is not posted.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsTestRunUpdateRequest
{
    public string ExpectedEditFingerprint { get; set; }

    public string Title { get; set; } = string.Empty;

    public int State { get; set; }

    public string DateStarted { get; set; }

    public string DateFinished { get; set; }

    public string ValidFrom { get; set; }

    public string ValidTo { get; set; }

    public string Environment { get; set; } = string.Empty;

    public List<PerformedTestsDynamicAttributeSaveValue> DynamicAttributes { get; set; }
}

public sealed class PerformedTestsDynamicAttributeSaveValue
{
    public int Id { get; set; }

    public string Value { get; set; }
}
