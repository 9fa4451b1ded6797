/*
 * Declares the descriptive text of a planned test: its visual path, its environment and four
 * effective description parts, each also readable through a getter with an image expand mode. The
 * base interfaces add a title and attachments.
 */
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public interface IPlannedTestDescriptions: ITitle, IAttachmentAware, ISimpleAttachmentAware
    {
        string PlannedTestUnitVisualPath { get; }
        string Environment { get; }
        string EffectiveTestCaseDescription { get; }
        string EffectiveTestCaseTestStepsDescription { get; }
        string EffectiveTestCasePrerequisitesDescription { get; }
        string EffectiveTestCaseExpectedResultsDescription { get; }

        /// <summary>
        /// Each part has a matching IsEmpty flag, so callers can check for content without reading
        /// the text.
        /// </summary>
        bool IsEffectiveTestCaseDescriptionEmpty { get; }
        bool IsEffectiveTestCaseTestStepsDescriptionEmpty { get; } 
        bool IsEffectiveTestCasePrerequisitesDescriptionEmpty { get; }
        bool IsEffectiveTestCaseExpectedResultsDescriptionEmpty { get; }

        /// <summary>
        /// The estimated duration is a TimeSpan.
        /// </summary>
        System.TimeSpan EffectiveTestCaseEstimatedDuration { get; }
        
        /// <summary>
        /// The Get methods return the same four parts, with ImageExpandMode choosing how image
        /// paths are expanded; the properties take no mode.
        /// </summary>
        string GetEffectiveTestCaseDescription(ImageExpandMode expandImagePaths);
        string GetEffectiveTestCaseTestStepsDescription(ImageExpandMode expandImagePaths);
        string GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode expandImagePaths);
        string GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode expandImagePaths);
    }
}
