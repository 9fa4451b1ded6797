/*
 * Wraps a DevExpress drop-down edit whose template holds a list box named "listBox". Every member
 * finds that list box with FindControl. DataSource turns attributes or test results into
 * FilterItem entries, with an optional select-all entry first. Assigning them to Items binds them,
 * selects all of them and sets the list height. Name and the drop-down's client ID reach client
 * script through JSProperties. SelectAllOption lives in ViewState and must be set before
 * DataSource for the select-all entry to be added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMain.Code.Base;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    public partial class FilterItemsControl : SybeNixUserControlBase
    {
        public string Name
        {
            get
            {
                // Name is kept in the list box's cpName client property, so client script sees the
                // same value.
                ASPxListBox listBox = comboBox.FindControl("listBox") as ASPxListBox;
                return ConvertHelper.ToString(listBox.JSProperties["cpName"]);
            }
            set
            {
                ASPxListBox listBox = comboBox.FindControl("listBox") as ASPxListBox;
                listBox.JSProperties["cpName"] = value;
            }
        }

        public object DataSource
        {
            get { return this.Items; }
            set
            {
                var data = new List<FilterItem>();
                if (SelectAllOption)
                {
                    // The entry's Value "all-items-selected" sets it apart from real items.
                    data.Add(new FilterItem { Text = (string)GetLocalResourceObject("SelectAllOption"), Value = "all-items-selected" });
                }

                // Only Attribute[] and TestResultCollection are mapped. Any other value gives a
                // list that holds at most the select-all entry.
                if (value is Attribute[])
                {
                    var list = value as Attribute[];
                    data.AddRange(list.Select(attribute => new FilterItem { Text = attribute.Value, Value = attribute.Value }));
                }

                if (value is TestResultCollection)
                {
                    var list = value as TestResultCollection;
                    // Test result IDs are formatted with the invariant culture so the value text
                    // does not depend on the server culture.
                    data.AddRange(list.Select(result => new FilterItem { Text = result.TitleIntelligent, Value = result.ID.ToString(CultureInfo.InvariantCulture) }));
                }

                Items = data.ToArray();
            }
        }

        public FilterItem[] Items
        {
            get
            {
                ASPxListBox listBox = comboBox.FindControl("listBox") as ASPxListBox;
                // Returns null when the bound data source is not a FilterItem array.
                return listBox.DataSource as FilterItem[];
            }
            set
            {
                ASPxListBox listBox = comboBox.FindControl("listBox") as ASPxListBox;
                listBox.DataSource = value;
                listBox.DataBind();
                // Every item starts selected, so a new filter list includes everything by default.
                listBox.SelectAll();
                // Each row gets 27 pixels: for example, 4 items give a height of 108 pixels.
                listBox.Height = Unit.Pixel(value.Length * 27);
            }
        }

        public bool SelectAllOption
        {
            // Defaults to false when ViewState has no entry.
            get { return ConvertHelper.ToBoolean(ViewState["FilterItemsControl.SelectAllOption"], false); }
            set { ViewState["FilterItemsControl.SelectAllOption"] = value; }
        }

        public Unit Width
        {
            get { return comboBox.Width; }
            set { comboBox.Width = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ASPxListBox listBox = comboBox.FindControl("listBox") as ASPxListBox;
            // Gives client script the drop-down's client ID through cpParentID, so the list box
            // can reach its parent editor.
            listBox.JSProperties["cpParentID"] = comboBox.ClientID;
        }

        #region [ Helper classes ]
        
        /// <summary>
        /// Text is shown in the list and Value identifies the item. Tag is never set inside this
        /// control.
        /// </summary>
        public class FilterItem
        {
            public string Text { get; set; }
            public string Value { get; set; }
            public object Tag { get; set; }
        }

        #endregion
    }
}
