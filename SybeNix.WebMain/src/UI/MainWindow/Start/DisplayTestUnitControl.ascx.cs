/*
 * Fills a page control with the details of either a test unit or a planned test unit. It shows the
 * title, the parent path, the modified and created stamps, a headline with the child case count, a
 * repeater of the child cases and the sum of their estimated durations. CoreLoad picks one of two
 * doCoreLoad overloads by runtime type. Only the plain test unit path can show a description and
 * attachments, while the planned path hides both panels.
 */
namespace SybeNix.WebMain.UI.MainWindow.Start
{
	using System;
	using System.Globalization;
	using System.Web;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;


	using Runtime.Code.BusinessLogic.Base;
	using Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
	using Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
	using Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
	using Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
	using Runtime.Code.Helper;

	using WebMain.Code.BusinessLogic;
	using WebMain.Code.RepeaterItems.Attachments;
	using WebMain.Code.RepeaterItems.Base;
	using WebMain.Code.UI;

	public class DisplayTestUnitControl : CoreLoadUserControl
	{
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

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public override void CoreLoad(DBObjectBase obj)
		{
			base.CoreLoad(obj);

			// A null obj or any other type matches neither branch, so only base.CoreLoad runs and
			// the controls keep their markup values.
			if (obj is TestUnit)
				doCoreLoad((TestUnit) obj);
			else if (obj is PlannedTestUnit)
				doCoreLoad((PlannedTestUnit) obj);
		}

		private void doCoreLoad(PlannedTestUnit unit)
		{
			if (unit != null)
			{
				TitleLiteral.Text = HttpUtility.HtmlEncode(unit.TitleIntelligent);
				ParentPathLiteral.Text = HttpUtility.HtmlEncode(unit.VisualParentPath);
				// The trim drops the comma and spaces at either end, so an empty user name turns
				// "date, " into just "date".
				ModifiedLiteral.Text = HttpUtility.HtmlEncode($"{unit.DateModified.ToShortDateString()}, {unit.UserModified.NameIntelli}".Trim(',', ' '));
				CreatedLiteral.Text = HttpUtility.HtmlEncode($"{unit.DateCreated.ToShortDateString()}, {unit.UserCreated.NameIntelli}".Trim(',', ' '));

				PlannedTestCaseCollection childPlannedCases = unit.GetChildPlannedTestCases();
				TestCasesHeadlineLiteral.Text = string.Format(Resources.Resources.UI_Main_DisplayTestUnitControl_doCoreLoad__0__test_cases, childPlannedCases.Count);
				ChildTestCasesRepeater.DataSource = childPlannedCases;
				ChildTestCasesRepeater.DataBind();

				// The default TimeSpan is zero, so a unit with no child cases shows a zero total.
				TimeSpan sum = new TimeSpan();

				foreach (PlannedTestCase unitChildPlannedTestCase in childPlannedCases)
					sum += unitChildPlannedTestCase.EstimatedDuration;

				TotalDurationLiteral.Text = SybeNixStringHelper.FormatTimeSpan(sum);

				// These are hidden here no matter what the markup sets, since planned units fill
				// neither panel.
				DescriptionPanel.Visible = false;
				AttachmentsPanel.Visible = false;
			}
		}

		private void doCoreLoad(TestUnit unit)
		{
			if (unit != null)
			{
				TitleLiteral.Text = HttpUtility.HtmlEncode(unit.TitleIntelligent);
				ParentPathLiteral.Text = HttpUtility.HtmlEncode(unit.VisualParentPath);
				ModifiedLiteral.Text = HttpUtility.HtmlEncode($"{unit.DateModified.ToShortDateString()}, {unit.UserModified.NameIntelli}".Trim(',', ' '));
				CreatedLiteral.Text = HttpUtility.HtmlEncode($"{unit.DateCreated.ToShortDateString()}, {unit.UserCreated.NameIntelli}".Trim(',', ' '));

				TestCaseCollection cases = unit.ChildTestCases;
				TestCasesHeadlineLiteral.Text = string.Format(Resources.Resources.UI_Main_DisplayTestUnitControl_doCoreLoad__0__test_cases, cases.Count);

				// With an empty description the panel is not touched, so it keeps its markup
				// visibility.
				if (!string.IsNullOrEmpty(unit.EffectiveInheritedDescription))
				{
					DescriptionPanel.Visible = true;
					// The description is assigned as markup, not HTML-encoded like the literals,
					// after passing through AdjustInlineImageUrls with the unit.
					DescriptionControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(unit, unit.EffectiveInheritedDescription);
				}

				ChildTestCasesRepeater.DataSource = cases;
				ChildTestCasesRepeater.DataBind();

				TimeSpan sum = new TimeSpan();

				foreach (TestCase unitChildTestCase in cases)
					sum += unitChildTestCase.EstimatedDuration;

				TotalDurationLiteral.Text = SybeNixStringHelper.FormatTimeSpan(sum);

				// HasAttachments only gates the binding; the items come from the inherited
				// attachment list, and the count shown is the number of bound repeater rows.
				if (unit.HasAttachments)
				{
					AttachmentRepeater.DataSource = AttachmentRepeaterItem.GetItems(unit.EffectiveInheritedAttachments);
					AttachmentRepeater.DataBind();
					AttachmentCount.Text = AttachmentRepeater.Items.Count.ToString(CultureInfo.InvariantCulture);
				}
			}

			// This runs even for a null unit, leaving the attachments panel hidden when nothing
			// was bound.
			updateUI();
		}

		/// <summary>
		/// Panel visibility follows the rows actually bound, so a unit whose attachment list yields
		/// no items hides the panel.
		/// </summary>
		private void updateUI()
		{
			AttachmentsPanel.Visible = AttachmentRepeater.Items.Count > 0;
		}
	}
}
