/*
 * Wraps a DevExpress property grid with a description panel underneath, passing SelectedObject and
 * SelectedObjects through to the grid and re-raising cell edits as its own event.
 * InitializeComponent builds a one-column table: the grid fills the relative first row, and the
 * description control sits inside a scroll panel in a second row that starts at 80 pixels. The
 * passwordEdit editor is registered with the grid, and the CustomRecordCellEdit handler hands it
 * out for password-flagged properties. ConfigureEditorLayout can be called later with a font to
 * reapply fonts, switch rows to auto height and size the description area and minimum size from
 * that font.
 */
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraEditors.CodedUISupport;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Services.Implementation;
using DevExpress.XtraVerticalGrid.Events;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Extensions;
using ExtendedControlsLibrary.Skinning.CustomPropertyGrid;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Helper.ExtendedControl
{
    public class ExtendedPropertyGridControl : ExtendedUserControlBase
    {
        private System.ComponentModel.IContainer components = null;
		private ExtendedControlsLibrary.Skinning.CustomPropertyGrid.MyPropertyDescriptionControl propertyDescriptionControl1;
		private DevExpress.Utils.Layout.TablePanel layoutTablePanel;
		private DevExpress.XtraEditors.XtraScrollableControl descriptionScrollPanel;
		private MyRepositoryItemTextEdit passwordEdit;

		public ExtendedPropertyGridControl()
        {
            InitializeComponent();
            // Alternating rows are turned on only at run time, so the designer surface shows the
            // grid without them.
            if (!DesignModeHelper.IsDesignMode)
            {
                this.UnderlyingGrid.WantAlternatingRows = true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedObject
        {
            get
            {
                return this.UnderlyingGrid.SelectedObject;
            }
            set
            {
                this.UnderlyingGrid.SelectedObject = value;
                // Unlike the SelectedObjects setter, this one calls RetrieveFields right after
                // assigning, so the rows are rebuilt for the new object.
                this.UnderlyingGrid.RetrieveFields(true);
            }
        }

        public MyPropertyGridControl UnderlyingGrid { get; private set; }

        public bool ShowCategories
        {
            get
            {
                return this.UnderlyingGrid.OptionsView.ShowRootCategories;
            }
            set
            {
                this.UnderlyingGrid.OptionsView.ShowRootCategories = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object[] SelectedObjects
        {
            get
            {
                return UnderlyingGrid.SelectedObjects;
            }
            set
            {
                UnderlyingGrid.SelectedObjects = value;
            }
        }

        
        /// <summary>
        /// Masks a cell only when the first member that reflection finds under the row's field name
        /// carries PasswordPropertyText(true). A null object, an empty lookup, a missing attribute
        /// or Password false all return early and keep the default editor. A dotted field name
        /// matches no member, so it is never masked.
        /// </summary>
        private void propertyGridControl1_CustomRecordCellEdit(object sender, GetCustomRowCellEditEventArgs e)
        {
            MyPropertyGridControl gridControl = (MyPropertyGridControl)sender;
            object selectedObject = gridControl.SelectedObject;

            if (selectedObject is null) return;

            var members = selectedObject.GetType().GetMember(e.Row.Properties.FieldName);

            if (members is null || members.Length == 0) return;

            var passwordAttribute = System.Attribute.GetCustomAttribute(members[0], typeof(PasswordPropertyTextAttribute)) as PasswordPropertyTextAttribute;

            if (passwordAttribute is null || !passwordAttribute.Password) return;

            e.RepositoryItem = this.passwordEdit;
        }

        public event EventHandler<ExtendedPropertyGridCellValueChangedEventArgs>? ExtendedPropertyGridCellValueChanged;

        /// <summary>
        /// Runs from CellValueChanging rather than CellValueChanged, so subscribers get the field
        /// name and the value while the edit is still in progress.
        /// </summary>
        private void propertyGridControl1_CellValueChanging(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            ExtendedPropertyGridCellValueChanged?.Invoke(this, new ExtendedPropertyGridCellValueChangedEventArgs(e.Row.Properties.FieldName, e.Value));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// The BeginInit and SuspendLayout calls come before any settings, and EndInit and
		/// ResumeLayout come last, so layout runs once after everything is configured.
		/// </summary>
		private void InitializeComponent()
		{
			this.UnderlyingGrid = new ExtendedControlsLibrary.Skinning.CustomPropertyGrid.MyPropertyGridControl();
			this.layoutTablePanel = new DevExpress.Utils.Layout.TablePanel();
			this.descriptionScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl();
			((System.ComponentModel.ISupportInitialize)(this.layoutTablePanel)).BeginInit();
			this.passwordEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyRepositoryItemTextEdit();
			this.propertyDescriptionControl1 = new ExtendedControlsLibrary.Skinning.CustomPropertyGrid.MyPropertyDescriptionControl();
			((System.ComponentModel.ISupportInitialize)(this.UnderlyingGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// UnderlyingGrid
			// 
			this.UnderlyingGrid.Appearance.DisabledRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.DisabledRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.FocusedRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.FocusedRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.HideSelectionRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.ModifiedRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.ModifiedRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.PressedRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.PressedRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.ReadOnlyRow.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.ReadOnlyRow.Options.UseFont = true;
			this.UnderlyingGrid.Appearance.RowHeaderPanel.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Appearance.RowHeaderPanel.Options.UseFont = true;
			this.UnderlyingGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
			this.UnderlyingGrid.Dock = DockStyle.Fill;
			this.UnderlyingGrid.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.UnderlyingGrid.Location = new System.Drawing.Point(0, 0);
			this.UnderlyingGrid.Name = "UnderlyingGrid";
			this.UnderlyingGrid.OptionsBehavior.ResizeHeaderPanel = false;
			this.UnderlyingGrid.OptionsBehavior.ResizeRowHeaders = false;
			this.UnderlyingGrid.OptionsView.ShowButtons = false;
			this.UnderlyingGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.passwordEdit});
			this.UnderlyingGrid.Size = new System.Drawing.Size(150, 70);
			this.UnderlyingGrid.TabIndex = 0;
			this.UnderlyingGrid.CustomRecordCellEdit += new DevExpress.XtraVerticalGrid.Events.GetCustomRowCellEditEventHandler(this.propertyGridControl1_CustomRecordCellEdit);
			this.UnderlyingGrid.CellValueChanging += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.propertyGridControl1_CellValueChanging);
			// 
			// passwordEdit
			// 
			this.passwordEdit.AutoHeight = false;
			this.passwordEdit.Name = "passwordEdit";
			this.passwordEdit.PasswordChar = '●';
			// 
			// propertyDescriptionControl1
			// 
			this.propertyDescriptionControl1.Appearance.Caption.Options.UseTextOptions = true;
			this.propertyDescriptionControl1.Appearance.Caption.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.propertyDescriptionControl1.Appearance.Description.Options.UseTextOptions = true;
			this.propertyDescriptionControl1.Appearance.Description.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.propertyDescriptionControl1.Appearance.Description.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.propertyDescriptionControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.propertyDescriptionControl1.AutoHeight = true;
			this.propertyDescriptionControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.propertyDescriptionControl1.Location = new System.Drawing.Point(0, 70);
			this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
			this.propertyDescriptionControl1.Padding = new System.Windows.Forms.Padding(0, 9, 0, 0);
			this.propertyDescriptionControl1.PropertyGrid = this.UnderlyingGrid;
			this.propertyDescriptionControl1.Size = new System.Drawing.Size(150, 80);
			this.propertyDescriptionControl1.TabIndex = 1;
			this.propertyDescriptionControl1.TabStop = false;
			// 
			// ExtendedPropertyGridControl
			// 
			this.Appearance.Font = new System.Drawing.Font("Segoe UI", 10F);
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// 
			// layoutTablePanel
			// 
			this.layoutTablePanel.Name = "layoutTablePanel";
			this.layoutTablePanel.UseSkinIndents = false;
			this.layoutTablePanel.Padding = System.Windows.Forms.Padding.Empty;
			this.layoutTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.layoutTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.layoutTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 80F));
			// 
			// layoutTablePanel layout
			// 
			this.layoutTablePanel.Controls.Add(this.UnderlyingGrid);
			this.layoutTablePanel.Controls.Add(this.descriptionScrollPanel);
			this.layoutTablePanel.SetColumn(this.UnderlyingGrid, 0);
			this.layoutTablePanel.SetRow(this.UnderlyingGrid, 0);
			this.layoutTablePanel.SetColumn(this.descriptionScrollPanel, 0);
			this.layoutTablePanel.SetRow(this.descriptionScrollPanel, 1);
			this.UnderlyingGrid.Margin = new System.Windows.Forms.Padding(0);
			this.propertyDescriptionControl1.Margin = new System.Windows.Forms.Padding(0);
			// 
			// descriptionScrollPanel
			// 
			this.descriptionScrollPanel.Name = "descriptionScrollPanel";
			this.descriptionScrollPanel.AutoScroll = true;
			this.descriptionScrollPanel.Dock = DockStyle.Fill;
			this.descriptionScrollPanel.Margin = new System.Windows.Forms.Padding(0);
			this.descriptionScrollPanel.TabIndex = 1;
			this.descriptionScrollPanel.Controls.Add(this.propertyDescriptionControl1);
			// 
			// host layout
			// 
			this.layoutTablePanel.Dock = DockStyle.Fill;
			this.Controls.Add(this.layoutTablePanel);
			this.Name = "ExtendedPropertyGridControl";
			((System.ComponentModel.ISupportInitialize)(this.UnderlyingGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutTablePanel)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Only rows already in the grid get auto height, so rows built by a later SelectedObject
		/// assignment keep their default height unless this runs again.
		/// </summary>
		internal void ConfigureEditorLayout(Font font)
		{
			UnderlyingGrid.Font = font;
			propertyDescriptionControl1.Font = font;
			Font = font;

			MyPropertyGridControl grid = UnderlyingGrid;

			foreach (DevExpress.Utils.AppearanceObject appearance in new DevExpress.Utils.AppearanceObject[]
			{
				grid.Appearance.RowHeaderPanel,
				grid.Appearance.RecordValue,
				grid.Appearance.Category,
				grid.Appearance.ModifiedRow,
				grid.Appearance.DisabledRow,
				grid.Appearance.FocusedRow,
				grid.Appearance.PressedRow,
				grid.Appearance.HideSelectionRow,
				grid.Appearance.ReadOnlyRow,
				grid.Appearance.ModifiedRecordValue,
				grid.Appearance.ReadOnlyRecordValue,
				grid.Appearance.DisabledRecordValue,
				grid.Appearance.FocusedCell,
				grid.Appearance.FocusedRecord,
				grid.Appearance.SelectedCell,
				grid.Appearance.SelectedRecord
			})
			{
				appearance.Font = font;
				appearance.Options.UseFont = true;
				appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
				appearance.Options.UseTextOptions = true;
			}

			// Bold is applied after the loop, on top of the shared font, so modified values stand
			// out.
			grid.Appearance.ModifiedRecordValue.FontStyleDelta = FontStyle.Bold;
			grid.Appearance.RowHeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			grid.Appearance.RowHeaderPanel.Options.UseTextOptions = true;
			grid.OptionsView.AutoScaleBands = true;
			grid.RowHeaderWidth = 110;

			foreach (DevExpress.XtraVerticalGrid.TextAppearanceObject appearance in new DevExpress.XtraVerticalGrid.TextAppearanceObject[]
			{
				propertyDescriptionControl1.Appearance.Caption,
				propertyDescriptionControl1.Appearance.Description
			})
			{
				appearance.Font = font;
				appearance.Options.UseFont = true;
			}

			// For example, at 96 DPI with a font height of 17, this is max(24, 25) = 25. The value
			// is used only for the minimum size.
			int rowHeight = Math.Max(LogicalToDeviceUnits(24), font.Height + LogicalToDeviceUnits(8));
			foreach (DevExpress.XtraVerticalGrid.Rows.BaseRow row in grid.Rows.Cast<DevExpress.XtraVerticalGrid.Rows.BaseRow>())
			{
				row.MaxCaptionLineCount = 0;
				row.Height = -1; // auto height
				SetChildRowsHeight(row.ChildRows.Cast<DevExpress.XtraVerticalGrid.Rows.BaseRow>());
			}

			// For a font height of 17 this gives max(80, 51) = 80. Pinning the scroll panel's
			// minimum and maximum to the same height fixes the auto-sized row, and longer
			// descriptions scroll inside the panel.
			int maximumDescriptionHeight = Math.Max(LogicalToDeviceUnits(80), font.Height * 3);
			layoutTablePanel.Rows[1].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize;
			descriptionScrollPanel.MinimumSize = new Size(0, maximumDescriptionHeight);
			descriptionScrollPanel.MaximumSize = new Size(int.MaxValue, maximumDescriptionHeight);
			descriptionScrollPanel.Height = maximumDescriptionHeight;

			propertyDescriptionControl1.Padding = new Padding(0, LogicalToDeviceUnits(9), 0, 0);
			// The width is clamped to at least 1 because the panel can have zero client width
			// before its first layout, and CalcHeight needs a positive width to wrap the text.
			int descriptionWidth = Math.Max(1, descriptionScrollPanel.ClientSize.Width);
			propertyDescriptionControl1.Width = descriptionWidth;
			using Graphics graphics = propertyDescriptionControl1.CreateGraphics();
			using DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(graphics);
			propertyDescriptionControl1.Height = propertyDescriptionControl1.CalcHeight(cache);

			// Five rows plus the description area, plus the padding, which is empty here: 25 × 5 +
			// 80 = 205 pixels in the example above.
			MinimumSize = new Size(LogicalToDeviceUnits(320), rowHeight * 5 + maximumDescriptionHeight + layoutTablePanel.Padding.Vertical);
		}

		/// <summary>
		/// Recurses depth-first through every nested row and applies the same settings as the
		/// top-level loop in ConfigureEditorLayout.
		/// </summary>
		internal static void SetChildRowsHeight(IEnumerable<DevExpress.XtraVerticalGrid.Rows.BaseRow> rows)
		{
			foreach (DevExpress.XtraVerticalGrid.Rows.BaseRow row in rows)
			{
				row.MaxCaptionLineCount = 0;
				row.Height = -1; // auto height
				SetChildRowsHeight(row.ChildRows.Cast<DevExpress.XtraVerticalGrid.Rows.BaseRow>());
			}
		}
	}
}
