/*
 * Edit-page section that shows each attribute of a test case in a repeater and writes edited
 * values back. Reading binds the case's attributes. Writing walks the repeater rows, finds each
 * attribute again by the ID kept in a hidden field, and stores it on its own. Validation always
 * passes.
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
    public partial class TestCaseEditAttributesControl : TestCaseEditBaseControl
    {
        protected System.Web.UI.WebControls.Repeater AttributesRepeater;
        protected System.Web.UI.WebControls.Literal NoAttributesLiteral;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override bool CheckValidate(ref string errorMessage)
        {
            return true;
        }

        /// <summary>
        /// Each attribute of the case: its name, and its value to edit.
        /// </summary>
        public override void FillItemToControls()
        {
            AttributesRepeater.DataSource = ((IAttributeAware)AssociatedTestCase).Attributes;
            AttributesRepeater.DataBind();
            // The repeater's item count after binding decides whether the "no attributes" text
            // shows; zero items shows it.
            NoAttributesLiteral.Visible = AttributesRepeater.Items.Count == 0;
        }

        public override void FillControlsToItem()
        {
            foreach (System.Web.UI.WebControls.RepeaterItem item in AttributesRepeater.Items)
            {
                // Each row must contain controls with the IDs "AttributeID" and "AttributeValue".
                // The attribute is fetched fresh from the manager rather than taken from the bound
                // data. Its text value is then set and stored at once, so every row is saved
                // independently of the test case.
                var id = ConvertHelper.ToInt32(((System.Web.UI.WebControls.HiddenField)item.FindControl("AttributeID")).Value);
                var attribute = WebFormsHost.Current.CurrentProject.AttributeManager.GetAttributeByID(id);
                attribute.Value = ((ASPxTextBox)item.FindControl("AttributeValue")).Text;
                attribute.Store();
            }
        }
    }
}
