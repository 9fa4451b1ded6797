using System.ComponentModel;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.Base;

/// <summary>
/// Base for planned-test-case editors (full and quick), as BaseTestCaseEditForm is for test cases: the edited
/// planned test case, whether it opens read-only, and the variant to preselect. Hidden from the designer.
/// </summary>
public class BasePlannedTestCaseEditForm : ExtendedNonModalFormBase
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PlannedTestCase PlannedTestCase { get; set; }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsReadOnly { get; set; }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PlannedTestCaseVariant VariantToSelect { get; set; }
}
