namespace SybeNix.WebMain.UI.Entrance
{
  public partial class LogIn
  {
    protected global::System.Web.UI.WebControls.Localize Localize1;

    protected global::System.Web.UI.WebControls.Localize Localize2;

    protected global::DevExpress.Web.ASPxComboBox projectComboBox;

    protected global::System.Web.UI.WebControls.Label projectLabel;

    protected global::System.Web.UI.WebControls.Localize Localize3;

    protected global::DevExpress.Web.ASPxTextBox userNameTextBox;

    protected global::System.Web.UI.WebControls.Localize Localize4;

    protected global::DevExpress.Web.ASPxTextBox passwordTextBox;

    protected global::DevExpress.Web.ASPxButton logInButton;
  }
}
