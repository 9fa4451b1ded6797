using System;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.Helper.Controls
{
    /// <summary>
    /// A UserControl to display a 'No Data To Display' panel.
    /// </summary>
    public partial class NoDataToDisplay : SybeNixUserControlBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether 'No Data To Display' is displayed.
        /// </summary>
        public bool ClientVisible
        {
            get
            {
                return NoTestCaseToDisplayPanel.ClientVisible;
            }
            set
            {
                NoTestCaseToDisplayPanel.ClientVisible = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
