/*
 * Base for the test case editor's child controls. The page sets the case, variant and unit ID,
 * then calls CheckValidate, FillItemToControls to show the case, or FillControlsToItem to write it
 * back.
 */
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
  public abstract class TestCaseEditBaseControl : SybeNixUserControlBase
  {
    public TestCase AssociatedTestCase { get; set; }
    public TestCaseVariant AssociatedTestCaseVariant { get; set; }
    public int AssociatedTestUnitID { get; set; }

    public abstract bool CheckValidate(ref string errorMessage);

    public abstract void FillItemToControls();

    public abstract void FillControlsToItem();
  }
}
