/*
 * Wraps a DevExpress drop-down edit whose template holds a list box, and exposes parts of both as
 * properties of the user control. DataSource goes to the list box, while Value, JSProperties,
 * ValidationSettings and Width go to the drop-down itself. Value is the drop-down's displayed
 * text, not a list selection read from the list box.
 */
namespace SybeNix.WebMain.UI.Bugtracker
{
    using System;
    using System.Collections.Generic;

    using DevExpress.Web;

    using Ralvenor.VoyagerLibrary.Core.Common;

    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Editor für einen Bug-Eintrag.
    /// </summary>
    /// <remarks>Referenz: Attribute siehe auch Code Beh.</remarks>
    public class BugtrackerMultiSelectDropDownListControl : SybeNixUserControlBase
    {
        /// <summary>
        /// Das Drop-Down mit Mehrfachauswahl.
        /// </summary>
        protected ASPxDropDownEdit MultiSelectDropDown;

        #region ASP.NET-Eigenschaften

        /// <summary>
        /// Data Source für Select Projects zum Klonen.
        /// </summary>
        public object DataSource
        {
            get
            {
                // The list box sits inside the drop-down's template, so it is looked up by the ID
                // "MultiSelectDropDownList" instead of being a declared field; if it is not found,
                // the getter returns null.
                ASPxListBox lb = (ASPxListBox)this.MultiSelectDropDown.FindControl("MultiSelectDropDownList");

                if (lb != null)
                {
                    return lb.DataSource;
                }

                return null;
            }

            set
            {
                // Same lookup as the getter; if the list box is not found, the assigned data
                // source is dropped without notice.
                ASPxListBox lb = (ASPxListBox)this.MultiSelectDropDown.FindControl("MultiSelectDropDownList");

                if (lb != null)
                {
                    lb.DataSource = value;

                    // Dann die Werte auch aktivieren!
                    lb.DataBind();
                }
            }
        }

        /// <summary>
        /// Database ID
        /// </summary>
        public string Value
        {
            get
            {
                // Reads the drop-down's text box content, so the result is whatever the drop-down
                // currently displays.
                return this.MultiSelectDropDown.Text;
            }

            set
            {
                this.MultiSelectDropDown.Text = value;
            }
        }

        /// <summary>
        /// JSProperties
        /// </summary>
        public Dictionary<string, object> JSProperties
        {
            get
            {
                // Gives callers the drop-down's own dictionary, so entries they add reach the
                // drop-down on the client side.
                return this.MultiSelectDropDown.JSProperties;
            }
        }

        /// <summary>
        /// ValidationSettings
        /// </summary>
        public ValidationSettings ValidationSettings
        {
            get
            {
                return this.MultiSelectDropDown.ValidationSettings;
            }
        }

        /// <summary>
        /// Width
        /// </summary>
        public new System.Web.UI.WebControls.Unit Width
        {
            // Declared with new, so it applies only when accessed through this type; a WebControl
            // reference still reaches the base Width and not the drop-down.
            get
            {
                return this.MultiSelectDropDown.Width;
            }

            set
            {
                this.MultiSelectDropDown.Width = value;
            }
        }

        #endregion
    }
}
