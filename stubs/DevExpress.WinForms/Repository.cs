// Stand-in for the vendor's editor settings objects ("Properties"); editors and grid columns read them.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.Utils
{
	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = "";
		public string GetDisplayText(object value) =>
			value == null ? "" : string.IsNullOrEmpty(FormatString) ? value.ToString() :
			FormatString.Contains("{0") ? string.Format(FormatString, value) :
			value is IFormattable formattable ? formattable.ToString(FormatString, null) : value.ToString();
	}
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>The settings of an editor; raises Changed so the editor shows them.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		int inits;
		bool readOnly, autoHeight = true;
		string nullValuePrompt;
		public RepositoryItem()
		{
			foreach (AppearanceObject appearance in new[] { Appearance, AppearanceReadOnly, AppearanceDisabled, AppearanceFocused, AppearanceDropDown })
				appearance.Changed += (_, _) => OnChanged();
		}
		internal BaseEdit OwnerEdit { get; set; }
		public event EventHandler Changed;
		public event EventHandler PropertiesChanged;
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		protected void OnChanged() { if (inits == 0) { Changed?.Invoke(this, EventArgs.Empty); PropertiesChanged?.Invoke(this, EventArgs.Empty); } }
		internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
		internal void RaiseEditValueChanging(object sender, ChangingEventArgs e) => EditValueChanging?.Invoke(sender, e);
		public void BeginInit() => inits++;
		public void EndInit() { if (--inits <= 0) { inits = 0; OnChanged(); } }
		public void BeginUpdate() => BeginInit();
		public void EndUpdate() => EndInit();
		public string AccessibleName { get; set; }
		public string AccessibleDescription { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
		public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
		public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
		public AppearanceObject AppearanceDropDown { get; } = new AppearanceObject();
		public bool ReadOnly { get => readOnly; set { readOnly = value; OnChanged(); } }
		public bool AutoHeight { get => autoHeight; set { autoHeight = value; OnChanged(); } }
		public bool AllowFocused { get; set; } = true;
		public BorderStyles BorderStyle { get; set; }
		public string NullValuePrompt { get => nullValuePrompt; set { nullValuePrompt = value; OnChanged(); } }
		public bool NullValuePromptShowForEmptyValue { get; set; }
		public ShowNullValuePromptOptions ShowNullValuePrompt { get; set; }
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public object Tag { get; set; }
		public string Name { get; set; }
		public virtual string GetDisplayText(object value) => DisplayFormat.GetDisplayText(value);
		/// <summary>Marks settings; the stand-in keeps no flags.</summary>
		public void SetFlags(params object[] flags) { }
	}

	public class RepositoryItemMaskSettings
	{
		readonly MaskProperties mask;
		internal RepositoryItemMaskSettings(MaskProperties mask) { this.mask = mask; }
		/// <summary>
		/// Only the "mask" name is kept, and it goes into Mask.EditMask. Any other setting name is
		/// ignored in this stub, unlike DevExpress, where Set takes the other mask settings by name
		/// as well.
		/// </summary>
		public void Set(string name, object value) { if (name == "mask") mask.EditMask = value?.ToString() ?? ""; }
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		int maxLength; char passwordChar; bool useSystemPasswordChar; CharacterCasing casing;
		public RepositoryItemTextEdit() { MaskSettings = new RepositoryItemMaskSettings(Mask); }
		public MaskProperties Mask { get; } = new MaskProperties();
		public RepositoryItemMaskSettings MaskSettings { get; }
		public int MaxLength { get => maxLength; set { maxLength = value; OnChanged(); } }
		public char PasswordChar { get => passwordChar; set { passwordChar = value; OnChanged(); } }
		public bool UseSystemPasswordChar { get => useSystemPasswordChar; set { useSystemPasswordChar = value; OnChanged(); } }
		public CharacterCasing CharacterCasing { get => casing; set { casing = value; OnChanged(); } }
		public bool HideSelection { get; set; } = true;
		public bool AutoComplete { get; set; }

		/// <summary>Keeps a regular-expression mask: characters that break it are refused.</summary>
		internal void ApplyMask(TextBox box)
		{
			box.KeyPress -= RefuseMaskBreakers;
			// Only a RegEx mask with a non-empty EditMask is checked. Other mask types accept any
			// key in this stub, unlike DevExpress, which enforces each mask type as the user
			// types.
			if (Mask.MaskType is MaskType.RegEx && !string.IsNullOrEmpty(Mask.EditMask)) box.KeyPress += RefuseMaskBreakers;
		}
		void RefuseMaskBreakers(object sender, KeyPressEventArgs e)
		{
			if (char.IsControl(e.KeyChar)) return;
			var box = (TextBox)sender;
			string next = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.KeyChar.ToString());
			// A prefix of a valid value is allowed while typing: the character must fit some value of the mask.
			var element = new System.Text.RegularExpressions.Regex("^(" + Mask.EditMask + ")$");
			// A key passes only if the new text matches as it stands, or would match after one
			// more 0 or a. DevExpress, by contrast, accepts any incomplete value of a RegEx mask.
			// For example, with mask \d{3} and an empty box, typing 1 gives "1", "10" and "1a";
			// none of these match, so the key is refused.
			if (!element.IsMatch(next) && !element.IsMatch(next + "0") && !element.IsMatch(next + "a"))
			{
				e.Handled = true;
				if (Mask.BeepOnError) System.Media.SystemSounds.Beep.Play();
			}
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		TextEditStyles textEditStyle;
		public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton()); }
		public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
		public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnChanged(); } }
		public int ActionButtonIndex { get; set; }
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
		internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) => ButtonPressed?.Invoke(sender, e);
	}

	public class RepositoryItemPopupBase : RepositoryItemButtonEdit
	{
		public int PopupFormWidth { get; set; }
		/// <summary>
		/// Nothing in this stub raises CloseUp, unlike DevExpress, which raises it as the popup
		/// closes.
		/// </summary>
		public event CloseUpEventHandler CloseUp;
	}

	public class RepositoryItemComboBox : RepositoryItemPopupBase
	{
		int dropDownRows = 7;
		/// <summary>
		/// Clearing Buttons leaves this combo box with no drop-down button in this stub, unlike
		/// DevExpress, whose combo box has one by default.
		/// </summary>
		public RepositoryItemComboBox() { Buttons.Clear(); Items.CollectionChanged += (_, _) => OnChanged(); }
		public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
		public int DropDownRows { get => dropDownRows; set { dropDownRows = value; OnChanged(); } }
		public bool Sorted { get; set; }
		/// <summary>
		/// SelectedIndexChanged and QueryPopUp are never raised in this stub, unlike DevExpress,
		/// which raises them when the selection changes and before the list opens.
		/// </summary>
		public event EventHandler SelectedIndexChanged;
		public event CancelEventHandler QueryPopUp;
		public object SmallImages { get; set; }
		public override string GetDisplayText(object value) => value is ComboBoxItem item ? item.ToString() : base.GetDisplayText(value);
	}

	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
	{
		public RepositoryItemCheckedComboBoxEdit() { Buttons.Clear(); }
		/// <summary>The flags enum whose members are the items; the edit value is then that enum's value.</summary>
		public Type FlagsType { get; private set; }
		public void SetFlags(Type enumType)
		{
			FlagsType = enumType;
			Items.Clear();
			foreach (object value in Enum.GetValues(enumType)) Items.Add(value, CheckState.Unchecked);
		}
		public CheckedComboBoxItemCollection Items { get; } = new CheckedComboBoxItemCollection();
		public char SeparatorChar { get; set; } = ',';
		public int DropDownRows { get; set; } = 7;
		public bool SelectAllItemVisible { get; set; } = true;
		public object DataSource { get; set; }
		public string DisplayMember { get; set; }
		public string ValueMember { get; set; }
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
		bool wordWrap = true, acceptsReturn = true, acceptsTab;
		ScrollBars scrollBars = ScrollBars.Vertical;
		public bool WordWrap { get => wordWrap; set { wordWrap = value; OnChanged(); } }
		public bool AcceptsReturn { get => acceptsReturn; set { acceptsReturn = value; OnChanged(); } }
		public bool AcceptsTab { get => acceptsTab; set { acceptsTab = value; OnChanged(); } }
		public ScrollBars ScrollBars { get => scrollBars; set { scrollBars = value; OnChanged(); } }
		/// <summary>Raised before the editor's context menu opens, to change its items.</summary>
		public event BeforeShowMenuEventHandler BeforeShowMenu;
		internal void RaiseBeforeShowMenu(object sender, BeforeShowMenuEventArgs e) => BeforeShowMenu?.Invoke(sender, e);
	}

	public class CheckBoxOptions
	{
		public CheckBoxStyle Style { get; set; }
		public Size SvgImageSize { get; set; }
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		string caption; CheckStyles checkStyle; int radioGroupIndex = -1; HorzAlignment glyphAlignment;
		public string Caption { get => caption; set { caption = value; OnChanged(); } }
		public CheckStyles CheckStyle { get => checkStyle; set { checkStyle = value; OnChanged(); } }
		public int RadioGroupIndex { get => radioGroupIndex; set { radioGroupIndex = value; OnChanged(); } }
		public HorzAlignment GlyphAlignment { get => glyphAlignment; set { glyphAlignment = value; OnChanged(); } }
		public VertAlignment GlyphVerticalAlignment { get; set; }
		public bool AutoWidth { get; set; }
		public bool AllowGrayed { get; set; }
		public string DisplayValueChecked { get; set; }
		public string DisplayValueUnchecked { get; set; }
		public string DisplayValueGrayed { get; set; }
		public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
		public CheckEditImageOptions ImageOptions { get; } = new CheckEditImageOptions();
		/// <summary>
		/// This event is never raised in this stub, whereas DevExpress raises it when the check
		/// state changes.
		/// </summary>
		public event EventHandler CheckedChanged;
		public override string GetDisplayText(object value) => value is true ? DisplayValueChecked ?? "" : value is false ? DisplayValueUnchecked ?? "" : DisplayValueGrayed ?? "";
	}

	public class RepositoryItemDateEdit : RepositoryItemPopupBase
	{
		public RepositoryItemDateEdit() { Buttons.Clear(); Buttons.Add(new EditorButton(ButtonPredefines.Combo)); DisplayFormat.FormatType = FormatType.DateTime; DisplayFormat.FormatString = "d"; }
		public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
		public DateTime MinValue { get; set; }
		public DateTime MaxValue { get; set; }
	}

	public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { }
	public class RepositoryItemTimeSpanEdit : RepositoryItemButtonEdit
	{
		public DateTime TouchUIMinValue { get; set; }
		public DateTime TouchUIMaxValue { get; set; }
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		decimal minValue, maxValue, increment = 1; bool isFloatValue = true;
		public decimal MinValue { get => minValue; set { minValue = value; OnChanged(); } }
		public decimal MaxValue { get => maxValue; set { maxValue = value; OnChanged(); } }
		public decimal Increment { get => increment; set { increment = value; OnChanged(); } }
		public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnChanged(); } }
		public event EventHandler ValueChanged;
		internal void RaiseValueChanged(object sender) => ValueChanged?.Invoke(sender, EventArgs.Empty);
	}

	public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
	{
		public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
		public string Caption { get; set; }
		public bool SingleClick { get; set; }
		public event OpenLinkEventHandler OpenLink;
		internal void RaiseOpenLink(object sender, OpenLinkEventArgs e) => OpenLink?.Invoke(sender, e);
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		PictureSizeMode sizeMode;
		public PictureSizeMode SizeMode { get => sizeMode; set { sizeMode = value; OnChanged(); } }
		public bool ShowMenu { get; set; }
	}

	public class RepositoryItemMarqueeProgressBar : RepositoryItem
	{
		bool stopped;
		public bool Stopped { get => stopped; set { stopped = value; OnChanged(); } }
		public int MarqueeAnimationSpeed { get; set; }
	}

	public class RepositoryItemRichTextEdit : RepositoryItem
	{
		public XtraRichEdit.DocumentFormat DocumentFormat { get; set; }
		public bool ShowCaretInReadOnly { get; set; }
	}

	public class RepositoryItemCollection : List<RepositoryItem> { }
}
