/*
 * Lets the user pick one variant of a test case from a combo box, and offers a drop-down menu to
 * mark the selected variant as primary, open the variant list editor, or apply a preset that
 * creates variants. Initialize builds one wrapper item per variant, and PublishVariantItems swaps
 * them into the combo box while combo events are suppressed, then raises SelectedIndexChanged.
 * User selections go through variantsComboBox_SelectedIndexChanged, which raises
 * SelectedIndexChanging first and rolls the selection back if a handler throws. Data changes run
 * through PerformMutation so a host can wrap them, and afterwards refillList reloads the items
 * while keeping the selection by ID. Layout code places the label, combo box and menu button in a
 * one-row table and recomputes sizes on resize, DPI change and label changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestCasesQuick;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants;

public class TestCaseVariantsSelectControl : ExtendedUserControlBase
{
	private bool _allowEdit;
	private bool _allowPreset;
	/// <summary>
	/// Set while the control itself rewrites the items or the selection, so
	/// variantsComboBox_SelectedIndexChanged returns early and no Changing or Changed events fire
	/// for those internal changes.
	/// </summary>
	private bool _ignoreSelectedIndexChanged;
	/// <summary>
	/// True only while SelectedIndexChanging handlers run. During that window
	/// SelectedTestCaseVariant reports the old variant and rejects assignment.
	/// </summary>
	private bool _isChangingEvent;
	/// <summary>
	/// True for the duration of Initialize; a combo selection change handled meanwhile skips
	/// SelectedIndexChanging.
	/// </summary>
	private bool _isInitializing;
	/// <summary>
	/// Last variant announced through SelectedIndexChanged. The getter returns it during the
	/// changing event, and it is restored when a handler throws.
	/// </summary>
	private TestCaseVariant? _previousSelectedVariant;
	/// <summary>
	/// Guards buttonPrimaryVariant_CheckedChanged against the Checked writes made by
	/// popupMenu_BeforePopup.
	/// </summary>
	private bool _updatingPrimaryMenu;
	/// <summary>
	/// Cache for PrimaryTestCaseVariant; cleared on every publish of the item list and set directly
	/// when the user marks a primary.
	/// </summary>
	private TestCaseVariant? _primaryTestCaseVariant;
	private TestCase? _testCase;
	private IContainer? components;
	private TablePanel? variantSelectionTablePanel;
	/// <summary>
	/// Bar items built for the preset submenu, kept so they can be disposed before the submenu is
	/// rebuilt on its next opening.
	/// </summary>
	private readonly List<BarItem> _generatedPresetItems = new List<BarItem>();
	/// <summary>
	/// Form whose FormClosing was subscribed in Load, kept so Dispose can unsubscribe.
	/// </summary>
	private Form? _closingForm;

	/// <summary>
	/// Receives each data-changing action (primary switch, preset application) and is expected to
	/// invoke it; when null, PerformMutation runs the action directly. The same handler is handed
	/// to the variant list editor.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Action<Action>? MutationHandler { get; set; }

	private void PerformMutation(Action action)
	{
		if (MutationHandler != null)
		{
			MutationHandler(action);
		}
		else
		{
			action();
		}
	}

	/// <summary>
	/// InitializeComponent must run first, because InitializeVariantSelectionLayout moves the
	/// controls it creates into the table panel.
	/// </summary>
	public TestCaseVariantsSelectControl()
	{
		InitializeComponent();
		InitializeVariantSelectionLayout();
	}

	/// <summary>
	/// Both setters call UpdateUI, so the Enabled state of the menu items follows immediately.
	/// </summary>
	public bool AllowPreset
	{
		get => _allowPreset;
		set
		{
			_allowPreset = value;
			UpdateUI();
		}
	}

	public bool AllowEdit
	{
		get => _allowEdit;
		set
		{
			_allowEdit = value;
			UpdateUI();
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public TestCaseVariant? SelectedTestCaseVariant
	{
		// During SelectedIndexChanging this returns the variant selected before the change, so
		// handlers see the old value even though the combo box already shows the new one. It
		// returns null in design mode.
		get
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return null;
			}

			if (_isChangingEvent)
				return _previousSelectedVariant;

			return (variantsComboBox.SelectedItem as CbiWrapper4)?.Tag;
		}

		// Matches by ID, not by reference, so a separately loaded copy of the same variant still
		// selects the existing item. No match, or an empty list, gives SelectedIndex -1. Since
		// _ignoreSelectedIndexChanged is not set here, a change made through this setter raises
		// Changing and Changed like a user pick. Assigning from within a SelectedIndexChanging
		// handler throws ArgumentException.
		set
		{
			if (!DesignModeHelper.IsDesignMode)
			{
				if (_isChangingEvent)
					throw new ArgumentException();

				// We also accept null as input parameter
				// to setting the "SelectedTestCaseVariant" property, so that
				// the SelectedIndex property will be set to -1 if no TestVariant
				// should be selected at all
				if (value == null)
				{
					variantsComboBox.SelectedIndex = -1;
				}
				else
				{
					if (variantsComboBox.Properties.Items.Count <= 0)
					{
						variantsComboBox.SelectedIndex = -1;
					}
					else
					{
						foreach (CbiWrapper4 item in variantsComboBox.Properties.Items)
						{
							if (item.Tag?.ID == (value!).ID)
							{
								variantsComboBox.SelectedItem = item;
								return;
							}
						}

						variantsComboBox.SelectedIndex = -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Lazy lookup. It first takes the first item whose variant has IsPrimary, then falls back to
	/// ReadPrimaryVariant of the test case. The result stays cached until the next publish or
	/// primary change; a null result is searched again on the next call.
	/// </summary>
	public TestCaseVariant? PrimaryTestCaseVariant
	{
		get
		{
			if (_primaryTestCaseVariant == null)
			{
				foreach (var o in variantsComboBox.Properties.Items)
				{
					TestCaseVariant? tcv = ((CbiWrapper4)o).Tag;
					if (tcv.IsPrimary)
					{
						_primaryTestCaseVariant = tcv;
						break;
					}
				}

				if (_primaryTestCaseVariant == null)
				{
					_primaryTestCaseVariant = _testCase == null ? null : ReadPrimaryVariant(_testCase);
				}
			}

			return _primaryTestCaseVariant;
		}
	}


	/// <summary>
	/// Raised before every edit of variants (list editor, preset, primary switch) so the host can
	/// save pending test case changes first.
	/// </summary>
	public event EventHandler? NeedStoreTestCase;
	private void onNeedStoreTestCase(EventArgs args)
	{
		NeedStoreTestCase?.Invoke(this, args);
	}

	/// <summary>
	/// Changing is raised only for selection changes handled by the combo event outside Initialize,
	/// never by PublishVariantItems. If a handler of either event throws, the selection reverts.
	/// </summary>
	public event EventHandler? SelectedIndexChanging;
	public event EventHandler? SelectedIndexChanged;

	/// <summary>
	/// Index choice, example: with no variantToSelect, the persisted index (default 0) is clamped
	/// to 0..Length-1, so a stored 7 with 3 items gives 2. With 0 items the upper bound is
	/// Math.Max(0, -1) = 0, which keeps Clamp valid. With variantToSelect, the index is found by
	/// ID; when not found, FindIndex gives -1 and Math.Max falls back to the first item. An empty
	/// list selects null.
	/// </summary>
	public void Initialize(TestCase testCase, TestCaseVariant? variantToSelect)
	{
		CbiWrapper4[] items = ReadVariantItems(testCase);
		int selectedIndex = DBObjectBase.IsNullOrEmpty(variantToSelect)
			? Math.Clamp(ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("variantsComboBox.SelectedIndex", 0)), 0, Math.Max(0, items.Length - 1))
			: Array.FindIndex(items, item => item.Tag.ID == variantToSelect!.ID);
		TestCaseVariant? selected = items.Length == 0 ? null : items[Math.Max(0, selectedIndex)].Tag;

		// Passing true to PublishVariantItems means SelectedIndexChanged is raised even if the
		// selection ID did not change.
		_isInitializing = true;
		try
		{
			_testCase = testCase;
			PublishVariantItems(items, selected, true);
		}
		finally
		{
			_isInitializing = false;
		}
	}

	/// <summary>
	/// One wrapper per variant in ReadCaseVariants order. The position index feeds the display
	/// name, and the primary variant gets the bullet marker from makeBold.
	/// </summary>
	private CbiWrapper4[] ReadVariantItems(TestCase testCase)
	{
		return ReadCaseVariants(testCase).Select((variant, index) =>
		{
			CbiWrapper4 item = new CbiWrapper4
			{
				Text = ReadVariantDisplayName(variant, index),
				Tag = variant
			};
			makeBold(item, variant.IsPrimary);
			return item;
		}).ToArray();
	}

	/// <summary>
	/// Reloads the items after an edit and requires _testCase, so Initialize must have run. The
	/// previous selection is kept by ID; if it was deleted the first item is chosen, and if nothing
	/// was selected the list stays unselected.
	/// </summary>
	private void refillList()
	{
		CbiWrapper4[] items = ReadVariantItems(_testCase!);
		TestCaseVariant? previous = SelectedTestCaseVariant;
		TestCaseVariant? selected = previous == null
			? null
			: items.FirstOrDefault(item => item.Tag.ID == previous.ID)?.Tag ?? items.FirstOrDefault()?.Tag;
		PublishVariantItems(items, selected, false);
	}

	/// <summary>
	/// Replaces the items inside BeginUpdate/EndUpdate with combo events suppressed, clears the
	/// primary cache, then records the new selection and raises SelectedIndexChanged after every
	/// publish. SelectedIndexChanging is never raised here.
	/// </summary>
	private void PublishVariantItems(CbiWrapper4[] items, TestCaseVariant? selected, bool initializing)
	{
		// Read before the items are cleared, for the ID comparison after the swap.
		TestCaseVariant? previousSelected = SelectedTestCaseVariant;
		_ignoreSelectedIndexChanged = true;
		variantsComboBox.Properties.Items.BeginUpdate();
		try
		{
			variantsComboBox.Properties.Items.Clear();
			variantsComboBox.Properties.Items.AddRange(items);
			// Reference match works because callers take selected from the same items array. A
			// null selected matches nothing and clears the selection.
			variantsComboBox.SelectedItem = items.FirstOrDefault(item => item.Tag == selected);
			_primaryTestCaseVariant = null;
		}
		finally
		{
			variantsComboBox.Properties.Items.EndUpdate();
			_ignoreSelectedIndexChanged = false;
		}

		if (initializing || previousSelected?.ID != SelectedTestCaseVariant?.ID)
		{
			_previousSelectedVariant = SelectedTestCaseVariant;
			SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
			return;
		}

		_previousSelectedVariant = SelectedTestCaseVariant; // Muss jetzt vor dem Event stehen (momentan nur für VariantInformationControl, wenn SelectedIndexChanged immer läuft).

		SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
	}

	protected override void Dispose(bool disposing)
	{
		// Unsubscribes from the form so it no longer holds a delegate into this disposed control.
		if (disposing && _closingForm != null)
		{
			_closingForm.FormClosing -= form_FormClosing;
			_closingForm = null;
		}

		if (disposing && (components != null))
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Combo item pairing the display text with its variant; ToString supplies the shown text. Tag
	/// is set for every item built in ReadVariantItems.
	/// </summary>
	private sealed class CbiWrapper4
	{
		public string Text { get; set; } = string.Empty;

		public TestCaseVariant Tag { get; set; } = null!;

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// Builds the bar manager and a popup menu with three entries (primary check item, edit list,
	/// preset submenu), the label and the combo box, and wires their events. The submenu's
	/// barButtonItem1 link is cleared the first time buttonApplyPreset_GetItemData runs.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(TestCaseVariantsSelectControl));
		this.buttonMenu = new MyDropDownButton();
		this.popupMenu = new PopupMenu(this.components);
		this.buttonPrimaryVariant = new BarCheckItem();
		this.buttonEditList = new BarButtonItem();
		this.buttonApplyPreset = new BarSubItem();
		this.barButtonItem1 = new BarButtonItem();
		this.barManager = new BarManager(this.components);
		this.barDockControlTop = new BarDockControl();
		this.barDockControlBottom = new BarDockControl();
		this.barDockControlLeft = new BarDockControl();
		this.barDockControlRight = new BarDockControl();
		this.buttonMenuImport = new BarButtonItem();
		this.buttonMenuLink = new BarButtonItem();
		this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		this.variantsComboBox = new MyComboBoxEdit();
		((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.variantsComboBox.Properties)).BeginInit();
		this.SuspendLayout();
		// 
		// buttonMenu
		// 
		resources.ApplyResources(this.buttonMenu, "buttonMenu");
		this.buttonMenu.Appearance.Font = (Font)resources.GetObject("buttonMenu.Appearance.Font");
		this.buttonMenu.Appearance.Options.UseFont = true;
		this.buttonMenu.DropDownArrowStyle = DropDownArrowStyle.Default;
		this.buttonMenu.DropDownControl = this.popupMenu;
		this.buttonMenu.ImageOptions.Image = null;
		this.buttonMenu.ImageLocation = ImageLocation.MiddleCenter;
		this.buttonMenu.Name = "buttonMenu";
		// 
		// popupMenu
		// 
		this.popupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.buttonPrimaryVariant),
            new LinkPersistInfo(this.buttonEditList, true),
            new LinkPersistInfo(this.buttonApplyPreset, true)});
		this.popupMenu.Manager = this.barManager;
		this.popupMenu.Name = "popupMenu";
		this.popupMenu.BeforePopup += this.popupMenu_BeforePopup;
		// 
		// buttonPrimaryVariant
		// 
		resources.ApplyResources(this.buttonPrimaryVariant, "buttonPrimaryVariant");
		this.buttonPrimaryVariant.Id = 2;
		this.buttonPrimaryVariant.Name = "buttonPrimaryVariant";
		this.buttonPrimaryVariant.CheckedChanged += this.buttonPrimaryVariant_CheckedChanged;
		// 
		// buttonEditList
		// 
		resources.ApplyResources(this.buttonEditList, "buttonEditList");
		this.buttonEditList.Id = 3;
		this.buttonEditList.Name = "buttonEditList";
		this.buttonEditList.ItemClick += this.buttonEditList_ItemClick;
		// 
		// buttonApplyPreset
		// 
		resources.ApplyResources(this.buttonApplyPreset, "buttonApplyPreset");
		this.buttonApplyPreset.Id = 4;
		this.buttonApplyPreset.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.barButtonItem1)});
		this.buttonApplyPreset.Name = "buttonApplyPreset";
		this.buttonApplyPreset.GetItemData += this.buttonApplyPreset_GetItemData;
		// 
		// barButtonItem1
		// 
		resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
		this.barButtonItem1.Id = 5;
		this.barButtonItem1.Name = "barButtonItem1";
		// 
		// barManager
		// 
		this.barManager.DockControls.Add(this.barDockControlTop);
		this.barManager.DockControls.Add(this.barDockControlBottom);
		this.barManager.DockControls.Add(this.barDockControlLeft);
		this.barManager.DockControls.Add(this.barDockControlRight);
		this.barManager.Form = this;
		this.barManager.Items.AddRange(new BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink,
            this.buttonPrimaryVariant,
            this.buttonEditList,
            this.buttonApplyPreset,
            this.barButtonItem1});
		this.barManager.MaxItemId = 6;
		// 
		// barDockControlTop
		// 
		resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
		this.barDockControlTop.Manager = this.barManager;
		this.barDockControlTop.CausesValidation = false;
		// 
		// barDockControlBottom
		// 
		resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
		this.barDockControlBottom.Manager = this.barManager;
		this.barDockControlBottom.CausesValidation = false;
		// 
		// barDockControlLeft
		// 
		resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
		this.barDockControlLeft.Manager = this.barManager;
		this.barDockControlLeft.CausesValidation = false;
		// 
		// barDockControlRight
		// 
		resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
		this.barDockControlRight.Manager = this.barManager;
		this.barDockControlRight.CausesValidation = false;
		// 
		// buttonMenuImport
		// 
		resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
		this.buttonMenuImport.Id = 0;
		this.buttonMenuImport.Name = "buttonMenuImport";
		// 
		// buttonMenuLink
		// 
		resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
		this.buttonMenuLink.Id = 1;
		this.buttonMenuLink.Name = "buttonMenuLink";
		// 
		// label1
		// 
		this.label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
		this.label1.Appearance.Options.UseFont = true;
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// variantsComboBox
		// 
		resources.ApplyResources(this.variantsComboBox, "variantsComboBox");
		this.variantsComboBox.Name = "variantsComboBox";
		this.variantsComboBox.Properties.Appearance.Font = (Font)resources.GetObject("variantsComboBox.Properties.Appearance.Font");
		this.variantsComboBox.Properties.Appearance.Options.UseFont = true;
		this.variantsComboBox.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton((ButtonPredefines)resources.GetObject("variantsComboBox.Properties.Buttons"))});
		this.variantsComboBox.Properties.DropDownRows = 20;
		this.variantsComboBox.Properties.NullValuePrompt = resources.GetString("variantsComboBox.Properties.NullValuePrompt");
		this.variantsComboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
		this.variantsComboBox.SelectedIndexChanged += this.variantsComboBox_SelectedIndexChanged;
		// 
		// TestCaseVariantsSelectControl
		// 
		this.Appearance.BackColor = (Color)resources.GetObject("TestCaseVariantsSelectControl.Appearance.BackColor");
		this.Appearance.Font = (Font)resources.GetObject("TestCaseVariantsSelectControl.Appearance.Font");
		this.Appearance.Options.UseBackColor = true;
		this.Appearance.Options.UseFont = true;
		this.AutoScaleDimensions = new SizeF(7F, 17F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.variantsComboBox);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.buttonMenu);
		this.Controls.Add(this.barDockControlLeft);
		this.Controls.Add(this.barDockControlRight);
		this.Controls.Add(this.barDockControlBottom);
		this.Controls.Add(this.barDockControlTop);
		this.Name = "TestCaseVariantsSelectControl";
		resources.ApplyResources(this, "$this");
		this.Load += this.testCaseVariantsSelectControl_Load;
		((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.variantsComboBox.Properties)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private MyDropDownButton buttonMenu;
	private MyComboBoxEdit variantsComboBox;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
	private BarManager barManager;
	private BarDockControl barDockControlTop;
	private BarDockControl barDockControlBottom;
	private BarDockControl barDockControlLeft;
	private BarDockControl barDockControlRight;
	private BarButtonItem buttonMenuImport;
	private BarButtonItem buttonMenuLink;
	private PopupMenu popupMenu;
	private BarCheckItem buttonPrimaryVariant;
	private BarButtonItem buttonEditList;
	private BarSubItem buttonApplyPreset;
	private BarButtonItem barButtonItem1;

	// Variant Selection
	// ----------------------------

	private bool _updatingSelectionMetrics;
	/// <summary>
	/// Ensures at most one BeginInvoke metrics update is pending at a time.
	/// </summary>
	private bool _selectionMetricsQueued;
	/// <summary>
	/// When above 0, a fixed label width used instead of the computed one; 0 means the control
	/// computes its own.
	/// </summary>
	private int _sharedLabelWidth;

	/// <summary>
	/// The label's measured natural width, independent of SharedLabelWidth.
	/// </summary>
	internal int PreferredLabelWidth => EditorLabelAlignment.Measure(label1);

	/// <summary>
	/// Equal values are ignored; a new value re-runs the layout metrics.
	/// </summary>
	internal int SharedLabelWidth
	{
		get => _sharedLabelWidth;
		set
		{
			if (_sharedLabelWidth == value) {
				return;
			}

			_sharedLabelWidth = value;
			UpdateVariantSelectionMetrics();
		}
	}

	/// <summary>
	/// Builds a one-row, three-column table: label in column 0, combo box in column 1 (the only
	/// Relative column, so it takes the remaining width), and the menu button in column 2.
	/// </summary>
	private void InitializeVariantSelectionLayout()
	{
		Padding = Padding.Empty;

		variantSelectionTablePanel = new TablePanel
		{
			Name = "variantSelectionTablePanel",
			Dock = DockStyle.Fill,
			Padding = Padding.Empty,
			UseSkinIndents = false,
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			Margin = Padding.Empty
		};

		variantSelectionTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
		variantSelectionTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
		variantSelectionTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
		variantSelectionTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
		Controls.Add(variantSelectionTablePanel);
		// In WinForms docking the frontmost control is docked last, so the Fill panel takes the
		// space left by the bar dock controls.
		variantSelectionTablePanel.BringToFront();

		DialogTableLayout.AddCell(variantSelectionTablePanel, label1, 0, 0, new Padding(0, 0, 8, 0));
		DialogTableLayout.AddCell(variantSelectionTablePanel, variantsComboBox, 0, 1, new Padding(0, 0, 4, 0));

		// Hosts the menu button in an auto-sizing container, so the button keeps the fixed size
		// set in UpdateVariantSelectionMetrics.
		FlowLayoutPanel menuHost = new FlowLayoutPanel
		{
			Name = "variantSelectionMenuHost",
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			WrapContents = false,
			Padding = Padding.Empty
		};
		DialogTableLayout.AddCell(variantSelectionTablePanel, menuHost, 0, 2, Padding.Empty);
		menuHost.Controls.Add(buttonMenu);
		buttonMenu.Margin = Padding.Empty;

		label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		label1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
		label1.Appearance.Options.UseTextOptions = true;
		// Widens the drop-down to fit the item texts each time it opens.
		variantsComboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(variantsComboBox);
		buttonMenu.AutoSize = false;
		buttonMenu.Anchor = AnchorStyles.Top;
		buttonMenu.Dock = DockStyle.None;
		variantsComboBox.TabIndex = 0;
		buttonMenu.TabIndex = 1;
		label1.TabStop = false;

		// Size, handle and DPI changes recompute at once; label text, font and appearance changes
		// are coalesced through QueueVariantSelectionMetrics.
		SizeChanged += (_, _) => UpdateVariantSelectionMetrics();
		HandleCreated += (_, _) => UpdateVariantSelectionMetrics();
		DpiChangedAfterParent += (_, _) => UpdateVariantSelectionMetrics();
		label1.TextChanged += (_, _) => QueueVariantSelectionMetrics();
		label1.FontChanged += (_, _) => QueueVariantSelectionMetrics();
		label1.Appearance.Changed += (_, _) => QueueVariantSelectionMetrics();
		UpdateVariantSelectionMetrics();
	}

	/// <summary>
	/// Coalesces bursts of label changes into one deferred update. BeginInvoke needs a window
	/// handle, so nothing is queued before one exists; the HandleCreated subscription covers that
	/// case.
	/// </summary>
	private void QueueVariantSelectionMetrics()
	{
		if (!IsHandleCreated || IsDisposed || Disposing || _selectionMetricsQueued) {
			return;
		}

		_selectionMetricsQueued = true;
		BeginInvoke(() => {
			_selectionMetricsQueued = false;
			if (!IsDisposed && !Disposing) {
				UpdateVariantSelectionMetrics();
			}
		});
	}

	/// <summary>
	/// The reentrancy flag stops nested runs when the PerformLayout calls resize this control and
	/// raise SizeChanged again. Width &lt;= 1 skips work before the control has a real size.
	/// Logical sizes are scaled to the DPI, so the 24x24 button becomes 36x36 at 150%.
	/// </summary>
	private void UpdateVariantSelectionMetrics()
	{
		if (_updatingSelectionMetrics || Width <= 1) {
			return;
		}

		_updatingSelectionMetrics = true;
		try {
			int labelWidth = LabelWidth(Width);
			EditorLabelAlignment.Fit(label1, labelWidth);
			label1.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), 0);
			variantsComboBox.Margin = new Padding(0, 0, LogicalToDeviceUnits(4), 0);

			Size buttonSize = LogicalToDeviceUnits(new Size(24, 24));
			buttonMenu.MinimumSize = buttonSize;
			buttonMenu.Size = buttonSize;

			variantSelectionTablePanel!.PerformLayout();
			Parent?.PerformLayout();
		}
		finally {
			_updatingSelectionMetrics = false;
		}
	}

	/// <summary>
	/// Without a shared width, the label gets at most a third of the total but wants at least 49
	/// logical units or its natural width. Example at 100% DPI with natural width 80: total 300
	/// gives min(100, 80) = 80; total 180 gives min(60, 80) = 60.
	/// </summary>
	private int LabelWidth(int totalWidth)
	{
		int natural = EditorLabelAlignment.Measure(label1);
		if (SharedLabelWidth <= 0) {
			return Math.Min(Math.Max(1, totalWidth / 3), Math.Max(LogicalToDeviceUnits(49), natural));
		}

		return SharedLabelWidth;
	}

	/// <summary>
	/// Height is the tallest of the label (measured at its computed width), the combo box and the
	/// button, plus Padding. Width is the proposed width, or the current one when none is proposed.
	/// Before the table panel exists, the base size is used.
	/// </summary>
	public override Size GetPreferredSize(Size proposedSize)
	{
		if (variantSelectionTablePanel == null) {
			return base.GetPreferredSize(proposedSize);
		}

		int width = proposedSize.Width > 0 ? proposedSize.Width : Width;
		int labelHeight = label1.GetPreferredSize(new Size(LabelWidth(width), 0)).Height + label1.Margin.Vertical;
		int comboHeight = variantsComboBox.GetPreferredSize(new Size(Math.Max(1, width), 0)).Height + variantsComboBox.Margin.Vertical;
		return new Size(width, Math.Max(Math.Max(labelHeight, comboHeight), buttonMenu.Height) + Padding.Vertical);
	}

	private void testCaseVariantsSelectControl_Load(object sender, EventArgs e)
	{
		if (!DesignModeHelper.IsDesignMode)
		{
			InitiallyFillLists();

			UpdateUI();

			// Subscribes to the hosting form so the selected index is persisted when the form
			// closes.
			Form? form = FindForm();
			if (form != null)
			{
				form.FormClosing += form_FormClosing;
				_closingForm = form;
			}
		}
	}

	private void form_FormClosing(object? sender, FormClosingEventArgs e)
	{
		// Saved under the same key Initialize restores. An unselected box saves -1, which
		// Initialize clamps to 0.
		PersistanceHelper.SaveValue("variantsComboBox.SelectedIndex", variantsComboBox.SelectedIndex);
	}

	/// <summary>
	/// Rebuilds the submenu on every opening from the current presets. Previously generated items
	/// are disposed first so they do not accumulate. With no presets, a single disabled placeholder
	/// is shown.
	/// </summary>
	private void buttonApplyPreset_GetItemData(object sender, EventArgs e)
	{
		TestVariantPreset[] presets = ReadPresets().ToArray();

		buttonApplyPreset.ItemLinks.Clear();
		foreach (BarItem item in _generatedPresetItems) {
			item.Dispose();
		}
		_generatedPresetItems.Clear();

		if (presets.Length == 0) {
			BarButtonItem item = new BarButtonItem {
				Caption = Resources.NoPresetsDefined,
				Enabled = false
			};
			_generatedPresetItems.Add(item);
			buttonApplyPreset.ItemLinks.Add(item);
			return;
		}

		foreach (TestVariantPreset tvp in presets) {
			BarButtonItem item = new BarButtonItem {
				Caption = tvp.Name,
				Tag = tvp
			};
			item.ItemClick += buttonApplyOnePreset_Click;
			_generatedPresetItems.Add(item);
			buttonApplyPreset.ItemLinks.Add(item);
		}
	}

	// Diese hier enthält alle Logik um Presets anzuwenden: Überprüfung, ob gewisse Werte vorhanden sind oder nicht.
	private void buttonApplyOnePreset_Click(object sender, ItemClickEventArgs e)
	{
		// Runs before the comparison, so the host saves pending changes before variants are added
		// or removed.
		onNeedStoreTestCase(EventArgs.Empty);

		TestVariantPreset tvp = (TestVariantPreset)e.Item.Tag;
		TestVariantPresetValueGroupCollection groups = ReadPresetGroups(tvp);
		TestCaseVariantCollection variantsToRemove = new TestCaseVariantCollection();
		List<TestVariantPresetValueGroup> presetGroupsToAdd = new List<TestVariantPresetValueGroup>();
		// Existing variants are taken from the loaded combo items for the content comparison
		// below.
		List<TestCaseVariant> currentVariants = variantsComboBox.Properties.Items.Cast<CbiWrapper4>().Select(c => c.Tag).ToList();

		// With this project setting on, every variant of the test case is slated for deletion and
		// every preset group becomes a new variant.
		if (ReadRemoveOtherVariants())
		{
			variantsToRemove.Clear();
			variantsToRemove.AddRange(ReadCaseVariants(_testCase!));
		}

		if (ReadRemoveOtherVariants())
		{
			presetGroupsToAdd.Clear();
			presetGroupsToAdd.AddRange(groups);
		}
		else
		{
			// A group is added only when no current variant has the same values. Example: groups
			// {A,B} and {A,C} against an existing variant {A,B} add only {A,C}.
			foreach (TestVariantPresetValueGroup tbg in groups)
			{
				bool gefunden = false;
				foreach (TestCaseVariant tc in currentVariants)
				{
					if (ReadPresetValues(tbg).HasSameContent(ReadVariantValues(tc)))
					{
						gefunden = true;
						break;
					}
				}
				if (!gefunden)
				{
					presetGroupsToAdd.Add(tbg);
				}
			}
		}
		if
		(
			variantsToRemove.Count > 0
			|| presetGroupsToAdd.Count > 0
		)
		{

			string s;
			if (variantsToRemove.Count > 0)
			{
				// Deleting variants referenced by test plans needs the project setting plus an
				// extra confirmation. Otherwise an information box is shown and the method leaves
				// before any data change.
				if (HaveVariantReferences(variantsToRemove))
				{
					if (CanDeleteReferencedVariants())
					{
						if (MyMessageBox.Show(new MyMessageBoxInformation
						{
							Owner = this,
							Text = Resources.ConfirmDeleteVariant,
							Caption = AppVersionInfo.AppName,
							Buttons = MessageBoxButtons.YesNo,
							Icon = MessageBoxIcon.Question,
							DefaultButton = MessageBoxDefaultButton.Button2
						}
						.SetButtonText(DialogResult.Yes, Resources.SR_Delete)
						.SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
						{
							return;
						}
					}
					else
					{
						MyMessageBox.Show(new MyMessageBoxInformation
						{
							Owner = this,
							Text = Resources.CannotAddPresetBecauseInUse,
							Caption = AppVersionInfo.AppName,
							Buttons = MessageBoxButtons.OK,
							Icon = MessageBoxIcon.Information,
						});
						// ACHTUNG: DB nicht ändern
						return;
					}
				}

				s = Resources.ConfirmRemoveAndAddVariantsFromPreset;
			}
			else
			{
				s = Resources.ConfirmAddVariantsFromPreset;
			}

			// Final confirmation; any answer other than Yes leaves the data unchanged.
			if
			(
				MyMessageBox.Show(new MyMessageBoxInformation
				{
					Owner = this,
					Text = s,
					Caption = AppVersionInfo.AppName,
					Buttons = MessageBoxButtons.YesNo,
					Icon = MessageBoxIcon.Question,
					DefaultButton = MessageBoxDefaultButton.Button2
				}
				.SetButtonText(DialogResult.Yes, Resources.SR_Add)
				.SetButtonText(DialogResult.No, Resources.SR_Cancel)) ==
				DialogResult.Yes
			)
			{

				// Each new variant is stored before its values are created and linked to it. The
				// primary is resolved once before the loop, so new variants do not affect it.
				// Deletion runs last, so the primary's values can still be copied even when the
				// primary is among the variants being removed.
				PerformMutation(() =>
				{
					bool copyAllValuesFromPrimary = ReadCopyFromPrimary();
					TestCaseVariant? primary = copyAllValuesFromPrimary ? PrimaryTestCaseVariant : null;
					foreach (TestVariantPresetValueGroup tbg in presetGroupsToAdd)
					{
						TestCaseVariant theNewTestCaseVariant = CreateCaseVariant();
						theNewTestCaseVariant.TestCase = _testCase;
						theNewTestCaseVariant.Store();

						foreach (TestVariantPresetValue tbv in ReadPresetValues(tbg))
						{
							TestCaseVariantValue useVal = CreateCaseVariantValue();
							useVal.TestCaseVariant = theNewTestCaseVariant;
							useVal.TestVariantValue = ResolvePresetValue(tbv);
							useVal.Store();
						}

						if (copyAllValuesFromPrimary && primary != null)
						{
							CopyPrimaryVariantValues(primary, theNewTestCaseVariant);
						}
					}

					variantsToRemove.ForEach(v => v.Delete());
				});
				// Reloads the items; if the selected variant was deleted, the first item becomes
				// selected.
				refillList();
				UpdateUI();
			}
		}
		else
		{
			// Every preset group already exists and nothing is to be removed, so there is nothing
			// to do.
			MyMessageBox.Show(new MyMessageBoxInformation
			{
				Owner = this,
				Text = Resources.NoNewVariantsToAdd,
				Caption = AppVersionInfo.AppName,
				Buttons = MessageBoxButtons.OK,
				Icon = MessageBoxIcon.Information,
			});
		}
	}

	/// <summary>
	/// Opens the modal list editor with the same MutationHandler; the list is reloaded only when
	/// the editor returns OK. The using declaration disposes the editor afterwards.
	/// </summary>
	private void buttonEditList_ItemClick(object sender, ItemClickEventArgs e)
	{
		onNeedStoreTestCase(EventArgs.Empty);

		using TestCaseVariantsEditFormNew tcvef = CreateVariantEditor();
		tcvef.Initialize(_testCase!);
		tcvef.MutationHandler = MutationHandler;

		if (ShowVariantEditor(tcvef) == DialogResult.OK)
		{
			refillList();
			UpdateUI();
		}
	}

	// Variants Selection And Routing
	// ------------------------------

	private void variantsComboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Returns early for item swaps and rollbacks the control makes itself.
		if (_ignoreSelectedIndexChanged)
		{
			return;
		}

		// Captured before any handler runs, so a failure can restore it.
		TestCaseVariant? previous = _previousSelectedVariant;
		try
		{
			if (!_isInitializing)
			{
				if (SelectedIndexChanging != null)
				{
					// While set, the getter returns the old variant and the setter throws, so
					// Changing handlers cannot redirect the selection.
					_isChangingEvent = true;
					try
					{
						SelectedIndexChanging(this, EventArgs.Empty);
					}
					finally
					{
						_isChangingEvent = false;
					}
				}
			}

			// Updated only after the Changing handlers return without an exception.
			_previousSelectedVariant = SelectedTestCaseVariant;
			SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
		}
		catch (Exception)
		{
			// An exception from either handler puts the old item back without raising events, then
			// propagates.
			RestoreFailedVariantSelection(previous);
			throw;
		}
	}

	/// <summary>
	/// Matches by reference or by ID. A null previous matches no item, which clears the selection.
	/// </summary>
	private void RestoreFailedVariantSelection(TestCaseVariant? previous)
	{
		_ignoreSelectedIndexChanged = true;
		try
		{
			variantsComboBox.SelectedItem = variantsComboBox.Properties.Items.OfType<CbiWrapper4>()
				.FirstOrDefault(item => item.Tag == previous || (previous != null && item.Tag.ID == previous.ID));
			_previousSelectedVariant = previous;
		}
		finally
		{
			_ignoreSelectedIndexChanged = false;
		}
	}

	/// <summary>
	/// Strips any leading bullets and spaces before adding one, so repeated calls never stack
	/// markers.
	/// </summary>
	private static void makeBold(CbiWrapper4 item, bool bold)
	{
		item.Text = item.Text.TrimStart('●', ' ');
		if (bold)
			item.Text = "● " + item.Text;
	}

	/// <summary>
	/// The check item is enabled only when there are at least two items and a non-primary variant
	/// is selected. A primary cannot be unchecked; choosing another variant is the only way to move
	/// it.
	/// </summary>
	private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
	{
		_updatingPrimaryMenu = true;
		try
		{
			// If there is only 1 TCV, it's always the primary one
			if (variantsComboBox.Properties.Items.Count <= 1)
			{
				buttonPrimaryVariant.Enabled = false;
				buttonPrimaryVariant.Checked = true;
			}
			else
			{
				CbiWrapper4? item = variantsComboBox.SelectedItem as CbiWrapper4;
				if (item?.Tag == null)
				{
					buttonPrimaryVariant.Enabled = false;
					buttonPrimaryVariant.Checked = false;
				}
				else if (item.Tag.IsPrimary)
				{
					buttonPrimaryVariant.Enabled = false;
					buttonPrimaryVariant.Checked = true;
				}
				else
				{
					buttonPrimaryVariant.Enabled = true;
					buttonPrimaryVariant.Checked = false;
				}
			}
		}
		finally
		{
			_updatingPrimaryMenu = false;
		}
	}

	private void buttonPrimaryVariant_CheckedChanged(object sender, ItemClickEventArgs e)
	{
		// Ignores the programmatic updates from BeforePopup and any unchecking; only a user check
		// proceeds.
		if (_updatingPrimaryMenu || !buttonPrimaryVariant.Checked)
			return;

		// Need this before Set...Primary, because the WeaklyTypedPropertyBag doesnt help here.
		// Otherwise we would trigger modified events and potentially unload the UserControl,
		// thus loosing the X-ed value.
		onNeedStoreTestCase(EventArgs.Empty);

		// Marks and stores the selected variant as primary, then clears the flag and the marker on
		// every other item. Example with A primary and C selected: C is stored as primary and A is
		// stored as not primary.
		PerformMutation(() =>
		{
			// Das gewählte Variant als Primary deklarieren
			object o = variantsComboBox.SelectedItem;
			CbiWrapper4? myCbiWrapper = (CbiWrapper4?)o;
			if (o != null)
			{
				makeBold(myCbiWrapper!, true);
				myCbiWrapper!.Tag.IsPrimary = true;
				myCbiWrapper.Tag.Store();
			}

			// Und das alte "Primary" dekonfigurieren.

			foreach (CbiWrapper4 cbi in variantsComboBox.Properties.Items)
			{
				TestCaseVariant? tcv = cbi.Tag;
				if (cbi != o)
					makeBold(cbi, false);
				if (tcv != null && tcv.IsPrimary)
				{
					if (tcv != myCbiWrapper?.Tag)
					{
						tcv.IsPrimary = false;
						tcv.Store();
					}
				}
			}

			_primaryTestCaseVariant = myCbiWrapper?.Tag;
			variantsComboBox.Refresh();
		});

		// Raised although the selection did not change, so listeners refresh primary-dependent
		// state.
		SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Data and project access hooks; a derived class can override them to supply data without
	/// MainHost.Current.
	/// </summary>
	protected virtual TestCaseVariantCollection ReadCaseVariants(TestCase testCase) => testCase.Variants;

	protected virtual TestCaseVariant? ReadPrimaryVariant(TestCase testCase) => testCase.PrimaryVariant;

	protected virtual string ReadVariantDisplayName(TestCaseVariant variant, int index) => variant.Project!.Settings.GetTestCaseVariantName(variant, SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings.TestVariantNameGetMode.WithLetters, index);

	protected virtual TestVariantPresetCollection ReadPresets() => MainHost.Current.CurrentProject!.TestVariantManager.GetAllTestVariantPresets();

	protected virtual TestVariantPresetValueGroupCollection ReadPresetGroups(TestVariantPreset preset) => preset.PresetValueGroups;

	protected virtual TestVariantPresetValueCollection ReadPresetValues(TestVariantPresetValueGroup group) => group.PresetValues;

	protected virtual TestVariantValueCollection ReadVariantValues(TestCaseVariant variant) => variant.TestVariantValues;

	protected virtual TestVariantValue ResolvePresetValue(TestVariantPresetValue value) => value.TestVariantValue!;

	protected virtual bool ReadRemoveOtherVariants() => MainHost.Current.CurrentProject!.Settings.ApplyingPresetRemovesOtherVariants;

	protected virtual bool ReadCopyFromPrimary() => MainHost.Current.CurrentProject!.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant;

	protected virtual bool HaveVariantReferences(TestCaseVariantCollection variants) => MainHost.Current.CurrentProject!.TestCaseManager.HasElementOrChildrenTestPlanReferences(variants);

	protected virtual bool CanDeleteReferencedVariants() => MainHost.Current.CurrentProject!.Settings.CanDeletePoolElementsThatHaveTestPlanReferences;

	protected virtual TestCaseVariant CreateCaseVariant() => MainHost.Current.CurrentProject!.TestCaseManager.CreateNewTestCaseVariant();

	protected virtual TestCaseVariantValue CreateCaseVariantValue() => MainHost.Current.CurrentProject!.TestCaseManager.CreateNewTestCaseVariantValue();

	protected virtual void CopyPrimaryVariantValues(TestCaseVariant primary, TestCaseVariant target) => QuickTestCopyHelper.CopyQuickTestValuesFromPrimaryVariant(primary, target);

	protected virtual TestCaseVariantsEditFormNew CreateVariantEditor() => new TestCaseVariantsEditFormNew();

	protected virtual DialogResult ShowVariantEditor(TestCaseVariantsEditFormNew editor) => editor.ShowDialog(this);

	/// <summary>
	/// Menu availability follows AllowPreset and AllowEdit.
	/// </summary>
	public override void UpdateUI()
	{
		base.UpdateUI();

		buttonApplyPreset.Enabled = _allowPreset;
		buttonEditList.Enabled = _allowEdit;
	}
}
