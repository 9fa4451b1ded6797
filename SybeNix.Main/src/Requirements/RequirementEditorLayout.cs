/*
 * Arranges a requirement editor dialog's controls into table layouts and keeps their fonts, button
 * sizes, section heights and the form's minimum size in step with the form's font and DPI. The
 * constructor puts the title, the attributes panel and the description panel into one table on the
 * main tab page, wraps each extra page's field in its own table, adds the OK/Cancel footer and
 * subscribes to layout, size, tab, font, DPI and Shown events. Those events lead to ApplyFont,
 * which pushes the form font into the editors, and to QueueMeasure, which posts one deferred
 * measurement pass to the message loop. That pass sizes the buttons, gives the attributes panel
 * its preferred height, hands the description the height that is left and derives the form's
 * MinimumSize. ApplyInitialSize is called separately to set a starting client size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.CoreSkinning;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;

namespace SybeNix.Main.Requirements;

internal sealed class RequirementEditorLayout
{
	private readonly Form _form;
	private readonly XtraTabControl _tabs;
	private readonly MyTextEdit _title;
	private readonly PanelControl _attributesHost;
	private readonly PanelControl _descriptionHost;
	/// <summary>
	/// The attributes control is obtained by calling this delegate at each use rather than being
	/// stored.
	/// </summary>
	private readonly Func<PromotedAttributesControl> _attributes;
	private readonly Control _description;
	private readonly TablePanel _main, _attributeTable, _descriptionTable;
	private readonly FormBottomPanel _footer;
	private readonly SimpleButton[] _buttons;
	/// <summary>
	/// Per-button minimum sizes in logical units; they are converted with LogicalToDeviceUnits each
	/// time they are applied, so DPI changes are honoured.
	/// </summary>
	private readonly Dictionary<SimpleButton, Size> _logicalButtonMinimums;
	private readonly List<TablePanel> _pages = [];
	/// <summary>
	/// Scrollable parent of the main table when there is one; its padding is added into the height
	/// calculation.
	/// </summary>
	private Control? _pageHost;
	/// <summary>
	/// _queued stops a second pass being posted while one is pending; _measuring stops layout and
	/// size events raised by the pass itself from queuing another.
	/// </summary>
	private bool _queued, _measuring;

	/// <summary>
	/// Logical units; the measurement pass never lets the minimum client width fall below this
	/// after scaling.
	/// </summary>
	internal int MinimumClientWidth { get; init; } = 620;

	/// <summary>
	/// Logical units; when left empty, ApplyInitialSize does nothing.
	/// </summary>
	internal Size InitialClientSize { get; init; }

	public RequirementEditorLayout(Form form, Type resourceType, XtraTabControl tabs,
		XtraTabPage mainPage, MyTextEdit title, PanelControl attributesHost, Func<PromotedAttributesControl> attributes,
		PanelControl descriptionHost, Control description, FormBottomPanel footer,
		SimpleButton ok, SimpleButton cancel, params (Control Page, Control Field)[] pages)
	{
		_form = form;
		_tabs = tabs;
		_title = title;
		_attributesHost = attributesHost;
		_attributes = attributes;
		_descriptionHost = descriptionHost;
		_description = description;
		_footer = footer;
		_buttons = [ok, cancel];

		var resources = new ComponentResourceManager(resourceType);
		// Reads each button's "<Name>.Size" resource entry and falls back to 75x28 when the entry
		// is missing or is not a Size.
		_logicalButtonMinimums = _buttons.ToDictionary(b => b, b =>
			resources.GetObject(b.Name + ".Size") is Size size ? size : new(75, 28));

		form.Padding = Padding.Empty;
		tabs.Dock = DockStyle.Fill;
		tabs.TabIndex = 0;
		foreach (XtraTabPage page in tabs.TabPages)
			page.Padding = Padding.Empty;

		_main = WizardPageLayout.CreateTable(mainPage, fill: true);
		_main.Name = "requirementEditorTablePanel";
		// When the main table sits inside a scrollable control, its padding moves to that control
		// and the control is remembered, so the measurement still subtracts that padding.
		if (_main.Parent is XtraScrollableControl xp)
		{
			xp.Padding = _main.Padding;
			_main.Padding = Padding.Empty;
			_pageHost = xp;
		}

		WizardPageLayout.AddRow(_main, title, width: false);
		title.UseContentBasedHeight = true;
		title.Properties.AutoHeight = true;

		// Every other control in the attributes host is hidden, leaving only the attributes
		// control visible.
		foreach (Control control in attributesHost.Controls)
			if (control != attributes())
				control.Visible = false;

		_attributeTable = WizardPageLayout.CreateTable(attributesHost, fill: false);
		_attributeTable.Dock = DockStyle.Top;
		_attributeTable.AutoSize = true;
		_attributeTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		_attributeTable.Padding = Padding.Empty;
		WizardPageLayout.AddRow(_attributeTable, attributes(), width: false);
		attributes().Dock = DockStyle.Top;
		attributesHost.BorderStyle = BorderStyles.NoBorder;
		WizardPageLayout.AddRow(_main, attributesHost, width: false);

		// The labels are captured into an array before the table is created, so the rows below
		// work from this snapshot rather than the host's live Controls collection.
		var descriptionLabels = descriptionHost.Controls.OfType<DevExpress.XtraEditors.LabelControl>().ToArray();
		_descriptionTable = WizardPageLayout.CreateTable(descriptionHost, fill: false);
		_descriptionTable.Padding = Padding.Empty;
		foreach (var label in descriptionLabels)
			WizardPageLayout.AddRow(_descriptionTable, label, width: false);

		// The description is added last with fill, after the labels, so it takes the space below
		// them.
		WizardPageLayout.AddRow(_descriptionTable, description, fill: true);
		WizardPageLayout.TrimOuterCellSpacing(_descriptionTable);
		descriptionHost.BorderStyle = BorderStyles.NoBorder;
		WizardPageLayout.AddRow(_main, descriptionHost, width: false);

		foreach (var page in pages)
		{
			var table = WizardPageLayout.CreateTable(page.Page, fill: false);
			WizardPageLayout.AddRow(table, page.Field, fill: true);
			_pages.Add(table);
		}

		DialogTableLayout.AddFooter(form, footer, ok, cancel);
		form.FormBorderStyle = FormBorderStyle.Sizable;

		// All of these only queue a measurement; a burst of events collapses into one pass.
		_attributeTable.Layout += (_, _) => QueueMeasure();
		_main.SizeChanged += (_, _) => QueueMeasure();
		tabs.SizeChanged += (_, _) => QueueMeasure();
		tabs.SelectedPageChanged += (_, _) => QueueMeasure();
		// Button text changes reapply the font, which also queues a measurement, since the text
		// drives the button's preferred width.
		foreach (var button in _buttons)
			button.TextChanged += (_, _) => ApplyFont();
		form.FontChanged += (_, _) => ApplyFont();
		form.DpiChanged += (_, _) => ApplyFont();
		form.Shown += (_, _) => ApplyFont();
		// Runs once now; before the handle exists the button minimums and the measurement are
		// skipped, so the Shown handler repeats this.
		ApplyFont();
		// Zeroes the right margin while keeping the left, top and bottom margins.
		foreach (var control in new Control[] { title, attributesHost, descriptionHost, description })
			control.Margin = new Padding(control.Margin.Left, control.Margin.Top, 0, control.Margin.Bottom);
		// Each extra page control is disposed together with the form, skipping any that are
		// already disposed.
		form.Disposed += (_, _) =>
		{
			foreach (var (page, _) in pages)
				if (!page.IsDisposed)
					page.Dispose();
		};
	}

	internal void ApplyInitialSize()
	{
		if (InitialClientSize.IsEmpty)
			return;

		// The expanded size is transient; minimum validation must not prevent shrinking back.
		_form.MinimumSize = Size.Empty;
		// The stored logical size is scaled to device units for the current DPI.
		_form.ClientSize = _form.LogicalToDeviceUnits(InitialClientSize);
	}

	private void ApplyFont()
	{
		// Font and DPI events can arrive while the form is being torn down, so those calls change
		// nothing.
		if (_form.IsDisposed || _form.Disposing)
			return;

		_tabs.AppearancePage.Header.Font = _form.Font;
		_tabs.AppearancePage.Header.Options.UseFont = true;
		_title.Font = _form.Font;
		_title.Properties.Appearance.Font = _form.Font;
		_title.Properties.Appearance.Options.UseFont = true;
		ApplyControlFont(_attributes());
		_description.Font = _form.Font;
		// Covers the children of each extra page table and of the description table.
		foreach (var table in _pages.Append(_descriptionTable))
			foreach (Control control in table.Controls)
				ApplyControlFont(control);

		foreach (var button in _buttons)
		{
			button.Font = _form.Font;
			button.Appearance.Font = _form.Font;
			button.Appearance.Options.UseFont = true;
			// 12 logical units of horizontal and 3 of vertical padding, scaled to the form's DPI.
			button.Padding = new Padding(_form.LogicalToDeviceUnits(12), _form.LogicalToDeviceUnits(3), _form.LogicalToDeviceUnits(12), _form.LogicalToDeviceUnits(3));
			// Before the handle exists the minimum is left alone; the measurement pass sets it
			// later.
			if (_form.IsHandleCreated)
				button.MinimumSize = _form.LogicalToDeviceUnits(_logicalButtonMinimums[button]);
			// Clearing the maximum lets the button grow until the measurement pass pins its height
			// again.
			button.MaximumSize = Size.Empty;
		}

		QueueMeasure();
	}

	private void ApplyControlFont(Control control)
	{
		if (control is MyTextEdit edit)
		{
			edit.UseContentBasedHeight = true;
			edit.Properties.AutoHeight = true;
		}

		control.Font = _form.Font;
		if (control is BaseEdit baseEdit)
		{
			baseEdit.Properties.Appearance.Font = _form.Font;
			baseEdit.Properties.Appearance.Options.UseFont = true;
		}
		if (control is DevExpress.XtraEditors.LabelControl label)
		{
			label.Appearance.Font = _form.Font;
			label.Appearance.Options.UseFont = true;
		}
		if (control is DevExpress.XtraEditors.SimpleButton button)
		{
			button.Appearance.Font = _form.Font;
			button.Appearance.Options.UseFont = true;
		}
		if (control is GridControl gridControl && gridControl.MainView is GridView gridView)
		{
			gridView.Appearance.Row.Font = gridView.Appearance.HeaderPanel.Font = _form.Font;
			gridView.Appearance.Row.Options.UseFont = gridView.Appearance.HeaderPanel.Options.UseFont = true;
		}
		// The editor control itself gets the font, but the recursion stops here, so its inner
		// controls keep their own fonts.
		if (control is CombinedHtmlOrMarkdownEditorControl)
			return;

		foreach (Control child in control.Controls)
			ApplyControlFont(child);
	}

	private void QueueMeasure()
	{
		// BeginInvoke needs a window handle, so nothing is queued before one exists; a pass that
		// is pending or running also blocks new requests.
		if (_queued || _measuring || !_form.IsHandleCreated || _form.IsDisposed || _form.Disposing)
			return;

		_queued = true;
		_form.BeginInvoke(() =>
		{
			// Cleared first, so events after this pass can queue a new one, while _measuring
			// blocks those raised during it.
			_queued = false;
			// Hidden forms are skipped; the Shown handler queues a fresh pass once the form
			// appears.
			if (_form.IsDisposed || _form.Disposing || !_form.Visible)
				return;

			// SetHeight and PerformLayout below raise layout and size events; this flag keeps them
			// from queuing another pass in a loop.
			_measuring = true;
			try
			{
			ApplyControlFont(_attributes());
			foreach (var page in _pages)
				ApplyControlFont(page);

			foreach (var button in _buttons)
			{
				var preferred = button.GetPreferredSize(Size.Empty);
				var logicalMinimum = _form.LogicalToDeviceUnits(_logicalButtonMinimums[button]);
				// At 200% scaling the default 75x28 becomes 150x56; with a preferred size of
				// 170x50 the minimum is 170x56, and the maximum then pins the height to 56.
				button.MinimumSize = new(Math.Max(logicalMinimum.Width, preferred.Width), Math.Max(logicalMinimum.Height, preferred.Height));
				button.MaximumSize = new(int.MaxValue, button.MinimumSize.Height);
			}

			_footer.NormalizeFooterLayout();
			var footerHeight = _footer.GetPreferredSize(Size.Empty).Height;
			var padding = _main.Padding + (_pageHost?.Padding ?? Padding.Empty);
			// Clamped to at least 1 so a collapsed table still gives a valid measuring width.
			var availableWidth = Math.Max(1, _main.ClientSize.Width - _main.Padding.Horizontal - _attributesHost.Margin.Horizontal);
			var attributes = _attributes();
			// Zero when the attributes control wants to hide or its host is invisible; otherwise
			// its preferred height at the available width plus its vertical margin.
			var attributesHeight = attributes.WantHide || !_attributesHost.Visible
				? 0 : attributes.GetPreferredSize(new(availableWidth, 0)).Height + attributes.Margin.Vertical;
			SetHeight(_attributesHost, attributesHeight);
			var titleHeight = _title.GetPreferredSize(new(availableWidth, 0)).Height + _title.Margin.Vertical;
			// Position and Height are parent-client-relative, while MainContent is inside XtraTab's
			// client area; include any wizard WindowPadding in the isolated remainder calculation.
			var remainingHeight = _main.Parent!.ClientSize.Height - padding.Vertical - titleHeight - attributesHeight - _attributesHost.Margin.Vertical - _descriptionHost.Margin.Vertical;
			// The description never gets less than 240 logical units, even when this exceeds the
			// space left.
			SetHeight(_descriptionHost, Math.Max(_form.LogicalToDeviceUnits(240), remainingHeight));
			// Wide enough for the configured minimum and for both buttons with their margins plus
			// the footer padding.
			var minimumWidth = Math.Max(_form.LogicalToDeviceUnits(MinimumClientWidth),
				_buttons.Sum(b => b.MinimumSize.Width + b.Margin.Horizontal) + _footer.Padding.Horizontal);
			// Converts a page-client size into the whole tab control's size; the height is at
			// least 350 logical units or 21 lines of the form font.
			var size = _tabs.CalcSizeByPageClient(new(minimumWidth, Math.Max(_form.LogicalToDeviceUnits(350), _form.Font.Height * 21)));
			// Adds the footer height and the window's non-client border, turning the tab size into
			// a window size.
			_form.MinimumSize = size + new Size(0, footerHeight) + (_form.Size - _form.ClientSize);
			_main.PerformLayout();
			}
			finally
			{
				_measuring = false;
			}
		});
	}

	private static void SetHeight(Control control, int height)
	{
		// Pinning minimum and maximum to the same height keeps the layout from stretching or
		// squeezing the control.
		control.MinimumSize = new(0, height);
		control.MaximumSize = new(int.MaxValue, height);
		control.Height = height;
	}
}
