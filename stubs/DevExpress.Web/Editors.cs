// Stand-in for the vendor's editors (DevExpress.Web), on plain HTML inputs posted with the form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Web
{
    public enum ErrorDisplayMode { ImageWithText, ImageWithTooltip, Text, None }

    public enum Display { None, Static, Dynamic }

    public class Paddings
    {
        public Unit Padding { get; set; }
        public Unit PaddingLeft { get; set; }
        public Unit PaddingRight { get; set; }
        public Unit PaddingTop { get; set; }
        public Unit PaddingBottom { get; set; }
    }

    public class ErrorFrameStyle : Style
    {
        public Unit Spacing { get; set; }
        public Unit ImageSpacing { get; set; }
        public Paddings Paddings { get; } = new Paddings();
        public Paddings ErrorTextPaddings { get; } = new Paddings();
    }

    public class RequiredFieldValidationPattern
    {
        public bool IsRequired { get; set; }
        public string ErrorText { get; set; }
    }

    /// <summary>
    /// How an editor checks its value: a required field is marked so that the browser refuses an empty value, and a
    /// button of its validation group refuses its click while the field is empty, showing the error text.
    /// </summary>
    public class ValidationSettings
    {
        /// <summary>
        /// Of these settings, this stub reads only RequiredField and ValidationGroup. Display,
        /// ErrorDisplayMode, ErrorFrameStyle, SetFocusOnError and CausesValidation are stored and
        /// ignored. DevExpress uses them to place, style and focus the error.
        /// </summary>
        public RequiredFieldValidationPattern RequiredField { get; } = new RequiredFieldValidationPattern();
        public Display Display { get; set; }
        public ErrorDisplayMode ErrorDisplayMode { get; set; }
        public ErrorFrameStyle ErrorFrameStyle { get; } = new ErrorFrameStyle();
        public bool SetFocusOnError { get; set; }
        public string ValidationGroup { get; set; }
        public bool CausesValidation { get; set; }
    }

    /// <summary>
    /// Base of the editors: a value posted with the form under the control's unique ID.
    /// </summary>
    public abstract class ASPxEdit : ASPxWebControl, IPostBackDataHandler
    {
        protected ASPxEdit() : base(HtmlTextWriterTag.Span) { }

        public bool ReadOnly
        {
            get => (bool?)ViewState[nameof(ReadOnly)] ?? false;
            set => ViewState[nameof(ReadOnly)] = value;
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ValidationSettings ValidationSettings { get; } = new ValidationSettings();

        public string NullText { get; set; }

        public bool AutoPostBack { get; set; }

        public bool IsValid { get; set; } = true;

        public event EventHandler ValueChanged;

        public event EventHandler SelectedIndexChanged;

        /// <summary>The value as it is posted and rendered.</summary>
        protected abstract string PostedText { get; set; }

        public virtual object Value
        {
            get => PostedText;
            set => PostedText = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected override string ClientType => "Edit";

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["input"] = ClientID + "_I";
            properties["readOnly"] = ReadOnly;
            properties["autoPostBack"] = AutoPostBack;
            properties["required"] = ValidationSettings.RequiredField.IsRequired;
            properties["group"] = ValidationSettings.ValidationGroup ?? string.Empty;
        }

        /// <summary>The error text of a required field, shown by the client check while the field is empty.</summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            if (ValidationSettings.RequiredField.IsRequired)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_E");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-error");
                if (IsValid)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(ValidationSettings.RequiredField.ErrorText ?? string.Empty);
                writer.RenderEndTag();
            }

            base.RenderEndTag(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (ReadOnly || !Enabled)
                return false;
            var posted = postCollection[postDataKey];
            if (posted == null || posted == PostedText)
                return false;
            PostedText = posted;
            return true;
        }

        /// <summary>
        /// Every editor raises both events here, so a text box's SelectedIndexChanged handlers also
        /// run when its text changes. In DevExpress, SelectedIndexChanged belongs to the list
        /// editors.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void AddInputAttributes(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (ReadOnly)
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            if (!Enabled || !ClientEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (ValidationSettings.RequiredField.IsRequired)
                writer.AddAttribute("required", "required");
            if (!string.IsNullOrEmpty(NullText))
                writer.AddAttribute("placeholder", NullText);
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
        }
    }

    public class ASPxTextBox : ASPxEdit
    {
        public string Text
        {
            get => (string)ViewState[nameof(Text)] ?? string.Empty;
            set => ViewState[nameof(Text)] = value;
        }

        public bool Password { get; set; }

        public int MaxLength { get; set; }

        protected override string PostedText { get => Text; set => Text = value; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, Password ? "password" : "text");
            if (!Password)
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (MaxLength > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }

    public class ASPxMemo : ASPxTextBox
    {
        public int Rows { get; set; } = 4;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, Rows.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Text);
            writer.RenderEndTag();
        }
    }

    public class ASPxSpinEdit : ASPxTextBox
    {
        public decimal Number
        {
            get => decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) ? number : 0;
            set => Text = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// MinValue, MaxValue and NumberType are stored but not applied, so a posted number outside
        /// the range or with decimals is kept as typed. The DevExpress spin editor limits the value
        /// to the range, and to whole numbers for Integer.
        /// </summary>
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public SpinEditNumberType NumberType { get; set; }

        public override object Value
        {
            get => string.IsNullOrEmpty(Text) ? null : (object)Number;
            set => Text = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public enum SpinEditNumberType { Float, Integer }

    public enum EditFormat { Date, DateTime, Time, Custom }

    public class ASPxDateEdit : ASPxTextBox
    {
        public EditFormat EditFormat { get; set; }

        /// <summary>
        /// Only DateTime changes the format and input type here, so Time and Custom fall back to a
        /// plain date input. DevExpress shows a time part or the custom edit format for them.
        /// </summary>
        protected virtual string Format => EditFormat == EditFormat.DateTime ? "yyyy-MM-ddTHH:mm" : "yyyy-MM-dd";
        protected virtual string InputType => EditFormat == EditFormat.DateTime ? "datetime-local" : "date";

        public DateTime Date
        {
            get => DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
            set => Text = value == DateTime.MinValue ? string.Empty : value.ToString(Format, CultureInfo.InvariantCulture);
        }

        public override object Value
        {
            get => string.IsNullOrEmpty(Text) ? null : (object)Date;
            set => Date = value == null ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }

    public class ASPxTimeEdit : ASPxDateEdit
    {
        protected override string Format => "HH:mm";
        protected override string InputType => "time";

        public DateTime DateTime
        {
            get => DateTime.TryParseExact(Text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time : DateTime.MinValue;
            set => Date = value;
        }
    }

    public class ASPxCheckBox : ASPxEdit
    {
        public bool Checked
        {
            get => (bool?)ViewState[nameof(Checked)] ?? false;
            set => ViewState[nameof(Checked)] = value;
        }

        public string Text { get; set; }

        protected override string PostedText { get => Checked ? "on" : string.Empty; set => Checked = value == "on"; }

        public override object Value { get => Checked; set => Checked = Convert.ToBoolean(value, CultureInfo.InvariantCulture); }

        public override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (ReadOnly || !Enabled)
                return false;
            var posted = postCollection[postDataKey] != null;
            if (posted == Checked)
                return false;
            Checked = posted;
            return true;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            if (Checked)
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (!string.IsNullOrEmpty(Text))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID + "_I");
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(Text);
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>
    /// An item of a list editor; its value is kept as it is and compared through its text form.
    /// </summary>
    [Serializable]
    public class ListEditItem
    {
        public ListEditItem() { }

        public ListEditItem(string text) : this(text, text) { }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public object Value { get; set; }
        public string ImageUrl { get; set; }
        public bool Selected { get; set; }
        public int Index { get; internal set; }

        internal string ValueText => Convert.ToString(Value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public ListEditItem Add(string text, object value)
        {
            var item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        public ListEditItem Add(string text) => Add(text, text);

        public new void Add(ListEditItem item)
        {
            item.Index = Count;
            base.Add(item);
        }

        public ListEditItem FindByValue(object value) => this.FirstOrDefault(i => i.ValueText == (Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty));

        public ListEditItem FindByText(string text) => this.FirstOrDefault(i => i.Text == text);

        public int IndexOfValue(object value) => FindByValue(value)?.Index ?? -1;
    }

    public enum ListEditSelectionMode { Single, Multiple, CheckColumn }

    /// <summary>
    /// Base of the list editors: items (also made by DataBind from DataSource with TextField/ValueField), kept in
    /// view state; the selection is posted as the selected items' indexes.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public abstract class ASPxListEdit : ASPxEdit
    {
        private ListEditItemCollection _items;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items => _items ??= new ListEditItemCollection();

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public string ImageUrlField { get; set; }
        public Type ValueType { get; set; }

        public int SelectedIndex
        {
            get => (int?)ViewState[nameof(SelectedIndex)] ?? -1;
            set
            {
                ViewState[nameof(SelectedIndex)] = value;
                for (var i = 0; i < Items.Count; i++)
                    Items[i].Selected = i == value;
            }
        }

        public ListEditItem SelectedItem
        {
            get => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            set => SelectedIndex = value == null ? -1 : Items.IndexOf(value);
        }

        public override object Value
        {
            get => SelectedItem?.Value;
            set => SelectedIndex = value == null ? -1 : Items.IndexOfValue(value);
        }

        public string Text => SelectedItem?.Text ?? string.Empty;

        protected override string PostedText
        {
            get => SelectedIndex.ToString(CultureInfo.InvariantCulture);
            set => SelectedIndex = int.TryParse(value, out var index) ? index : -1;
        }

        public override void DataBind()
        {
            base.DataBind();
            var source = DataSource as IEnumerable;
            if (source == null && !string.IsNullOrEmpty(DataSourceID) && NamingContainer?.FindControl(DataSourceID) is IDataSource dataSource)
                dataSource.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, data => source = data);
            if (source == null)
                return;
            Items.Clear();
            foreach (var item in source)
            {
                var text = string.IsNullOrEmpty(TextField) ? Convert.ToString(item, CultureInfo.CurrentCulture) : Convert.ToString(DataBinder.Eval(item, TextField), CultureInfo.CurrentCulture);
                var value = string.IsNullOrEmpty(ValueField) ? item : DataBinder.Eval(item, ValueField);
                Items.Add(new ListEditItem(text, value));
            }
        }

        /// <summary>A list bound to a data source control takes its items from it once.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (Items.Count == 0 && !string.IsNullOrEmpty(DataSourceID))
                DataBind();
            base.OnPreRender(e);
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Items.Select(i => new Triplet(i.Text, i.Value, i.ImageUrl)).ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState is Pair pair)
            {
                base.LoadViewState(pair.First);
                Items.Clear();
                foreach (Triplet item in (Triplet[])pair.Second)
                    Items.Add(new ListEditItem((string)item.First, item.Second) { ImageUrl = (string)item.Third });
                var index = SelectedIndex;
                if (index >= 0 && index < Items.Count)
                    Items[index].Selected = true;
            }
            else
            {
                base.LoadViewState(savedState);
            }
        }

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            base.AddClientProperties(properties);
            properties["values"] = Items.Select(i => i.ValueText).ToArray();
        }

        protected void RenderSelect(HtmlTextWriter writer, bool multiple, int size)
        {
            AddInputAttributes(writer);
            if (multiple)
                writer.AddAttribute(HtmlTextWriterAttribute.Multiple, "multiple");
            if (size > 1)
                writer.AddAttribute(HtmlTextWriterAttribute.Size, size.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            // The list holds only its items; while none is chosen, the box shows the null text (an option that the list
            // does not offer), and posts no selection.
            if (!multiple && !Items.Any(i => i.Selected))
                writer.Write("<option value=\"-1\" selected=\"selected\" hidden=\"hidden\">" + System.Web.HttpUtility.HtmlEncode(NullText ?? string.Empty) + "</option>");
            foreach (var item in Items)
                writer.Write("<option value=\"" + item.Index.ToString(CultureInfo.InvariantCulture) + "\"" + (item.Selected ? " selected=\"selected\"" : string.Empty) + ">" + System.Web.HttpUtility.HtmlEncode(item.Text ?? string.Empty) + "</option>");

            writer.RenderEndTag();
        }
    }

    public class ASPxComboBox : ASPxListEdit
    {
        /// <summary>
        /// DropDownStyle and EnableCallbackMode have no effect in this stub, because the box is
        /// always a select of fixed items. DropDown therefore cannot take typed text as it can in
        /// DevExpress, and items are never loaded on demand by callback.
        /// </summary>
        public DropDownStyle DropDownStyle { get; set; }

        public bool EnableCallbackMode { get; set; }

        protected override string ClientType => "ListEdit";

        protected override void RenderContents(HtmlTextWriter writer) => RenderSelect(writer, false, 0);
    }

    public enum DropDownStyle { DropDown, DropDownList }

    /// <summary>
    /// A list of items; its callback (the client object's PerformCallback) lets the server fill the items again and
    /// answers with them.
    /// </summary>
    public class ASPxListBox : ASPxListEdit, ICallbackEventHandler
    {
        private string _callbackResult;

        public event CallbackEventHandlerBase Callback;

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                Callback?.Invoke(this, new CallbackEventArgsBase(eventArgument));
                _callbackResult = WrapCallbackResult(new Dictionary<string, object> { ["texts"] = Items.Select(i => i.Text).ToArray(), ["values"] = Items.Select(i => i.ValueText).ToArray() });
            }
            catch (Exception exception)
            {
                _callbackResult = HandleCallbackError(exception);
            }
        }

        string ICallbackEventHandler.GetCallbackResult() => _callbackResult;

        /// <summary>
        /// CheckColumn renders like Multiple, as a multi-select list without check boxes.
        /// DevExpress shows a check box beside each item.
        /// </summary>
        public ListEditSelectionMode SelectionMode { get; set; }

        public int Rows { get; set; } = 6;

        protected override string ClientType => "ListEdit";

        public IEnumerable<ListEditItem> SelectedItems => Items.Where(i => i.Selected);

        public void SelectAll()
        {
            foreach (var item in Items)
                item.Selected = true;
        }

        public IEnumerable<object> SelectedValues => SelectedItems.Select(i => i.Value);

        /// <summary>
        /// In Multiple and CheckColumn modes this returns true on every postback, so ValueChanged
        /// and SelectedIndexChanged fire even when the selection is unchanged. DevExpress raises
        /// SelectedIndexChanged only on a change.
        /// </summary>
        public override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (SelectionMode == ListEditSelectionMode.Single)
                return base.LoadPostData(postDataKey, postCollection);
            if (ReadOnly || !Enabled)
                return false;
            var selected = new HashSet<string>(postCollection.GetValues(postDataKey) ?? new string[0]);
            foreach (var item in Items)
                item.Selected = selected.Contains(item.Index.ToString(CultureInfo.InvariantCulture));
            ViewState["Selected"] = Items.Where(i => i.Selected).Select(i => i.Index).ToArray();
            return true;
        }

        protected override void RenderContents(HtmlTextWriter writer) => RenderSelect(writer, SelectionMode != ListEditSelectionMode.Single, Rows);
    }

    /// <summary>
    /// A text box whose drop-down window holds the template's controls.
    /// </summary>
    public class ASPxDropDownEdit : ASPxTextBox
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(ASPxDropDownEdit))]
        public ITemplate DropDownWindowTemplate { get; set; }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            DropDownWindowTemplate?.InstantiateIn(this);
        }

        /// <summary>
        /// The template's controls are always rendered in a plain div after the input, with no
        /// drop-down button or popup. DevExpress keeps the template in a drop-down window that the
        /// editor's button opens.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-dropdown");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderChildren(writer);
            writer.RenderEndTag();
        }
    }

    public class ASPxButton : ASPxWebControl, IPostBackEventHandler, IButtonControl
    {
        public ASPxButton() : base(HtmlTextWriterTag.Button) { }

        public string Text
        {
            get => (string)ViewState[nameof(Text)] ?? string.Empty;
            set => ViewState[nameof(Text)] = value;
        }

        public bool AutoPostBack { get; set; } = true;
        /// <summary>
        /// UseSubmitBehavior and PostBackUrl are ignored here: AutoPostBack alone picks a submit
        /// button, and the form always posts back to its own page. DevExpress posts a button that
        /// has a PostBackUrl to that page.
        /// </summary>
        public bool UseSubmitBehavior { get; set; } = true;
        public bool CausesValidation { get; set; } = true;
        public string ValidationGroup { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public string PostBackUrl { get; set; }
        public string ImageUrl { get; set; }

        public event EventHandler Click;
        public event CommandEventHandler Command;

        protected override string ClientType => "Button";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, AutoPostBack ? "submit" : "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "1");
            if (!Enabled || !ClientEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }

        protected override void RenderContents(HtmlTextWriter writer) => writer.WriteEncodedText(Text);

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["validate"] = CausesValidation;
            properties["group"] = ValidationGroup ?? string.Empty;
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation)
                Page?.Validate(ValidationGroup);
            Click?.Invoke(this, EventArgs.Empty);
            Command?.Invoke(this, new CommandEventArgs(CommandName, CommandArgument));
        }
    }

    public class ASPxLabel : ASPxWebControl
    {
        public ASPxLabel() : base(HtmlTextWriterTag.Span) { }

        public string Text
        {
            get => (string)ViewState[nameof(Text)] ?? string.Empty;
            set => ViewState[nameof(Text)] = value;
        }

        public bool EncodeHtml { get; set; } = true;
        /// <summary>
        /// AssociatedControlID is ignored, so the label stays a span with no for attribute.
        /// DevExpress renders a label element linked to that control.
        /// </summary>
        public string AssociatedControlID { get; set; }

        protected override string ClientType => "Label";

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (EncodeHtml)
                writer.WriteEncodedText(Text);
            else
                writer.Write(Text);
        }
    }

    public class ASPxHyperLink : ASPxWebControl
    {
        public ASPxHyperLink() : base(HtmlTextWriterTag.A) { }

        public string Text
        {
            get => (string)ViewState[nameof(Text)] ?? string.Empty;
            set => ViewState[nameof(Text)] = value;
        }

        public string NavigateUrl
        {
            get => (string)ViewState[nameof(NavigateUrl)] ?? string.Empty;
            set => ViewState[nameof(NavigateUrl)] = value;
        }

        public string Target { get; set; }
        public string ImageUrl { get; set; }
        public bool EncodeHtml { get; set; } = true;

        protected override string ClientType => "HyperLink";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(NavigateUrl) && Enabled && ClientEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(NavigateUrl));
            if (!string.IsNullOrEmpty(Target))
                writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, Text);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            else if (EncodeHtml)
            {
                writer.WriteEncodedText(Text);
            }
            else
            {
                writer.Write(Text);
            }
        }
    }

    public class ASPxImage : ASPxWebControl
    {
        public ASPxImage() : base(HtmlTextWriterTag.Img) { }

        public string ImageUrl
        {
            get => (string)ViewState[nameof(ImageUrl)] ?? string.Empty;
            set => ViewState[nameof(ImageUrl)] = value;
        }

        public string AlternateText { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(ImageUrl))
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ImageUrl));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, AlternateText ?? string.Empty);
        }
    }
}
