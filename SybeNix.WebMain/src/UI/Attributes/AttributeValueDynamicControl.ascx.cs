/*
 * Builds one DevExpress editor for a single attribute, chosen by the attribute's style field type,
 * and exposes the editor's content through a string Value property. Assigning Attribute, assigning
 * Value, and the first-load Page_Load path all go through checkCreateInitControl, which builds the
 * editor only while the placeholder is still empty, so repeated calls keep the first editor. Each
 * type-specific overload adds its control, gives it the client name "pac_" plus the attribute ID,
 * and installs getValue/setValue delegates that read and write that control. On the first
 * (non-postback) load, initialize then registers a script entry for the editor in the client-side
 * PromotedAttributeCollection array; that entry reads Value, so the editor must already exist.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.WebMain.Code.Base;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMain.UI.Attributes
{
    public partial class AttributeValueDynamicControl : SybeNixUserControlBase
    {
        private Attribute _attribute;
        /// <summary>
        /// Client-side name of the created editor, set at the end of each creation overload and
        /// sent to the client as ClientID.
        /// </summary>
        private string _clientInstanceName;
        /// <summary>
        /// Field type of the created editor, recorded before dispatch and sent to the client as
        /// Type.
        /// </summary>
        private AttributeStyleFieldType _fieldType;

        /// <summary>
        /// Passes straight through to the width string of the table cell that holds the editor.
        /// </summary>
        public string ValueColumnWidth { get { return AttributeValueColumn.Width; } set { AttributeValueColumn.Width = value; } }

        public Attribute Attribute
        {
            set
            {
                _attribute = value;
                // Assigning an attribute builds the editor at once unless one is already in the
                // placeholder, so a later assignment does not replace the first editor.
                checkCreateInitControl();
            }
            get { return _attribute; }
        }

        /// <summary>
        /// Writing first builds the editor if no setValue delegate is wired yet; reading calls
        /// whichever getValue delegate the creation overload installed.
        /// </summary>
        public string Value { set { if (setValue == null) checkCreateInitControl(); setValue(value); } get { return getValue(); } }
        /// <summary>
        /// Only the first request runs initialize; on postbacks this handler does nothing, so the
        /// editor is built only when Attribute or Value is assigned.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) { if (!IsPostBack) initialize(); }
        /// <summary>
        /// Each creation overload assigns these with =, replacing any earlier handler, so exactly
        /// one getter and one setter are wired at a time.
        /// </summary>
        private event GetValueDelegate getValue;
        private event SetValueDelegate setValue;
        private delegate string GetValueDelegate();
        private delegate void SetValueDelegate(string value);

        /// <summary>
        /// Creation must come first because the script entry reads Value through getValue, which
        /// exists only after an overload has run.
        /// </summary>
        public void initialize() { checkCreateInitControl(); addControlInfoToClientCollection(); }

        private void checkCreateInitControl()
        {
            // A child control in the placeholder means the editor is already built, which makes
            // repeated calls no-ops.
            if (AttributeValuePlaceHolderControl.Controls.Count == 0)
            {
                // Without an attribute nothing is built and the getValue/setValue delegates stay
                // unset.
                if (Attribute == null) return;
                var styleField = Attribute.AttributeStyleField;
                var typeInfo = styleField.FieldInfo;
                // The label shows the promotion text after CheckRemoveColon, and its whole table
                // cell is hidden when the field info says not to show a label.
                AttributeNameLiteral.Text = AttributeStyleFieldTypeInfoBase.CheckRemoveColon(typeInfo.PromotionTextLabelIntelli);
                AttributeNameColumn.Visible = typeInfo.ShowPromotionTextLabel;
                _fieldType = styleField.FieldType;
                // Each case casts the general field info to the matching type-info class so that
                // overload resolution picks the creation method for that editor.
                switch (styleField.FieldType)
                {
                    case AttributeStyleFieldType.TextBoxSingleLine: doCreateInitializeControl((AttributeStyleFieldTypeInfoTextBoxSingleLine)typeInfo); break;
                    case AttributeStyleFieldType.TextBoxMultiLine: doCreateInitializeControl((AttributeStyleFieldTypeInfoTextBoxMultiLine)typeInfo); break;
                    case AttributeStyleFieldType.TextBoxSingleLinePassword: doCreateInitializeControl((AttributeStyleFieldTypeInfoTextBoxSingleLinePassword)typeInfo); break;
                    case AttributeStyleFieldType.DatePicker: doCreateInitializeControl((AttributeStyleFieldTypeInfoDatePicker)typeInfo); break;
                    case AttributeStyleFieldType.CheckBox: doCreateInitializeControl((AttributeStyleFieldTypeInfoCheckBox)typeInfo); break;
                    case AttributeStyleFieldType.DropDownList: doCreateInitializeControl((AttributeStyleFieldTypeInfoDropDownList)typeInfo); break;
                    case AttributeStyleFieldType.HyperLink: doCreateInitializeControl((AttributeStyleFieldTypeInfoHyperLink)typeInfo); break;
                    case AttributeStyleFieldType.Menu: doCreateInitializeControl((AttributeStyleFieldTypeInfoMenu)typeInfo); break;
                    case AttributeStyleFieldType.Button: doCreateInitializeControl((AttributeStyleFieldTypeInfoButton)typeInfo); break;
                    case AttributeStyleFieldType.NumericIntegerUpDown: doCreateInitializeControl((AttributeStyleFieldTypeInfoNumericIntegerUpDown)typeInfo); break;
                    case AttributeStyleFieldType.SimpleHtmlWysiwygEditor: doCreateInitializeControl((AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor)typeInfo); break;
                    // A field type with no case here stops rendering with an exception.
                    default: throw new Exception("Attribute type " + styleField.FieldType + "is not supported in Web-Version");
                }
            }
        }

        private void addControlInfoToClientCollection()
        {
            // Value goes through JavaScriptStringEncode so quotes or line breaks in it stay inside
            // its single-quoted literal.
            var script = string.Format(@"PromotedAttributeCollection.push( {{Type:'{0}',FieldID:'{1}',ClientID:'{2}',AttributeID:'{3}',Value:'{4}'}} );",
                _fieldType, _attribute.AttributeStyleFieldID, _clientInstanceName, _attribute.ID, HttpUtility.JavaScriptStringEncode(Value));
            // Keying the block by ClientID lets several instances on one page each register their
            // own entry, while a second call from the same instance adds no duplicate.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), ClientID, script, true);
        }

        #region Creation/Initialization Of Dynamic Controls

        /// <summary>
        /// Creates a client-only button (no postback) whose click opens the configured action URL
        /// in a new window.
        /// </summary>
        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoButton typeInfo)
        {
            var control = new ASPxButton
            {
                ID = Attribute.Name + "Button",
                AutoPostBack = false,
                CssClass = "promoted-attribute-button",
                Height = 10,
                Text = typeInfo.ButtonText
            };
            // The action URL is JavaScript-encoded and placed inside a quoted script literal.
            control.ClientSideEvents.Click = string.Format(@"function (s,e) {{ window.open('{0}','_blank',''); }}", HttpUtility.JavaScriptStringEncode(typeInfo.ActionUrl));
            // A button takes no input, so its value is only kept under "Tag" in the control's
            // Attributes collection; the menu and hyperlink editors do the same.
            getValue = delegate { return control.Attributes["Tag"]; };
            setValue = delegate(string s) { control.Attributes["Tag"] = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            // The client name is set after the control joins the placeholder and copied into
            // _clientInstanceName for the script entry; every overload ends this way.
            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoMenu typeInfo)
        {
            var control = new ASPxMenu
            {
                ID = Attribute.Name + "Menu",
                CssClass = "promoted-attribute-menu",
                Height = 10
            };
            // The menu has one top item labelled with ButtonText; each pair becomes a sub-item
            // with the first part as text and the second as the URL, opened in a new window.
            var item1 = control.Items.Add(typeInfo.ButtonText);
            foreach (var pair in typeInfo.MenuItemPairs)
            {
                var item2 = item1.Items.Add(pair.Item1);
                item2.NavigateUrl = pair.Item2;
                item2.Target = "_blank";
            }
            getValue = delegate { return control.Attributes["Tag"]; };
            setValue = delegate(string s) { control.Attributes["Tag"] = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoHyperLink typeInfo)
        {
            // A link labelled with LabelText that opens Url in a new window.
            var control = new ASPxHyperLink
            {
                ID = Attribute.Name + "HyperLink",
                Text = typeInfo.LabelText,
                NavigateUrl = typeInfo.Url,
                CssClass = "promoted-attribute-hyperlink",
                Target = "_blank"
            };
            getValue = delegate { return control.Attributes["Tag"]; };
            setValue = delegate(string s) { control.Attributes["Tag"] = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoDropDownList typeInfo)
        {
            var control = new ASPxComboBox
            {
                ID = Attribute.Name + "ComboBox",
                CssClass = "promoted-attribute-dropdownlist",
                DataSource = typeInfo.DropDownItems
            };
            // Binding at creation fills the item list before any value is written through
            // setValue.
            control.DataBind();
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            // The selected value is cast straight to string, so no selection reads as null.
            getValue = delegate { return (string)control.Value; };
            setValue = delegate(string s) { control.Value = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoCheckBox typeInfo)
        {
            var control = new ASPxCheckBox()
            {
                ID = Attribute.Name + "CheckBox",
                CssClass = "promoted-attribute-checkBox",
                Text = typeInfo.LabelText,
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            // The checked state travels as text: reading gives "True" or "False", and writing
            // converts the string back through ConvertHelper.ToBoolean.
            getValue = delegate { return control.Checked.ToString(); };
            setValue = delegate(string s) { control.Checked = ConvertHelper.ToBoolean(s); };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoDatePicker typeInfo)
        {
            var control = new ASPxDateEdit
            {
                ID = Attribute.Name + "DateEdit",
                CssClass = "promoted-attribute-datepicker",
                Width = 100
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            // Reading uses the invariant culture (MM/dd/yyyy HH:mm:ss) so the text does not depend
            // on the server culture; writing passes DateTime.Now as the second argument to
            // ConvertHelper.ToDateTime.
            getValue = delegate { return control.Date.ToString(CultureInfo.InvariantCulture); };
            setValue = delegate(string s) { control.Date = ConvertHelper.ToDateTime(s, DateTime.Now); };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoTextBoxMultiLine typeInfo)
        {
            // The memo starts with the expanded default text, and its height in rows comes from
            // HeightInLines.
            var control = new ASPxMemo
            {
                ID = Attribute.Name + "Memo",
                Text = typeInfo.DefaultValueExpanded,
                CssClass = "promoted-attribute-memo",
                Rows = typeInfo.HeightInLines
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            getValue = delegate { return control.Text; };
            setValue = delegate(string s) { control.Text = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoTextBoxSingleLine typeInfo)
        {
            var control = new ASPxTextBox
            {
                ID = Attribute.Name + "TextBox",
                Text = typeInfo.DefaultValueExpanded,
                CssClass = "promoted-attribute-textbox"
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            getValue = delegate { return control.Text; };
            setValue = delegate(string s) { control.Text = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoTextBoxSingleLinePassword typeInfo)
        {
            var control = new ASPxTextBox
            {
                ID = Attribute.Name + "TextBox",
                Text = typeInfo.DefaultValueExpanded,
                CssClass = "promoted-attribute-textbox",
                Password = true
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            getValue = delegate { return control.Text; };
            // Unlike the plain text box, writing adds the value as a "value" HTML attribute
            // instead of setting Text, while reading still returns Text.
            setValue = delegate(string s) { control.Attributes.Add("value", s); };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor typeInfo)
        {
            // The simple HTML editor is built as the same plain memo as the multi-line text box,
            // with the same ID suffix and style class.
            var control = new ASPxMemo
            {
                ID = Attribute.Name + "Memo",
                Text = typeInfo.DefaultValueExpanded,
                CssClass = "promoted-attribute-memo",
                Rows = typeInfo.HeightInLines
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            getValue = delegate { return control.Text; };
            setValue = delegate(string s) { control.Text = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        private void doCreateInitializeControl(AttributeStyleFieldTypeInfoNumericIntegerUpDown typeInfo)
        {
            // With no default value the spinner starts at "0"; MinValue and MaxValue from the
            // field info set its range.
            var control = new ASPxSpinEdit
            {
                ID = Attribute.Name + "SpinEdit",
                Value = typeInfo.DefaultValueExpanded ?? "0",
                MinValue = typeInfo.MinValue,
                MaxValue = typeInfo.MaxValue,
                CssClass = "promoted-attribute-spinedit"
            };
            setValidationSettings(control.ValidationSettings, typeInfo.IsRequired);
            // An empty spinner reads as null rather than an empty string.
            getValue = delegate { return control.Value == null ? null : control.Value.ToString(); };
            setValue = delegate(string s) { control.Value = s; };
            AttributeValuePlaceHolderControl.Controls.Add(control);

            control.ClientInstanceName = "pac_" + Attribute.ID;
            _clientInstanceName = control.ClientInstanceName;
        }

        #endregion Creation/Initialization Of Dynamic Controls

        /// <summary>
        /// Applies one validation look to each editor that takes input: the required flag from its
        /// type info, a localized error text, dynamic layout, text-only errors with zero spacing
        /// and padding except a 2-unit left pad on the error text, and focus moved to the field
        /// when validation fails.
        /// </summary>
        private void setValidationSettings(ValidationSettings validationSettings, bool isRequired)
        {
            validationSettings.RequiredField.IsRequired = isRequired;
            validationSettings.RequiredField.ErrorText = SafeGetLocalResourceObject("AttributeValueDynamicControl.ErrorText.RequiredField");
            validationSettings.Display = Display.Dynamic;
            validationSettings.ErrorDisplayMode = ErrorDisplayMode.Text;
            validationSettings.ErrorFrameStyle.Spacing = new Unit(0);
            validationSettings.ErrorFrameStyle.ImageSpacing = new Unit(0);
            validationSettings.ErrorFrameStyle.Paddings.Padding = new Unit(0);
            validationSettings.ErrorFrameStyle.ErrorTextPaddings.PaddingLeft = new Unit(2);
            validationSettings.SetFocusOnError = true;
        }
    }
} 
