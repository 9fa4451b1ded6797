/*
 * Kinds of gaps an AI automation draft can have; Selector is 0.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Code.AI.AutomationDraft
{
    public enum AutomationDraftGap
    {
        Selector,
        TestData,
        ExpectedResult,
        BaseAddress,
        ManualStep
    }
}
