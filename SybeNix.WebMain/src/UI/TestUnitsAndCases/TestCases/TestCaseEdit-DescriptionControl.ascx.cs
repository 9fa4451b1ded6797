/*
 * Edit-page section that carries a test case's raw description HTML into an HTML editor and back;
 * it has no validation of its own.
 */
using System;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.Code.AppHost;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class TestCaseEditDescriptionControl : TestCaseEditBaseControl
    {
        protected DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor DescriptionControl;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        public override bool CheckValidate(ref string errorMessage)
        {
            return true;
        }
        public override void FillItemToControls()
        {
            // The raw HTML is copied as is in both directions, so whatever markup the editor
            // returns replaces the stored description unchanged.
            DescriptionControl.Html = AssociatedTestCase.DescriptionRaw;
        }
        public override void FillControlsToItem()
        {
            AssociatedTestCase.DescriptionRaw = DescriptionControl.Html;
        }
    }
}
