#region Using Directives

using System;
using System.Globalization;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.WebMain.Code.Base;
using Ralvenor.VoyagerLibrary.Core.Common;

#endregion

namespace SybeNix.WebMain.UI.Bugtracker
{
public class BugTrackerDynamicItemControl : SybeNixUserControlBase
{
    private ConfigureBugEnteringFieldInfo _info;
    protected HtmlTableCell NameColumn;
    protected ASPxLabel NameControl;
    protected HtmlTableCell ValueColumn;
    protected System.Web.UI.WebControls.PlaceHolder ValuePlaceHolderControl;
    /// <summary>
    /// Each builder rebinds these six accessors to its own control, so callers read and write the
    /// value, symbolic name and field type without knowing which input type was created.
    /// </summary>
    private event SetValueDelegate setValue;
    private event GetValueDelegate getValue;
    private event SetSymbolicNameDelegate setSymbolicName;
    private event GetSymbolicNameDelegate getSymbolicName;
    private event SetFieldTypeDelegate setFieldType;
    private event GetFieldTypeDelegate getFieldType;

    protected void Page_Load(object sender, EventArgs e)
    {
        initialize();
    }

    public void initialize()
    {
        checkCreateInitControl();
    }

    public ConfigureBugEnteringFieldInfo Info
    {
        get { return _info; }
        set
        {
            _info = value;
            checkCreateInitControl();
        }
    }

    public bool IsReadOnly
    {
        get { return Info != null && Info.IsReadOnly; }
    }

    public string Value
    {
        // The getter does not build on demand; it relies on Info having been set or Page_Load
        // having run first.
        get { return getValue(); }
        set
        {
            // The setter builds the input on demand when no accessor is wired yet; if Info is
            // still null the build is skipped and setValue is still null, so the call below
            // throws.
            if (setValue == null)
            {
                checkCreateInitControl();
            }
            setValue(value);
        }
    }

    public string SymbolicName
    {
        get { return getSymbolicName(); }
        set
        {
            if (setSymbolicName == null)
            {
                checkCreateInitControl();
            }
            setSymbolicName(value);
        }
    }

    public FieldType FieldType
    {
        get { return getFieldType(); }
        set
        {
            if (setFieldType == null)
            {
                checkCreateInitControl();
            }
            setFieldType(value);
        }
    }

    #region Private Methods

    private void checkCreateInitControl()
    {
        // The child count is the "already built" flag: the first call with a non-null Info builds
        // exactly one input, and later calls (Page_Load, Info setter, property setters) do
        // nothing, so changing Info after the input exists neither rebuilds it nor updates the
        // label.
        if (ValuePlaceHolderControl.Controls.Count == 0)
        {
            // Without Info there is nothing to build; the accessors stay null, so reading Value,
            // SymbolicName or FieldType before Info is set throws a NullReferenceException.
            if (Info == null)
            {
                return;
            }

            NameControl.Text = Info.Name ?? string.Empty;
            switch (Info.FieldType)
            {
                // Boolean and Date have no dedicated input and are edited as free text through the
                // same text builder.
                case FieldType.Boolean:
                    doCreateInitializeTextControl();
                    break;
                // The summary and description are entered as text, which the dialog's store reads.
                case FieldType.Summary:
                case FieldType.Description:
                case FieldType.Text:
                    doCreateInitializeTextControl();
                    break;
                case FieldType.Date:
                    doCreateInitializeTextControl();
                    break;
                case FieldType.MultiSelect:
                    doCreateInitializeMultiSelectDropDownList();
                    break;
                case FieldType.List:
                    doCreateInitializeDropDownListControl();
                    break;
                case FieldType.Integer:
                    doCreateInitializeIntergerControl();
                    break;
                case FieldType.DateTime:
                    doCreateInitializeDateTimeControl();
                    break;
                case FieldType.Attachments:
                    doCreateInitializeAttachmentsControl();
                    break;
                default:
                    doCreateInitializeDummyControl();
                    break;
            }
        }
    }

    /// <summary>
    /// Attachments are routed here but rendered like an unsupported field, showing the
    /// not-supported notice.
    /// </summary>
    private void doCreateInitializeAttachmentsControl()
    {
        doCreateInitializeDummyControl();
    }

    private void doCreateInitializeTextControl()
    {
        // HeightInLines picks the input: a value above 1 gives a memo with that many rows, 1 or
        // less gives a single-line text box.
        if (Info.HeightInLines > 1)
        {
            doCreateInitializeMultiLineTextControl();
        }
        else
        {
            doCreateInitializeSingleLineTextControl();
        }
    }

    private void doCreateInitializeSingleLineTextControl()
    {
        var textBoxControl = new ASPxTextBox
                                 {
                                     ID = Info.Name + "TextBox",
                                     AutoPostBack = false,
                                     ReadOnly = IsReadOnly,
                                     Visible = Info.IsVisible,
                                     Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                                 };

        NameColumn.Align = "Left";
        setValidationSettings(textBoxControl.ValidationSettings, Info.InputRequired);
        // SymbolicName and FieldType live in JSProperties so they also reach the client-side
        // object; the "cp" prefix keeps them as custom client properties.
        getSymbolicName = () => ConvertHelper.ToString(textBoxControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { textBoxControl.JSProperties["cpSymbolicName"] = s; };
        // The direct cast throws if FieldType was never set, because the property is then absent
        // and null cannot be unboxed to an enum.
        getFieldType = () => ((FieldType)textBoxControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { textBoxControl.JSProperties["cpFieldType"] = s; };
        getValue = () => textBoxControl.Text;
        setValue = (s) => { textBoxControl.Text = s; };
        ValuePlaceHolderControl.Controls.Add(textBoxControl);
    }

    /// <summary>
    /// Fallback for unsupported types: a label showing a localized notice. It gets no read-only or
    /// validation settings, and setValue overwrites the notice text.
    /// </summary>
    private void doCreateInitializeDummyControl()
    {
        var labelControl = new ASPxLabel
                               {
                                   ID = Info.Name + "Label",
                                   Visible = Info.IsVisible,
                                   Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                               };

        NameColumn.Align = "Left";

        getSymbolicName = () => ConvertHelper.ToString(labelControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { labelControl.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)labelControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { labelControl.JSProperties["cpFieldType"] = s; };
        getValue = () => labelControl.Text;
        setValue = (s) => { labelControl.Text = s; };
        labelControl.Text = SafeGetLocalResourceObject("ErrorText.NotSupportedField");
        ValuePlaceHolderControl.Controls.Add(labelControl);
    }

    private void doCreateInitializeMultiLineTextControl()
    {
        var memoControl = new ASPxMemo
                              {
                                  ID = Info.Name + "Memo",
                                  ReadOnly = IsReadOnly,
                                  Rows = Info.HeightInLines,
                                  Visible = Info.IsVisible,
                                  Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                              };

        NameColumn.Align = "Left";
        // A multi-line memo is taller than the label, so the name cell is top-aligned to sit
        // beside its first row.
        NameColumn.VAlign = "Top";
        setValidationSettings(memoControl.ValidationSettings, Info.InputRequired);
        getSymbolicName = () => ConvertHelper.ToString(memoControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { memoControl.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)memoControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { memoControl.JSProperties["cpFieldType"] = s; };
        getValue = () => memoControl.Text;
        setValue = (s) => { memoControl.Text = s; };
        ValuePlaceHolderControl.Controls.Add(memoControl);
    }

    private void doCreateInitializeDateTimeControl()
    {
        var dateTimeControl = new ASPxTimeEdit
                                  {
                                      ID = Info.Name + "TimeEdit",
                                      ReadOnly = IsReadOnly,
                                      EditFormat = EditFormat.DateTime,
                                      Visible = Info.IsVisible,
                                      Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                                  };

        NameColumn.Align = "Left";
        setValidationSettings(dateTimeControl.ValidationSettings, Info.InputRequired);
        getSymbolicName = () => ConvertHelper.ToString(dateTimeControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { dateTimeControl.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)dateTimeControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { dateTimeControl.JSProperties["cpFieldType"] = s; };
        // The invariant culture keeps the stored text independent of the user's locale, so it can
        // be parsed back regardless of who reads it.
        getValue = () => dateTimeControl.DateTime.ToString(CultureInfo.InvariantCulture);
        // Text that cannot be converted falls back to the current server time rather than leaving
        // the editor empty.
        setValue = (s) => { dateTimeControl.DateTime = ConvertHelper.ToDateTime(s, DateTime.Now); };
        ValuePlaceHolderControl.Controls.Add(dateTimeControl);
    }

    private void doCreateInitializeDropDownListControl()
    {
        var comboBoxControl = new ASPxComboBox
                                  {
                                      ID = Info.Name + "ComboBox",
                                      ReadOnly = IsReadOnly,
                                      DropDownStyle = DropDownStyle.DropDown,
                                      Visible = Info.IsVisible,
                                      Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                                  };
        comboBoxControl.DataBind();
        // A null ListValues leaves the combo box empty instead of failing.
        if (Info.ListValues != null)
        {
            foreach (var listValue in Info.ListValues)
            {
                comboBoxControl.Items.Add(listValue);
            }
        }

        NameColumn.Align = "Left";
        getSymbolicName = () => ConvertHelper.ToString(comboBoxControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { comboBoxControl.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)comboBoxControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { comboBoxControl.JSProperties["cpFieldType"] = s; };
        getValue = () => ConvertHelper.ToString(comboBoxControl.Value);
        setValue = (s) => { comboBoxControl.Value = s; };
        ValuePlaceHolderControl.Controls.Add(comboBoxControl);
    }

    private void doCreateInitializeMultiSelectDropDownList()
    {
        // The multi-select is a user control, so it must be created through LoadControl from its
        // .ascx path; constructing the class directly would skip its markup and child controls.
        var multiSelectDropDownList =
            (BugtrackerMultiSelectDropDownListControl)
            Page.LoadControl("~/UI/Bugtracker/MultiSelectDropDownListControl.ascx");
        multiSelectDropDownList.ID = Info.Name + "MultiSelectDropDownList";
        multiSelectDropDownList.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
        // This path sets no ReadOnly, Visible or validation, unlike the other inputs, so
        // IsReadOnly, IsVisible and InputRequired do not affect multi-select fields.
        multiSelectDropDownList.DataSource = Info.ListValues;

        NameColumn.Align = "Left";
        getSymbolicName = () => ConvertHelper.ToString(multiSelectDropDownList.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { multiSelectDropDownList.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)multiSelectDropDownList.JSProperties["cpFieldType"]);
        setFieldType = (s) => { multiSelectDropDownList.JSProperties["cpFieldType"] = s; };
        getValue = () => ConvertHelper.ToString(multiSelectDropDownList.Value);
        setValue = (s) => { multiSelectDropDownList.Value = s; };
        ValuePlaceHolderControl.Controls.Add(multiSelectDropDownList);
    }

    private void doCreateInitializeIntergerControl()
    {
        var spinEditControl = new ASPxSpinEdit
                                   {
                                       ID = Info.Name + "TextBox",
                                       ReadOnly = IsReadOnly,
                                       NumberType = SpinEditNumberType.Integer,
                                       Visible = Info.IsVisible,
                                       Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
                                   };
        NameColumn.Align = "Left";
        setValidationSettings(spinEditControl.ValidationSettings, Info.InputRequired);
        getSymbolicName = () => ConvertHelper.ToString(spinEditControl.JSProperties["cpSymbolicName"]);
        setSymbolicName = (s) => { spinEditControl.JSProperties["cpSymbolicName"] = s; };
        getFieldType = () => ((FieldType)spinEditControl.JSProperties["cpFieldType"]);
        setFieldType = (s) => { spinEditControl.JSProperties["cpFieldType"] = s; };
        // An empty Number is reported as an empty string, so a blank field reads back as "" rather
        // than a zero.
        getValue = () => ConvertHelper.ToString(spinEditControl.Number, string.Empty);
        setValue = (s) => { spinEditControl.Number = ConvertHelper.ToInt32(s); };
        ValuePlaceHolderControl.Controls.Add(spinEditControl);
    }

    private void setValidationSettings(ValidationSettings validationSettings, bool isRequired)
    {
        // All inputs share one validation group, so validating "BugTrackerDialog" checks every
        // required field across the rows of the dialog together.
        validationSettings.ValidationGroup = "BugTrackerDialog";
        validationSettings.RequiredField.IsRequired = isRequired;
        validationSettings.RequiredField.ErrorText = SafeGetLocalResourceObject("ErrorText.RequiredField");
        // Dynamic display takes up no space until an error shows, and zero spacing and padding
        // keep the message tight to the input in the row.
        validationSettings.Display = Display.Dynamic;
        validationSettings.ErrorDisplayMode = ErrorDisplayMode.Text;
        validationSettings.ErrorFrameStyle.Spacing = 0;
        validationSettings.ErrorFrameStyle.ImageSpacing = 0;
        validationSettings.ErrorFrameStyle.Paddings.Padding = 0;
        validationSettings.ErrorFrameStyle.ErrorTextPaddings.PaddingLeft = 2;
        // On a failed check, focus moves to the first invalid input so the user lands on the field
        // to fill in.
        validationSettings.SetFocusOnError = true;
    }

    #endregion

    #region Nested type: GetFieldTypeDelegate

    private delegate FieldType GetFieldTypeDelegate();

    #endregion

    #region Nested type: GetSymbolicNameDelegate

    private delegate string GetSymbolicNameDelegate();

    #endregion

    #region Nested type: GetValueDelegate

    private delegate string GetValueDelegate();

    #endregion

    #region Nested type: SetFieldTypeDelegate

    private delegate void SetFieldTypeDelegate(FieldType type);

    #endregion

    #region Nested type: SetSymbolicNameDelegate

    private delegate void SetSymbolicNameDelegate(string name);

    #endregion

    #region Nested type: SetValueDelegate

    private delegate void SetValueDelegate(string value);

    #endregion
}
}
