/*
 * Bundles a run model with one attribute so that a regular-attribute editor partial gets both as a
 * single model; the constructor sets both, and they are read-only afterwards.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunRegularAttributeEditorPartialModel
{
    public TestRunRegularAttributeEditorPartialModel(TestRunViewRunModel runModel, AttributeViewModel attribute)
    {
        RunModel = runModel;
        Attribute = attribute;
    }

    public TestRunViewRunModel RunModel { get; }

    public AttributeViewModel Attribute { get; }
}
