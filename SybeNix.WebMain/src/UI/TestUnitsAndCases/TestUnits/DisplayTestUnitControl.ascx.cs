/*
 * Renders a test unit summary: title, parent path, creation and modification stamps, the inherited
 * description, the child test cases with their summed estimated duration, and the inherited
 * attachments. CoreLoad takes a database object, casts it to TestUnit and fills the controls. A
 * null unit leaves the controls untouched, and in either case the attachment panel's visibility is
 * settled last.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Attachments;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits
{
  public class DisplayTestUnitControl : CoreLoadUserControl
  {
    #region Markup items
    protected Localize Localize1;
    protected Literal TitleLiteral;
    protected Localize Localize2;
    protected Literal ParentPathLiteral;
    protected Localize Localize3;
    protected Literal ModifiedLiteral;
    protected Localize Localize4;
    protected Literal CreatedLiteral;
    protected HtmlGenericControl DescriptionPanel;
    protected Localize Localize5;
    protected HtmlGenericControl DescriptionControl;
    protected Panel ChildTestCasesPanel;
    protected Literal TestCasesHeadlineLiteral;
    protected Localize Localize6;
    protected Repeater ChildTestCasesRepeater;
    protected Localize Localize7;
    protected Literal TotalDurationLiteral;
    protected Panel AttachmentsPanel;
    protected Localize Localize8;
    protected Repeater AttachmentRepeater;
    protected Literal AttachmentCount;
    protected Localize Localize11;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    { }

    public override void CoreLoad(DBObjectBase obj)
    {
      base.CoreLoad(obj);
      // The explicit cast throws InvalidCastException for any other object type, while null passes
      // through as null.
      doCoreLoad((TestUnit) obj);
    }

    void doCoreLoad(TestUnit unit)
    {
      if (unit != null)
      {
        TitleLiteral.Text = unit.TitleIntelligent;
        ParentPathLiteral.Text = unit.VisualParentPath;
        // Trimming commas and spaces drops the separator when a part is empty; for example, a
        // blank name leaves only the short date.
        ModifiedLiteral.Text = string.Format("{0}, {1}", unit.DateModified.ToShortDateString(), unit.UserModified.NameIntelli).Trim(new[] {',', ' '});
        CreatedLiteral.Text = string.Format("{0}, {1}", unit.DateCreated.ToShortDateString(), unit.UserCreated.NameIntelli).Trim(new[] {',', ' '});
        TestCaseCollection testCases = unit.ChildTestCases;
        // The resource string is a format string whose {0} placeholder takes the case count.
        TestCasesHeadlineLiteral.Text = string.Format(Resources.Resources.UI_Main_DisplayTestUnitControl_doCoreLoad__0__test_cases, testCases.Count);
        if (!string.IsNullOrEmpty(unit.EffectiveInheritedDescription))
        {
          DescriptionPanel.Visible = true;
          // The description is set as raw inner HTML after
          // InlineImageController.AdjustInlineImageUrls has processed it together with the unit.
          DescriptionControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(unit, unit.EffectiveInheritedDescription);
        }
        ChildTestCasesRepeater.DataSource = testCases;
        ChildTestCasesRepeater.DataBind();
        // Summing starts from a zero TimeSpan, so cases of 10 and 25 minutes total 35 minutes, and
        // a unit with no cases shows zero.
        TimeSpan estimatedDuration = new TimeSpan();
        foreach (TestCase tc in testCases)
          estimatedDuration += tc.EstimatedDuration;
        TotalDurationLiteral.Text = SybeNixStringHelper.FormatTimeSpan(estimatedDuration);

        if (unit.HasAttachments)
        {
          AttachmentRepeater.DataSource = AttachmentRepeaterItem.GetItems(unit.EffectiveInheritedAttachments);
          AttachmentRepeater.DataBind();
          // The count shown is the number of repeater rows just bound.
          AttachmentCount.Text = AttachmentRepeater.Items.Count.ToString(CultureInfo.InvariantCulture);
        }
      }
      updateUI();
    }

    void updateUI()
    {
      // The panel appears only when the repeater holds rows, so a unit without attachments, or a
      // null unit, leaves it hidden.
      AttachmentsPanel.Visible = AttachmentRepeater.Items.Count > 0;
    }
  }
}
