/*
 * Edit-page section for a test case's title; it also shows the visual path of the test unit with
 * AssociatedTestUnitID. A title is required.
 */
using System;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.UI;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class TestCaseEditTestCaseControl : TestCaseEditBaseControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        public override bool CheckValidate(ref string errorMessage)
        {
            // A title of only spaces fails. The message is appended with
            // PageBase.ErrorTextSeparator, so messages from several sections can collect in one
            // string.
            if (TitleControl.Text.Trim().Length > 0)
            {
                return(true);
            }

            errorMessage += "Please enter a title." + PageBase.ErrorTextSeparator;
            return (false);
        }
        public override void FillItemToControls()
        {
            var cur = this.AssociatedTestCase;
            // With no case yet, the title box is left as it is, while the visual path still comes
            // from the unit.
            if (cur != null)
            {
                this.TitleControl.Text = cur.Title;
            }

            var thisUnit = SybeNix.WebMain.Code.AppHost.WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(this.AssociatedTestUnitID);
            this.VisualPathControl.Text = thisUnit.VisualPath;
        }
        public override void FillControlsToItem()
        {
            // The title is stored trimmed, matching the check in CheckValidate.
            this.AssociatedTestCase.Title = TitleControl.Text.Trim();
        }
    }
}
