using System;
using System.Web;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
  public class TestCaseEditInformationControl : TestCaseEditBaseControl
  {
    protected System.Web.UI.WebControls.Literal IDLiteral;
    protected System.Web.UI.WebControls.Literal CreatedLiteral;
    protected System.Web.UI.WebControls.Literal ModifiedLiteral;

    protected void Page_Load(object sender, EventArgs e)
    { }

    public override bool CheckValidate(ref string errorMessage)
    { return true; }

    /// <summary>
    /// The stored case's ID, and when and by whom it was created and last modified; a new case has none yet.
    /// </summary>
    public override void FillItemToControls()
    {
      if (AssociatedTestCase.ID <= 0)
        return;
      IDLiteral.Text = AssociatedTestCase.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
      CreatedLiteral.Text = HttpUtility.HtmlEncode($"{AssociatedTestCase.DateCreated}, {AssociatedTestCase.UserCreated?.NameIntelli}".Trim(',', ' '));
      ModifiedLiteral.Text = HttpUtility.HtmlEncode($"{AssociatedTestCase.DateModified}, {AssociatedTestCase.UserModified?.NameIntelli}".Trim(',', ' '));
    }

    public override void FillControlsToItem()
    { }
  }
}
