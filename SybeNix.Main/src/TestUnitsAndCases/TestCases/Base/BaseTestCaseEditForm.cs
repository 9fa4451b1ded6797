/*
 * Non-modal form base that carries a test case, a read-only flag and a variant to select. The
 * attributes hide all three from the designer, the property grid and designer serialization. The
 * case and variant setters are internal, so only this assembly can assign them.
 */
using System.ComponentModel;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCases.Base;

public class BaseTestCaseEditForm : ExtendedNonModalFormBase
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCase TestCase
    {
        get;
        internal set;
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsReadOnly
    {
        get;
        set;
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCaseVariant VariantToSelect
    {
        get;
        internal set;
    }
}
