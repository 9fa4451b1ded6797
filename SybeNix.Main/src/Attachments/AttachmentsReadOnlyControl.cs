/*
 * Shows a parent's attachments in a read-only, multi-select grid and opens the focused attachment
 * when a data row is double-clicked. Initialize stores the parent and clears the filled flag.
 * Initialize, Load and VisibleChanged all go through checkAndInitialize, which refills the grid
 * from a snapshot of the parent's attachments only when it hasn't been filled yet or a fill is
 * forced. Each refill refits the size and date columns and then reports the row count, either to
 * NeedUpdateAttachmentCount subscribers or, if there are none, into the title of the enclosing tab
 * page. The size and date columns show formatted text but sort on raw values, and dynamically
 * linked attachments are drawn in blue.
 */
using System;
using System.Linq;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using DesignModeHelper = ExtendedControlsLibrary.DesignModeHelper;

namespace SybeNix.Main.Attachments
{
	public partial class AttachmentsReadOnlyControl : ExtendedUserControlBase
	{
		#region Fields

		/// <summary>
		/// Source read by GetAttachments; while it is null the grid stays empty and no fill
		/// happens.
		/// </summary>
		private IAttachmentAware _attachmentParent;

		/// <summary>
		/// True once refillGrid has bound data for the current parent; Initialize clears it so a
		/// new parent always refills.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Only used when NeedUpdateAttachmentCount has no subscriber, to decide whether the count
		/// goes into a tab title.
		/// </summary>
		private bool _wantReflectCountToTab;

		/// <summary>
		/// UseContentPadding is forwarded to this object; the control keeps no padding state of its
		/// own.
		/// </summary>
		private readonly AttachmentListLayout _listLayout;

		private System.ComponentModel.IContainer components = null;
		private DevExpress.Utils.Layout.TablePanel contentTablePanel;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit textRepositoryItemMemoEdit;
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl attachmentsGridControl;
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView attachmentsGridView;
		private DevExpress.XtraGrid.Columns.GridColumn modifiedAtGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn sizeGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
		private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileExists;
		private DevExpress.XtraGrid.Columns.GridColumn nonVisibleSizeNumeric;
		private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileChangeDate;

		#endregion // Fields

		#region Constructor
		public AttachmentsReadOnlyControl()
		{
			InitializeComponent();
			// Has to follow InitializeComponent, because the panel, view and memo editor passed
			// here are created there.
			_listLayout = new AttachmentListLayout(this, contentTablePanel, attachmentsGridView, textRepositoryItemMemoEdit);
			// Column widths are refitted whenever the grid's size, the DPI or the font changes.
			attachmentsGridControl.SizeChanged += (_, _) => FitAttachmentColumns();
			DpiChangedAfterParent += (_, _) => FitAttachmentColumns();
			FontChanged += (_, _) => FitAttachmentColumns();
		}
		#endregion // Constructor

		#region Properties
		public int AttachmentCount
		{
			// Counts the rows bound at the moment; this is 0 before the first fill or after
			// Initialize with a null parent.
			get { return attachmentsGridView.DataRowCount; }
		}

		internal bool UseContentPadding
		{
			get { return _listLayout.UseContentPadding; }
			set { _listLayout.UseContentPadding = value; }
		}
		#endregion // Properties

		#region Initialize
		public void Initialize(IAttachmentAware attachmentParent, bool forceFill, bool wantReflectCountToTab)
		{
			_attachmentParent = attachmentParent;
			_wantReflectCountToTab = wantReflectCountToTab;

			// This reset makes checkAndInitialize below refill at once for any non-null parent,
			// whatever forceFill is.
			_initialized = false;
			attachmentsGridControl.DataSource = null;
			if (_attachmentParent == null)
			{
				// refillGrid is skipped for a null parent, so the now empty count has to be
				// reported here.
				OnNeedUpdateAttachmentCount(EventArgs.Empty);
			}
			checkAndInitialize(forceFill);
			UpdateUI();
		}

		#endregion // Initialize

		#region EventHandlers

		/// <summary>
		/// The handle exists by Load, so the column fits skipped by earlier size or font events are
		/// done here.
		/// </summary>
		private void AttachmentsReadOnlyControl_Load(object sender, EventArgs e)
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return;
			}
			checkAndInitialize(false);
			FitAttachmentColumns();
			UpdateUI();
		}
		private void attachmentsGridView_DoubleClick(object sender, EventArgs e)
		{
			UpdateUI();
			// A double-click on a header or on empty space opens nothing.
			if (IsPointerOverAttachmentRow())
			{
				doOpen();
			}
		}


		protected virtual bool IsPointerOverAttachmentRow()
		{
			// MousePosition is in screen coordinates, so it is turned into the grid's client
			// coordinates before the hit test.
			return attachmentsGridView.CalcHitInfo(attachmentsGridControl.PointToClient(System.Windows.Forms.Control.MousePosition)).InDataRow;
		}

		public event EventHandler NeedUpdateAttachmentCount;

		#endregion // EventHandlers

		#region Helper Methods

		private void OnNeedUpdateAttachmentCount(EventArgs args)
		{
			// Copying the handler first keeps the null check and the call on the same subscriber
			// list.
			var handler = NeedUpdateAttachmentCount;
			if (handler != null)
			{
				handler(this, args);
			}
			else
			{
				// With no subscriber, the count goes into the nearest enclosing XtraTabPage, if
				// one exists and this was requested.
				if (_wantReflectCountToTab)
				{
					var tabPage = Parent;
					// Walks up through any number of containers and uses the first XtraTabPage
					// found.
					while (tabPage != null && !(tabPage is DevExpress.XtraTab.XtraTabPage))
					{
						tabPage = tabPage.Parent;
					}
					if (tabPage != null)
					{
						// For example, with three rows bound, the title becomes the resource
						// format filled in with 3.
						tabPage.Text = string.Format(SybeNix.Main.Properties.Resources.AttachmentCount, AttachmentCount);
					}
				}
			}
		}

		/// <summary>Opens the attachment of the row that was double-clicked (the focused one).</summary>
		private void doOpen()
		{
			// With multi-select on, only the focused row opens; a handle with no Attachment behind
			// it opens nothing.
			if (attachmentsGridView.GetRow(attachmentsGridView.FocusedRowHandle) is Attachment attachment)
			{
				OpenAttachment(attachment);
			}
		}

		protected virtual void OpenAttachment(Attachment a)
		{
			AttachmentMainController.OpenAttachmentLocally(a);
		}

		protected virtual IEnumerable<Attachment> GetAttachments()
		{
			// Returns a snapshot array; a null parent or a null list gives an empty one.
			return _attachmentParent?.Attachments?.ToArray() ?? [];
		}

		private void AttachmentsReadOnlyControl_VisibleChanged(object sender, EventArgs e)
		{
			// Hiding the control does nothing; only becoming visible can trigger the first fill.
			if (DesignModeHelper.IsDesignMode || !Visible)
			{
				return;
			}
				// Showing the control again doesn't reload the parent's list once it has been
				// filled; only Initialize does that.
				checkAndInitialize(false);
			UpdateUI();
		}

		private void checkAndInitialize(bool forceFill)
		{
			// The grid is filled once per parent unless forceFill is set; nothing happens while
			// the parent is null.
			if (_attachmentParent != null && (!_initialized || forceFill))
			{
				refillGrid();
			}
		}

		private void refillGrid()
		{
			// The extra ToArray means an override of GetAttachments may return any sequence, and
			// the grid still binds a fixed array.
			var curAttachments = GetAttachments().ToArray();
			attachmentsGridControl.DataSource = curAttachments;
			_initialized = true;
			FitAttachmentColumns();
			// Runs after the new array is bound, so AttachmentCount, which the tab-title path
			// reads, already counts the new rows.
			OnNeedUpdateAttachmentCount(EventArgs.Empty);
		}

		private void FitAttachmentColumns()
		{
			// Widths aren't fitted before the handle exists; Load refits them once it does.
			if (!IsHandleCreated)
			{
				return;
			}
			// Only the two FixedWidth columns are fitted; 70 goes to the shared helper for size
			// and 120 for date.
			AttachmentsControl.FitAttachmentColumn(attachmentsGridView, sizeGridColumn, 70);
			AttachmentsControl.FitAttachmentColumn(attachmentsGridView, gridColumn3, 120);
		}

		/// <summary>
		/// The grid raises this only for sizeGridColumn and gridColumn3, whose SortMode is set to
		/// Custom in InitializeComponent.
		/// </summary>
		private void attributesGridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			// Rows that aren't Attachment keep the grid's default comparison.
			if (!(e.RowObject1 is Attachment o1)
				|| !(e.RowObject2 is Attachment o2))
			{
				return;
			}

			if (e.Column == sizeGridColumn)
			{
				// The sort uses the raw size and date instead of the displayed text, so 9 KB sorts
				// before 10 KB.
				e.Result = o1.FileSize.CompareTo(o2.FileSize);
			}
			else if (e.Column == gridColumn3)
			{
				e.Result = o1.FileChangeDate.CompareTo(o2.FileChangeDate);
			}
			else
			{
				// Other columns leave Handled false and sort as usual.
				return;
			}
			// Handled makes the grid use Result in place of its own comparison of the displayed
			// text.
			e.Handled = true;
		}

		private void attachmentsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}

		private void attachmentsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();
		}

		private void AttachmentsReadOnlyControl_Enter(object sender, EventArgs e)
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return;
			}
			UpdateUI();
		}

		#endregion // Helper Methods

		/// <summary>
		/// The style is applied cell by cell, so every column of a dynamically linked row turns
		/// blue.
		/// </summary>
		private void attachmentsGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
		{
			if (attachmentsGridView.GetRow(e.RowHandle) is Attachment att)
			{
				if (att.IsDynamicallyLinked)
				{
					// Color für Dynamic Attributes: Blau
					e.Appearance.ForeColor = System.Drawing.Color.Blue;
					// Without UseForeColor the grid ignores the ForeColor set above.
					e.Appearance.Options.UseForeColor = true;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// The grid is first added to Controls and then moved into contentTablePanel, which fills
		/// the control. The read-only memo editor on the name column, together with RowAutoHeight,
		/// lets long names wrap over several lines, and wrapped headers grow in height.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentsReadOnlyControl));
			attachmentsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
			attachmentsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
			modifiedAtGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			sizeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
			nonVisibleFileExists = new DevExpress.XtraGrid.Columns.GridColumn();
			nonVisibleSizeNumeric = new DevExpress.XtraGrid.Columns.GridColumn();
			nonVisibleFileChangeDate = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)attachmentsGridControl).BeginInit();
			((System.ComponentModel.ISupportInitialize)attachmentsGridView).BeginInit();
			contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
			textRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			((System.ComponentModel.ISupportInitialize)contentTablePanel).BeginInit();
			((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).BeginInit();
			SuspendLayout();
			// 
			// attachmentsGridControl
			// 
			resources.ApplyResources(attachmentsGridControl, "attachmentsGridControl");
			attachmentsGridControl.Cursor = System.Windows.Forms.Cursors.Default;
			attachmentsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("attachmentsGridControl.EmbeddedNavigator.AccessibleDescription");
			attachmentsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("attachmentsGridControl.EmbeddedNavigator.AccessibleName");
			attachmentsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = (DevExpress.Utils.DefaultBoolean)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip");
			attachmentsGridControl.EmbeddedNavigator.Anchor = (System.Windows.Forms.AnchorStyles)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.Anchor");
			attachmentsGridControl.EmbeddedNavigator.BackgroundImage = (System.Drawing.Image)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.BackgroundImage");
			attachmentsGridControl.EmbeddedNavigator.BackgroundImageLayout = (System.Windows.Forms.ImageLayout)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.BackgroundImageLayout");
			attachmentsGridControl.EmbeddedNavigator.ImeMode = (System.Windows.Forms.ImeMode)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.ImeMode");
			attachmentsGridControl.EmbeddedNavigator.MaximumSize = (System.Drawing.Size)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.MaximumSize");
			attachmentsGridControl.EmbeddedNavigator.TextLocation = (DevExpress.XtraEditors.NavigatorButtonsTextLocation)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.TextLocation");
			attachmentsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("attachmentsGridControl.EmbeddedNavigator.ToolTip");
			attachmentsGridControl.EmbeddedNavigator.ToolTipIconType = (DevExpress.Utils.ToolTipIconType)resources.GetObject("attachmentsGridControl.EmbeddedNavigator.ToolTipIconType");
			attachmentsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("attachmentsGridControl.EmbeddedNavigator.ToolTipTitle");
			attachmentsGridControl.MainView = attachmentsGridView;
			attachmentsGridControl.Name = "attachmentsGridControl";
			attachmentsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { attachmentsGridView });
			// 
			// attachmentsGridView
			// 
			resources.ApplyResources(attachmentsGridView, "attachmentsGridView");
			attachmentsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				modifiedAtGridColumn,
				sizeGridColumn,
				gridColumn3,
				nonVisibleFileExists,
				nonVisibleSizeNumeric,
				nonVisibleFileChangeDate});
			attachmentsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			attachmentsGridView.GridControl = attachmentsGridControl;
			attachmentsGridView.Name = "attachmentsGridView";
			attachmentsGridView.OptionsBehavior.AllowIncrementalSearch = true;
			attachmentsGridView.OptionsBehavior.AutoExpandAllGroups = true;
			attachmentsGridView.OptionsBehavior.Editable = false;
			attachmentsGridView.OptionsCustomization.AllowFilter = false;
			attachmentsGridView.OptionsCustomization.AllowGroup = false;
			attachmentsGridView.OptionsDetail.EnableMasterViewMode = false;
			attachmentsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			attachmentsGridView.OptionsSelection.MultiSelect = true;
			attachmentsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
			attachmentsGridView.OptionsView.ShowGroupPanel = false;
			attachmentsGridView.OptionsView.ShowIndicator = false;
			attachmentsGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(attachmentsGridView_RowCellStyle);
			attachmentsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(attachmentsGridView_SelectionChanged);
			attachmentsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(attachmentsGridView_FocusedRowChanged);
			attachmentsGridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(attributesGridView_CustomColumnSort);
			attachmentsGridView.DoubleClick += new System.EventHandler(attachmentsGridView_DoubleClick);
			// 
			// modifiedAtGridColumn
			// 
			resources.ApplyResources(modifiedAtGridColumn, "modifiedAtGridColumn");
			modifiedAtGridColumn.FieldName = "UserReadableName";
			modifiedAtGridColumn.Name = "modifiedAtGridColumn";
			modifiedAtGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
				new DevExpress.XtraGrid.GridColumnSummaryItem()});
			// 
			// sizeGridColumn
			// 
			resources.ApplyResources(sizeGridColumn, "sizeGridColumn");
			sizeGridColumn.FieldName = "PrintableFileSize";
			sizeGridColumn.Name = "sizeGridColumn";
			sizeGridColumn.OptionsColumn.FixedWidth = true;
			// 
			// gridColumn3
			// 
			resources.ApplyResources(gridColumn3, "gridColumn3");
			gridColumn3.FieldName = "FormattedFileChangeDate";
			gridColumn3.Name = "gridColumn3";
			gridColumn3.OptionsColumn.FixedWidth = true;
			// 
			// nonVisibleFileExists
			// 
			resources.ApplyResources(nonVisibleFileExists, "nonVisibleFileExists");
			nonVisibleFileExists.FieldName = "FileExists";
			nonVisibleFileExists.Name = "nonVisibleFileExists";
			// 
			// nonVisibleSizeNumeric
			// 
			resources.ApplyResources(nonVisibleSizeNumeric, "nonVisibleSizeNumeric");
			nonVisibleSizeNumeric.FieldName = "FileSize";
			nonVisibleSizeNumeric.Name = "nonVisibleSizeNumeric";
			// 
			// nonVisibleFileChangeDate
			// 
			resources.ApplyResources(nonVisibleFileChangeDate, "nonVisibleFileChangeDate");
			nonVisibleFileChangeDate.FieldName = "FileChangeDate";
			nonVisibleFileChangeDate.Name = "nonVisibleFileChangeDate";
			// 
			// AttachmentsReadOnlyControl
			// 
			resources.ApplyResources(this, "$this");
			Appearance.Font = (System.Drawing.Font)resources.GetObject("AttachmentsReadOnlyControl.Appearance.Font");
			Appearance.FontSizeDelta = (int)resources.GetObject("AttachmentsReadOnlyControl.Appearance.FontSizeDelta");
			Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("AttachmentsReadOnlyControl.Appearance.FontStyleDelta");
			Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("AttachmentsReadOnlyControl.Appearance.GradientMode");
			Appearance.Image = (System.Drawing.Image)resources.GetObject("AttachmentsReadOnlyControl.Appearance.Image");
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(attachmentsGridControl);
			Name = "AttachmentsReadOnlyControl";
			Load += new System.EventHandler(AttachmentsReadOnlyControl_Load);
			VisibleChanged += new System.EventHandler(AttachmentsReadOnlyControl_VisibleChanged);
			Enter += new System.EventHandler(AttachmentsReadOnlyControl_Enter);
			// 
			// contentTablePanel
			// 
			Controls.Add(contentTablePanel);
			contentTablePanel.Name = "contentTablePanel";
			contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			contentTablePanel.Padding = System.Windows.Forms.Padding.Empty;
			contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			contentTablePanel.Controls.Add(attachmentsGridControl);
			contentTablePanel.SetRow(attachmentsGridControl, 0);
			contentTablePanel.SetColumn(attachmentsGridControl, 0);
			attachmentsGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			attachmentsGridControl.Margin = System.Windows.Forms.Padding.Empty;
			attachmentsGridControl.TabIndex = 0;
			// 
			// textRepositoryItemMemoEdit
			// 
			attachmentsGridControl.RepositoryItems.Add(textRepositoryItemMemoEdit);
			textRepositoryItemMemoEdit.Name = "textRepositoryItemMemoEdit";
			textRepositoryItemMemoEdit.ReadOnly = true;
			textRepositoryItemMemoEdit.WordWrap = true;
			modifiedAtGridColumn.ColumnEdit = textRepositoryItemMemoEdit;
			modifiedAtGridColumn.Width = 350;
			sizeGridColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			gridColumn3.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			attachmentsGridView.OptionsView.RowAutoHeight = true;
			attachmentsGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
			attachmentsGridView.Appearance.HeaderPanel.Options.UseTextOptions = true;
			attachmentsGridView.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			((System.ComponentModel.ISupportInitialize)contentTablePanel).EndInit();
			((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).EndInit();
			((System.ComponentModel.ISupportInitialize)attachmentsGridControl).EndInit();
			((System.ComponentModel.ISupportInitialize)attachmentsGridView).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
