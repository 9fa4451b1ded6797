/*
 * Names the capability identifiers for reusable test steps and tells the write identifiers apart
 * from the read one.
 */
using System;

namespace RuntimeWebMain.AI.Capabilities;

public static class ReusableTestStepCapabilities
{
    public const string Read = "project.reusable-test-step.read";
    public const string Save = "project.reusable-test-step.save";
    public const string Compose = "project.reusable-test-step.composition.save";
    public const string Detach = "project.reusable-test-step.composition.detach";
    public static readonly string[] Writes =
    [
        Save,
        Compose,
        Detach
    ];

    /// <summary>
    /// Matching ignores case, so "PROJECT.REUSABLE-TEST-STEP.SAVE" counts as a write, while Read
    /// returns false.
    /// </summary>
    public static bool IsWrite(string id)
        => Writes.Contains<string>(id, StringComparer.OrdinalIgnoreCase);
}
