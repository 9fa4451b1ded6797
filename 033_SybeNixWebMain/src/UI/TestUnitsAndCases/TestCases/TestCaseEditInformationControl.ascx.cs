using System;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
  public class TestCaseEditInformationControl : TestCaseEditBaseControl
  {
    protected void Page_Load(object sender, EventArgs e)
    { }

    public override bool CheckValidate(ref string errorMessage)
    { return true; }

    public override void FillItemToControls()
    { }

    public override void FillControlsToItem()
    { }
  }
}
