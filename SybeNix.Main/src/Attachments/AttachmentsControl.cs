/*
 * Shows one element's attachments in a grid next to a column of action buttons. The user can
 * import files or a clipboard image, link files, and edit, delete, open or export attachments. A
 * host calls Initialize with the parent. The grid is then filled lazily through checkAndInitialize
 * and refillGrid, on load, when the control becomes visible, or on a count request; _initialized
 * marks the current parent as loaded until Initialize or UpdateAttachmentCount(true) clears it.
 * Each action handler first calls UpdateUI, which rebuilds button state from writability, the
 * Allow flags and the grid selection, and goes on only if its button is enabled. Data changes
 * raise BeforeImport, run through PerformMutation and end with refillGrid, which also reports the
 * count. Dialogs, clipboard and controller calls sit in protected virtual methods, and column
 * widths are refit to their text on size, DPI and font changes.
 */
using System.ComponentModel;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Attachments;

public partial class AttachmentsControl : ExtendedUserControlBase
{
	/// <summary>
	/// Source of the listed attachments. While it is null, GetAttachments returns an empty list and
	/// checkAndInitialize loads nothing.
	/// </summary>
	private IAttachmentAware _attachmentParent;
	/// <summary>
	/// The same object as _attachmentParent, cast to DBObjectBase. UpdateUI checks its writability,
	/// and it is handed to the edit form.
	/// </summary>
	private DBObjectBase _elementToEdit;
	/// <summary>
	/// Set by refillGrid once the current parent is loaded. Clearing it makes the next
	/// checkAndInitialize reload from the parent.
	/// </summary>
	private bool _initialized;
	/// <summary>
	/// The form whose Activated and GotFocus events are hooked. It is kept so the same handlers can
	/// be removed on reload or disposal.
	/// </summary>
	private Form _activationForm;
	/// <summary>
	/// Still null during the constructor's AllowImport and AllowEdit assignments, because both call
	/// UpdateUI before Bind runs. That is why ApplyAttachmentMetrics invokes it with a null check.
	/// </summary>
	private Action _remeasureAttachments;
	/// <summary>
	/// Built in the constructor after InitializeComponent, because it needs the designer-created
	/// panel, view and memo editor.
	/// </summary>
	private readonly AttachmentListLayout _listLayout;
	/// <summary>
	/// Backing fields of AllowImport and AllowEdit. UpdateUI reads them through the properties.
	/// </summary>
	private bool allowImportVal;
	private bool allowEditVal;
	private System.ComponentModel.IContainer components;
	private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOpen;
	private DevExpress.Utils.Layout.TablePanel contentTablePanel;
	private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit textRepositoryItemMemoEdit;
	private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl attachmentsGridControl;
	private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView attachmentsGridView;
	/// <summary>
	/// Bound to UserReadableName. InitializeComponent shows it through the read-only word-wrapping
	/// memo editor at width 350, and FitAttachmentColumns leaves it alone.
	/// </summary>
	private DevExpress.XtraGrid.Columns.GridColumn modifiedAtGridColumn;
	private DevExpress.XtraGrid.Columns.GridColumn sizeGridColumn;
	/// <summary>
	/// Bound to FormattedFileChangeDate. Its sort order comes from FileChangeDate in the custom
	/// sort handler.
	/// </summary>
	private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
	/// <summary>
	/// This and the next two columns are bound to FileExists, FileSize and FileChangeDate.
	/// </summary>
	private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileExists;
	private DevExpress.XtraGrid.Columns.GridColumn nonVisibleSizeNumeric;
	private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileChangeDate;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonImportFromClipboard;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonExport;
	/// <summary>
	/// Holds the import and link items. Initialize attaches it to buttonImport's drop-down only
	/// when linking is allowed.
	/// </summary>
	private DevExpress.XtraBars.PopupMenu newPopupMenu;
	private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
	private DevExpress.XtraBars.BarManager barManager;
	private DevExpress.XtraBars.BarDockControl barDockControlTop;
	private DevExpress.XtraBars.BarDockControl barDockControlBottom;
	private DevExpress.XtraBars.BarDockControl barDockControlLeft;
	private DevExpress.XtraBars.BarDockControl barDockControlRight;
	private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonImport;
	private DevExpress.XtraBars.BarButtonItem buttonMenuLink;

	/// <summary>
	/// Hidden from designer serialization and the property grid because it is a runtime delegate. A
	/// handler must invoke the action it receives; otherwise PerformMutation never runs the change.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public Action<Action> MutationHandler { get; set; }

	/// <summary>
	/// Lets the host wrap every data change, for example in its own transaction or undo scope.
	/// Without a handler the change runs directly.
	/// </summary>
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
	/// Raised before any change to the attachment list. Its presence also enables import on an
	/// empty element.
	/// </summary>
	public event EventHandler BeforeImport;

	private void OnBeforeImport(EventArgs args)
	{
		// Edit, delete, clipboard import and file import each raise this before their
		// PerformMutation call.
		EventHandler beforeImport = BeforeImport;
		beforeImport?.Invoke(this, args);
	}

	/// <summary>
	/// Opening on double-click follows the same rule as the Open button: exactly one row must be
	/// selected.
	/// </summary>
	private void attachmentsGridView_DoubleClick(object sender, EventArgs e)
	{
		// Recomputes Enabled from the selection as it is now, so the double-click opens only when
		// exactly one row is selected.
		UpdateUI();
		if (buttonOpen.Enabled)
		{
			buttonOpen.PerformClick();
		}
	}

	private void buttonImport_Click(object sender, EventArgs e)
	{
		// The plain button copies files in; only the drop-down link item passes true.
		coreDoImport(linkDynamically: false);
	}

	private void buttonMenuImport_ItemClick(object sender, ItemClickEventArgs e)
	{
		// The menu entry runs the same path as the button, so it gets the same checks.
		buttonImport_Click(sender, e);
	}

	private void buttonMenuLink_ItemClick(object sender, ItemClickEventArgs e)
	{
		// Even though the menu is shown only when linking is allowed, coreDoImport checks the
		// project setting again.
		coreDoImport(linkDynamically: true);
	}

	/// <summary>
	/// Both plain import and linking come through here. Linking also needs the project setting.
	/// </summary>
	private void coreDoImport(bool linkDynamically)
	{
		UpdateUI();
		// A disabled import button, or linking turned off in the project, ends the call without a
		// message.
		if (!buttonImport.Enabled || linkDynamically && !AllowAttachmentLinking())
		{
			return;
		}
		// Null or empty means the file dialog was cancelled.
		string[] collection = ChooseImportFiles();
		if (collection == null || collection.Length == 0)
		{
			return;
		}
		// The limits are checked on the whole selection before anything is imported.
		CheckAllowedFiles(collection);
		try
		{
			// Raised once for the whole batch. It is inside the try, so refillGrid still runs if a
			// subscriber throws.
			OnBeforeImport(EventArgs.Empty);
			// Each file is its own mutation, and cancellation is checked between files. A cancel
			// keeps the files already imported.
			RunImportProgress(delegate(Action checkCancellation)
			{
				foreach (string filePath in collection)
				{
					checkCancellation();
					PerformMutation(delegate
					{
						// The same linkDynamically choice applies to every file of the selection.
						ImportAttachmentFile(filePath, linkDynamically);
					});
				}
			});
			// The folder is remembered only after the loop finishes without throwing.
			PersistanceHelper.SaveValue("AttachmentImportFolderPath", Path.GetDirectoryName(collection[0]));
		}
		finally
		{
			// This runs in finally so the grid shows whatever was imported, even after a cancel or
			// a failure.
			refillGrid();
		}
	}

	private void buttonImportFromClipboard_Click(object sender, EventArgs e)
	{
		UpdateUI();
		// Visible is true only if an image was on the clipboard at the last UpdateUI, so this also
		// requires one.
		if (buttonImportFromClipboard.Visible && buttonImportFromClipboard.Enabled)
		{
			OnBeforeImport(EventArgs.Empty);
			bool imported = false;
			PerformMutation(delegate
			{
				// The grid is refilled only when the controller reports an import, though
				// BeforeImport has already been raised either way.
				imported = ImportClipboardImage();
			});
			if (imported)
			{
				refillGrid();
			}
		}
	}

	/// <summary>
	/// Counts the grid's data rows, so it is 0 until a data source is set. The tab caption uses it.
	/// </summary>
	private int attachmentCount => attachmentsGridView.DataRowCount;

	/// <summary>
	/// Passed straight through to the layout helper.
	/// </summary>
	internal bool UseContentPadding
	{
		get => _listLayout.UseContentPadding;
		set => _listLayout.UseContentPadding = value;
	}

	public bool AllowImport
	{
		get
		{
			return allowImportVal;
		}
		set
		{
			allowImportVal = value;
			// The setter reapplies button state at once. The constructor's first assignment
			// therefore already runs UpdateUI.
			UpdateUI();
		}
	}

	public bool AllowEdit
	{
		get
		{
			return allowEditVal;
		}
		set
		{
			allowEditVal = value;
			UpdateUI();
		}
	}

	private void buttonEdit_Click(object sender, EventArgs e)
	{
		UpdateUI();
		if (!buttonEdit.Enabled)
		{
			return;
		}
		// Edits go to a clone, so cancelling the dialog leaves the stored attachment untouched.
		// Values are copied back only on OK.
		Attachment attachment = SelectedAttachments().Single();
		// Edit is enabled only when exactly one row is selected, which Single relies on.
		Attachment attachment2 = (Attachment)attachment.Clone();
		if (EditAttachment(attachment2) == DialogResult.OK)
		{
			OnBeforeImport(EventArgs.Empty);
			PerformMutation(delegate
			{
				// Only basic attributes are copied back before the attachment is stored.
				attachment.CopyFrom(attachment2, AttributeMaterialization.Basic);
				attachment.Store(null);
			});
			refillGrid();
		}
	}

	private void buttonDelete_Click(object sender, EventArgs e)
	{
		UpdateUI();
		if (!buttonDelete.Enabled)
		{
			return;
		}
		// The selection is captured before the confirmation dialog, so focus changes during the
		// dialog do not alter what is deleted.
		Attachment[] attachments = SelectedAttachments();
		// The dialog's default button is No, so pressing Enter keeps the attachments.
		if (ConfirmDeleteAttachments() == DialogResult.Yes)
		{
			OnBeforeImport(EventArgs.Empty);
			PerformMutation(delegate
			{
				Attachment[] array = attachments;
				foreach (Attachment attachment in array)
				{
					// All deletions share one mutation, so a host that wraps mutations sees them
					// as one change.
					attachment.Delete();
				}
			});
			refillGrid();
		}
	}

	/// <summary>
	/// Maps selected row handles to row objects. OfType drops anything that is not an Attachment,
	/// nulls included, so the result can be shorter than the selection.
	/// </summary>
	private Attachment[] SelectedAttachments() =>
		attachmentsGridView.GetSelectedRows().Select(rowHandle => attachmentsGridView.GetRow(rowHandle)).OfType<Attachment>().ToArray();

	private void buttonOpen_Click(object sender, EventArgs e)
	{
		UpdateUI();
		if (buttonOpen.Enabled)
		{
			// Open is enabled only for a single selection, so Single holds here.
			Attachment a = SelectedAttachments().Single();
			OpenAttachment(a);
		}
	}

	private void buttonExport_Click(object sender, EventArgs e)
	{
		UpdateUI();
		if (!buttonExport.Enabled)
		{
			return;
		}
		// Taken before the folder dialog opens.
		Attachment[] attachments = SelectedAttachments();
		string folderPath = ChooseExportFolder();
		if (string.IsNullOrEmpty(folderPath))
		{
			return;
		}
		// The folder is saved before copying starts, so it is remembered even if a copy then
		// throws.
		PersistanceHelper.SaveValue("LastAttachmentExportFolderPath", folderPath);
		// The copies run on the UI thread under a wait cursor.
		using (new WaitCursor(this, WaitCursorOption.ShortSleep))
		{
			Attachment[] array = attachments;
			foreach (Attachment attachment in array)
			{
				string fileName = attachment.GetExportFileName();
				string destFilePath = Path.Combine(folderPath, fileName);
				// Existing files of the same name in the target folder are overwritten.
				attachment.FilePath.CopyTo(destFilePath, true);
			}
		}
	}

	/// <summary>
	/// A subclass can supply the list. refillGrid takes a snapshot of it with ToArray.
	/// </summary>
	protected virtual IEnumerable<Attachment> GetAttachments()
	{
		if (_attachmentParent == null)
		{
			return Array.Empty<Attachment>();
		}
		// The cache is invalidated first so the list reflects changes made outside this control.
		_attachmentParent.Project.DataQuerier.CacheManager?.InvalidateData();
		return _attachmentParent.Attachments;
	}

	/// <summary>
	/// Reads the current project setting on each call. Initialize and coreDoImport both ask.
	/// </summary>
	protected virtual bool AllowAttachmentLinking()
	{
		return AppHost.MainHost.Current.CurrentProject.Settings.AllowAttachmentLinking;
	}

	/// <summary>
	/// Every UpdateUI calls this to decide whether the clipboard button shows.
	/// </summary>
	protected virtual bool HasClipboardImage()
	{
		return ClipboardExtensions.SafeContainsImage();
	}

	/// <summary>
	/// The return value tells the clipboard handler whether to refill the grid.
	/// </summary>
	protected virtual bool ImportClipboardImage()
	{
		return AttachmentMainController.ImportImageFromClipboard(_attachmentParent);
	}

	protected virtual void OpenAttachment(Attachment a)
	{
		AttachmentMainController.OpenAttachmentLocally(a);
	}

	protected virtual void ImportAttachmentFile(string path, bool linked)
	{
		AttachmentMainController.ImportFile(path, linked, _attachmentParent);
	}

	/// <summary>
	/// Checks the paths against the current project's limits. coreDoImport calls this before
	/// raising BeforeImport.
	/// </summary>
	protected virtual void CheckAllowedFiles(string[] paths)
	{
		AttachmentLimitController attachmentLimits = new AttachmentLimitController(AppHost.MainHost.Current.CurrentProject);
		attachmentLimits.CheckAllowed(paths);
	}

	protected virtual string[] ChooseImportFiles()
	{
		// Used both as the stored value's default and as the fallback below.
		string defaultImportPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		string attachmentImportPath = PersistanceHelper.RestoreValue("AttachmentImportFolderPath", defaultImportPath) as string;
		// Falls back to Documents when the remembered folder is missing or no longer exists.
		if (string.IsNullOrEmpty(attachmentImportPath) || !Directory.Exists(attachmentImportPath))
		{
			attachmentImportPath = defaultImportPath;
		}
		OpenFileDialog fileDialog = new OpenFileDialog();
		// Without a project-specific filter, all files are offered.
		fileDialog.Filter = new AttachmentLimitController(AppHost.MainHost.Current.CurrentProject).GetOpenFilter() ?? (Resources.SR_AttachmentsControl_buttonImportClick_AllFiles + "|*.*");
		// Selects the first entry of whichever filter was set.
		fileDialog.FilterIndex = 0;
		fileDialog.InitialDirectory = attachmentImportPath;
		fileDialog.CheckFileExists = true;
		fileDialog.Multiselect = true;
		using (fileDialog)
		{
			// Returns every chosen file, or null when the dialog is cancelled.
			return fileDialog.ShowDialog(this) == DialogResult.OK ? fileDialog.FileNames : null;
		}
	}

	/// <summary>
	/// The worker receives a callback that throws once the user has cancelled the progress dialog.
	/// </summary>
	protected virtual void RunImportProgress(Action<Action> work)
	{
		// The worker delegate hands work a callback that checks the progress object's cancellation
		// state.
		BackgroundWorkerLongProgressGuiParameters p = new BackgroundWorkerLongProgressGuiParameters();
		p.Worker = delegate
		{
			work(delegate
			{
				p.ThrowIfCancellationPending();
			});
		};
		p.CancellationMode = ProgressCancellationMode.Cancelable;
		// No code runs in the using body. Creating and disposing the progress object is all this
		// method does.
		using (new BackgroundWorkerLongProgressGui(p))
		{
		}
	}

	protected virtual string ChooseExportFolder()
	{
		FolderBrowserDialog dlg = new FolderBrowserDialog();
		// Starts in the last export folder, or in Documents if none is stored.
		dlg.SelectedPath = PersistanceHelper.RestoreValue("LastAttachmentExportFolderPath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
		using (dlg)
		{
			return dlg.ShowDialog(this) == DialogResult.OK ? dlg.SelectedPath : null;
		}
	}

	protected virtual DialogResult EditAttachment(Attachment attachment)
	{
		using AttachmentEditForm form = new AttachmentEditForm();
		// The form receives the clone prepared by buttonEdit_Click, not the stored attachment.
		form.Initialize(_elementToEdit, attachment);
		return form.ShowDialog(this);
	}

	protected virtual DialogResult ConfirmDeleteAttachments()
	{
		// Yes and No are relabelled with the Delete and Cancel resource texts. Only Yes leads to
		// deletion.
		return MyMessageBox.Show(new MyMessageBoxInformation
		{
			Owner = this,
			Text = Resources.SR_AttachmentsControl_buttonDeleteClick_DoYouReallyWantToDeleteTheSelectedAttachments,
			Caption = AppVersionInfo.AppName,
			Buttons = MessageBoxButtons.YesNo,
			Icon = MessageBoxIcon.Question,
			DefaultButton = MessageBoxDefaultButton.Button2
		}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));
	}

	public AttachmentsControl()
	{
		InitializeComponent();
		// Must come after InitializeComponent, which creates the controls it is given.
		_listLayout = new AttachmentListLayout(this, contentTablePanel, attachmentsGridView, textRepositoryItemMemoEdit);
		AllowImport = true;
		AllowEdit = true;
		// Returns a callback that remeasures the six buttons. ApplyAttachmentMetrics calls it
		// after every margin change.
		_remeasureAttachments = ResourceButtonSizes.Bind(typeof(AttachmentsControl), new SimpleButton[6] { buttonImport, buttonEdit, buttonDelete, buttonOpen, buttonExport, buttonImportFromClipboard }, true, false);
		// Runs once Bind has returned, so this first call also remeasures the buttons.
		ApplyAttachmentMetrics();
		// Column widths depend on the grid's size, so each resize refits them.
		attachmentsGridControl.SizeChanged += delegate
		{
			FitAttachmentColumns();
		};
		// DPI and font changes alter both the margins and the text widths, so both are recomputed.
		base.DpiChangedAfterParent += delegate
		{
			ApplyAttachmentMetrics();
			FitAttachmentColumns();
		};
		base.FontChanged += delegate
		{
			ApplyAttachmentMetrics();
			FitAttachmentColumns();
		};
	}

	/// <summary>
	/// Recomputes every button from write permission, the Allow flags and the current selection.
	/// Handlers call this first and then re-check Enabled, so a stale button state cannot run an
	/// action.
	/// </summary>
	public override void UpdateUI()
	{
		base.UpdateUI();
		// Without an element nothing is writable, so Edit, Import and Delete stay off.
		bool elementWritable = _elementToEdit != null && ControlsAreWritable(_elementToEdit);
		// Taken once so that every button below judges the same selection.
		var selectedAttachments = SelectedAttachments();
		buttonEdit.Enabled = (elementWritable && AllowEdit && selectedAttachments.Length == 1);
		// Open and Export need no write permission. For example, a writable element with AllowEdit
		// and two selected rows gives Edit off, Open off, Delete on and Export on.
		buttonOpen.Enabled = (selectedAttachments.Length == 1);
		// Import stays possible for an empty or null element when a BeforeImport subscriber
		// exists, because that subscriber can create the element first.
		buttonImport.Enabled = (elementWritable && AllowImport && (!DBObjectBase.IsNullOrEmpty(_elementToEdit) || BeforeImport != null));
		// The clipboard button shows only while import is possible and an image is present.
		bool importFromClipboardVisible = buttonImport.Enabled && HasClipboardImage();
		buttonImportFromClipboard.Visible = importFromClipboardVisible;
		// Row 5 holds the clipboard button. It is hidden together with the button so that no empty
		// row keeps its space.
		actionsTablePanel.Rows[5].Visible = importFromClipboardVisible;
		// Gets the same enabled state as the main import button.
		buttonImportFromClipboard.Enabled = buttonImport.Enabled;
		buttonDelete.Enabled = (elementWritable && AllowEdit && (selectedAttachments.Length != 0));
		buttonExport.Enabled = (selectedAttachments.Length != 0);
		// Reapplied on every call because the Export margin depends on whether the clipboard
		// button is visible.
		ApplyAttachmentMetrics();
	}

	/// <summary>
	/// Passing null clears the control and refreshes the count to the empty list. The grid is
	/// reloaded lazily through checkAndInitialize.
	/// </summary>
	public void Initialize(IAttachmentAware attachmentParent)
	{
		// The parent is expected to also be a DBObjectBase. Otherwise this cast throws.
		_elementToEdit = (DBObjectBase)attachmentParent;
		_attachmentParent = attachmentParent;
		_initialized = false;
		// Old rows are cleared before anything new loads, so a previous element's attachments
		// never stay on screen.
		attachmentsGridControl.DataSource = null;
		if (_attachmentParent == null)
		{
			// No parent means nothing to load. The count is reported from the now empty grid,
			// which gives 0.
			OnNeedUpdateAttachmentCount(EventArgs.Empty);
		}
		else
		{
			// Loads at once, because _initialized was just cleared.
			checkAndInitialize();
		}
		// The drop-down arrow and menu follow the project's linking setting for this parent.
		bool attachmentLinkingAllowed = _attachmentParent != null && AllowAttachmentLinking();
		// The drop-down arrow with the link option appears only when linking is allowed for a
		// non-null parent.
		buttonImport.DropDownArrowStyle = ((!attachmentLinkingAllowed) ? DropDownArrowStyle.Hide : DropDownArrowStyle.Show);
		buttonImport.DropDownControl = (attachmentLinkingAllowed ? ((IDXDropDownControl)newPopupMenu) : null);
		UpdateUI();
	}

	/// <summary>
	/// Hooks the hosting form's activation, because clipboard content and permissions can change
	/// while the app is elsewhere. Any previous form is unhooked first, so a reload never
	/// subscribes twice.
	/// </summary>
	private void AttachmentsControl_Load(object sender, EventArgs e)
	{
		// Skipped at design time, where there is no project or parent.
		if (!DesignModeHelper.IsDesignMode)
		{
			DisconnectActivationForm();
			_activationForm = FindForm();
			if (_activationForm != null)
			{
				_activationForm.Activated += ActivationForm_UpdateUI;
				_activationForm.GotFocus += ActivationForm_UpdateUI;
			}
			// Load may come after Initialize, so the grid is filled here if it has not been yet.
			checkAndInitialize();
			// Column fitting needs a handle, which exists by the time Load runs.
			FitAttachmentColumns();
			UpdateUI();
		}
	}

	private void DisconnectActivationForm()
	{
		if (_activationForm != null)
		{
			_activationForm.Activated -= ActivationForm_UpdateUI;
			_activationForm.GotFocus -= ActivationForm_UpdateUI;
			_activationForm = null;
		}
	}

	private void ActivationForm_UpdateUI(object sender, EventArgs e)
	{
		UpdateUI();
	}

	private void AttachmentsControl_VisibleChanged(object sender, EventArgs e)
	{
		// Each time the control becomes visible, loading, column fit and button state are brought
		// up to date.
		if (!DesignModeHelper.IsDesignMode && Visible)
		{
			checkAndInitialize();
			FitAttachmentColumns();
			UpdateUI();
		}
	}

	/// <summary>
	/// Loads the grid once per parent. Load, visibility and count requests all funnel here until
	/// refillGrid sets _initialized.
	/// </summary>
	private void checkAndInitialize()
	{
		// Does nothing for a null parent or when the grid is already loaded.
		if (!_initialized && _attachmentParent != null)
		{
			refillGrid();
		}
	}

	/// <summary>
	/// The count and the button states depend on the new rows, so they are refreshed after the data
	/// source is set.
	/// </summary>
	private void refillGrid()
	{
		// Binds to an array snapshot, so later changes to the parent show only after the next
		// refill.
		Attachment[] attachments = GetAttachments().ToArray();
		attachmentsGridControl.DataSource = attachments;
		// Set before the count and UI refresh, which may call back into checkAndInitialize, so the
		// grid does not reload again.
		_initialized = true;
		FitAttachmentColumns();
		OnNeedUpdateAttachmentCount(EventArgs.Empty);
		UpdateUI();
	}

	public event EventHandler NeedUpdateAttachmentCount;

	/// <summary>
	/// A subscriber takes precedence. Otherwise the count is written into the caption of the
	/// nearest enclosing tab page, if there is one.
	/// </summary>
	private void OnNeedUpdateAttachmentCount(EventArgs args)
	{
		// A subscriber receives the event and the tab caption is left alone.
		EventHandler updAttachCnt = this.NeedUpdateAttachmentCount;
		if (updAttachCnt != null)
		{
			updAttachCnt(this, args);
			return;
		}
		Control parent = base.Parent;
		// Walks up the parent chain until it reaches an XtraTabPage or runs out of parents.
		while (parent != null && !(parent is DevExpress.XtraTab.XtraTabPage))
		{
			parent = parent.Parent;
		}
		if (parent != null)
		{
			// Writes the grid's data row count into the caption through the AttachmentCount format
			// string.
			parent.Text = string.Format(Resources.AttachmentCount, attachmentCount);
		}
	}

	/// <summary>
	/// With force, the next call reloads from the parent instead of reusing the loaded rows.
	/// </summary>
	public void UpdateAttachmentCount(bool force)
	{
		// Clearing the flag turns the call below into a full reload.
		if (force)
		{
			_initialized = false;
		}
		UpdateAttachmentCount();
	}

	public void UpdateAttachmentCount()
	{
		// An unloaded parent is loaded first, and the load reports the count itself. Otherwise
		// only the count is reported.
		if (!_initialized && _attachmentParent != null)
		{
			checkAndInitialize();
		}
		else
		{
			OnNeedUpdateAttachmentCount(EventArgs.Empty);
		}
	}

	private void ApplyAttachmentMetrics()
	{
		// Logical values are scaled by the control's DPI. At 144 DPI the 6 becomes 9 and the 18
		// becomes 27 pixels.
		attachmentsGridControl.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), 0);
		buttonImport.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(18));
		buttonEdit.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
		buttonDelete.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
		buttonOpen.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
		// The 19-pixel gap under Export only separates it from the clipboard button, so it
		// collapses when that button is hidden.
		buttonExport.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(buttonImportFromClipboard.Visible ? 19 : 0));
		// The last button needs no gap below it.
		buttonImportFromClipboard.Margin = Padding.Empty;
		_remeasureAttachments?.Invoke();
	}

	private void FitAttachmentColumns()
	{
		// Text cannot be measured against the grid before its handle exists.
		if (!IsHandleCreated)
		{
			return;
		}
		// The size and date columns get floors of 70 and 120 logical pixels.
		FitAttachmentColumn(attachmentsGridView, sizeGridColumn, 70);
		FitAttachmentColumn(attachmentsGridView, gridColumn3, 120);
	}

	/// <summary>
	/// Sizes a column to fit its header and up to the first 50 rows, never below the given minimum.
	/// Header text gets 20 logical pixels of slack and cell text 16. If the grid then draws the
	/// column wider or narrower than asked by more than 2 pixels, the width is scaled back. For
	/// example, a request of 140 drawn as 175 becomes round(140 * 140 / 175) = 112, so that it
	/// draws close to 140.
	/// </summary>
	internal static void FitAttachmentColumn(GridView view, GridColumn column, int logicalMinimum)
	{
		GridControl grid = view.GridControl;
		// Header and cell text are measured with their own fonts, since they can differ.
		Font header = view.Appearance.HeaderPanel.GetFont(), cell = view.Appearance.Row.GetFont();
		int width = TextRenderer.MeasureText(column.GetTextCaption(), header, Size.Empty,
			TextFormatFlags.SingleLine).Width + grid.LogicalToDeviceUnits(20);
		// Only the first 50 rows are measured, so large lists stay cheap to lay out. A wider value
		// further down is not measured.
		for (int i = 0; i < Math.Min(view.DataRowCount, 50); i++)
		{
			string value = view.GetRowCellDisplayText(i, column);
			if (!string.IsNullOrEmpty(value))
			{
				width = Math.Max(width, TextRenderer.MeasureText(value, cell, Size.Empty,
					TextFormatFlags.SingleLine).Width + grid.LogicalToDeviceUnits(16));
			}
		}
		// For example, at 96 DPI a header measuring 40 needs 60, and a cell measuring 80 needs 96.
		// The width becomes 96, which is above the floor of 70.
		int minimum = grid.LogicalToDeviceUnits(logicalMinimum);
		int measured = Math.Max(minimum, width);
		// The width is applied and laid out first, so the drawn bounds below reflect it.
		column.Width = measured;
		view.LayoutChanged();
		// After LayoutChanged the view info holds the drawn bounds. A zero width means the column
		// is not laid out yet, so no correction is made.
		if (view.GetViewInfo() is GridViewInfo viewInfo && viewInfo.ColumnsInfo[column] is { } info &&
			info.Bounds.Width > 0 && Math.Abs(info.Bounds.Width - measured) > 2)
		{
			// The floor here is the logical minimum, not the device one, because this value goes
			// through the grid's own scaling.
			column.Width = Math.Max(logicalMinimum,
				(int)Math.Round((double)measured * column.Width / info.Bounds.Width));
			view.LayoutChanged();
		}
	}

	/// <summary>
	/// Size and date columns show formatted text, so they sort on the underlying FileSize and
	/// FileChangeDate. Other columns keep the default sort.
	/// </summary>
	private void attributesGridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
	{
		// Rows that are not attachments keep the grid's default comparison.
		if (!(e.RowObject1 is Attachment a) || !(e.RowObject2 is Attachment b))
		{
			return;
		}
		if (e.Column == sizeGridColumn)
		{
			// Compares the numeric size, so 900 bytes sorts before 2 KB even though the printed
			// texts might sort the other way.
			e.Result = a.FileSize.CompareTo(b.FileSize);
		}
		else if (e.Column == gridColumn3)
		{
			e.Result = a.FileChangeDate.CompareTo(b.FileChangeDate);
		}
		else
		{
			return;
		}
		// Marked handled only for the two custom-sorted columns.
		e.Handled = true;
	}

	/// <summary>
	/// Moving the focused row can change what Edit, Open and Delete allow.
	/// </summary>
	private void attachmentsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
	{
		UpdateUI();
	}

	/// <summary>
	/// Selection drives every count-based button rule in UpdateUI.
	/// </summary>
	private void attachmentsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
	{
		UpdateUI();
	}

	private void AttachmentsControl_Enter(object sender, EventArgs e)
	{
		// Entering the control refreshes buttons, for example after clipboard content has changed
		// elsewhere.
		if (!DesignModeHelper.IsDesignMode)
		{
			UpdateUI();
		}
	}

	private void attachmentsGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
	{
		// Dynamically linked attachments are drawn in blue to tell them apart from copied ones.
		Attachment a = attachmentsGridView.GetRow(e.RowHandle) as Attachment;
		if (a != null && a.IsDynamicallyLinked)
		{
			e.Appearance.ForeColor = Color.Blue;
			// The grid applies ForeColor only when UseForeColor is set.
			e.Appearance.Options.UseForeColor = true;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			// Unhooks the form events so the form does not keep this disposed control alive.
			DisconnectActivationForm();
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the grid and buttons. Its last part places the grid in column 0 of contentTablePanel
	/// and actionsTablePanel in an auto-sized column 1 with six auto-sized rows, row 5 holding the
	/// clipboard button. The margins set here are unscaled; ApplyAttachmentMetrics replaces them
	/// with DPI-scaled values.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(AttachmentsControl));
		buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		buttonOpen = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		attachmentsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
		attachmentsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
		modifiedAtGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
		sizeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
		gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
		nonVisibleFileExists = new DevExpress.XtraGrid.Columns.GridColumn();
		nonVisibleSizeNumeric = new DevExpress.XtraGrid.Columns.GridColumn();
		nonVisibleFileChangeDate = new DevExpress.XtraGrid.Columns.GridColumn();
		buttonImportFromClipboard = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		buttonExport = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		newPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
		buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
		buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
		barManager = new DevExpress.XtraBars.BarManager(components);
		barDockControlTop = new DevExpress.XtraBars.BarDockControl();
		barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
		barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
		barDockControlRight = new DevExpress.XtraBars.BarDockControl();
		buttonImport = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
		((System.ComponentModel.ISupportInitialize)(attachmentsGridControl)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(attachmentsGridView)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(newPopupMenu)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
		actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)(actionsTablePanel)).BeginInit();
		contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
		textRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
		((System.ComponentModel.ISupportInitialize)(contentTablePanel)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(textRepositoryItemMemoEdit)).BeginInit();
		SuspendLayout();
		// 
		// buttonEdit
		// 
		resources.ApplyResources(buttonEdit, "buttonEdit");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonEdit.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonEdit.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonEdit)).Appearance.Options.UseFont = true;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonEdit)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonEdit.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonEdit)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonEdit.ImageOptions.SvgImage")));
		buttonEdit.Name = "buttonEdit";
		buttonEdit.WantDrawFocusRectangle = true;
		buttonEdit.Click += buttonEdit_Click;
		// 
		// buttonDelete
		// 
		resources.ApplyResources(buttonDelete, "buttonDelete");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonDelete.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonDelete.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonDelete)).Appearance.Options.UseFont = true;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonDelete)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonDelete.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonDelete)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonDelete.ImageOptions.SvgImage")));
		buttonDelete.Name = "buttonDelete";
		buttonDelete.WantDrawFocusRectangle = true;
		buttonDelete.Click += buttonDelete_Click;
		// 
		// buttonOpen
		// 
		resources.ApplyResources(buttonOpen, "buttonOpen");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOpen.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOpen.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOpen.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOpen.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpen.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonOpen)).Appearance.Options.UseFont = true;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonOpen)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonOpen.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonOpen)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOpen.ImageOptions.SvgImage")));
		buttonOpen.Name = "buttonOpen";
		buttonOpen.WantDrawFocusRectangle = true;
		buttonOpen.Click += buttonOpen_Click;
		// 
		// attachmentsGridControl
		// 
		resources.ApplyResources(attachmentsGridControl, "attachmentsGridControl");
		attachmentsGridControl.Cursor = Cursors.Default;
		attachmentsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("attachmentsGridControl.EmbeddedNavigator.AccessibleDescription");
		attachmentsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("attachmentsGridControl.EmbeddedNavigator.AccessibleName");
		attachmentsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
		attachmentsGridControl.EmbeddedNavigator.Anchor = ((AnchorStyles)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.Anchor")));
		attachmentsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.BackgroundImage")));
		attachmentsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((ImageLayout)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
		attachmentsGridControl.EmbeddedNavigator.ImeMode = ((ImeMode)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.ImeMode")));
		attachmentsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.MaximumSize")));
		attachmentsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.TextLocation")));
		attachmentsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("attachmentsGridControl.EmbeddedNavigator.ToolTip");
		attachmentsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("attachmentsGridControl.EmbeddedNavigator.ToolTipIconType")));
		attachmentsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("attachmentsGridControl.EmbeddedNavigator.ToolTipTitle");
		attachmentsGridControl.MainView = attachmentsGridView;
		attachmentsGridControl.Name = "attachmentsGridControl";
		attachmentsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.attachmentsGridView});
		// 
		// attachmentsGridView
		// 
		resources.ApplyResources(attachmentsGridView, "attachmentsGridView");
		attachmentsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.modifiedAtGridColumn,
        this.sizeGridColumn,
        this.gridColumn3,
        this.nonVisibleFileExists,
        this.nonVisibleSizeNumeric,
        this.nonVisibleFileChangeDate});
		attachmentsGridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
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
		attachmentsGridView.RowCellStyle += attachmentsGridView_RowCellStyle;
		attachmentsGridView.SelectionChanged += attachmentsGridView_SelectionChanged;
		attachmentsGridView.FocusedRowChanged += attachmentsGridView_FocusedRowChanged;
		attachmentsGridView.CustomColumnSort += attributesGridView_CustomColumnSort;
		attachmentsGridView.DoubleClick += attachmentsGridView_DoubleClick;
		// 
		// modifiedAtGridColumn
		// 
		resources.ApplyResources(modifiedAtGridColumn, "modifiedAtGridColumn");
		modifiedAtGridColumn.FieldName = "UserReadableName";
		((DevExpress.Utils.ImageCollectionImageOptions)(modifiedAtGridColumn.ImageOptions)).ImageIndex = ((int)(resources.GetObject("modifiedAtGridColumn.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(modifiedAtGridColumn.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("modifiedAtGridColumn.ImageOptions.SvgImage")));
		modifiedAtGridColumn.Name = "modifiedAtGridColumn";
		// 
		// sizeGridColumn
		// 
		resources.ApplyResources(sizeGridColumn, "sizeGridColumn");
		sizeGridColumn.FieldName = "PrintableFileSize";
		((DevExpress.Utils.ImageCollectionImageOptions)(sizeGridColumn.ImageOptions)).ImageIndex = ((int)(resources.GetObject("sizeGridColumn.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(sizeGridColumn.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("sizeGridColumn.ImageOptions.SvgImage")));
		sizeGridColumn.Name = "sizeGridColumn";
		sizeGridColumn.OptionsColumn.FixedWidth = true;
		// 
		// gridColumn3
		// 
		resources.ApplyResources(gridColumn3, "gridColumn3");
		gridColumn3.FieldName = "FormattedFileChangeDate";
		((DevExpress.Utils.ImageCollectionImageOptions)(gridColumn3.ImageOptions)).ImageIndex = ((int)(resources.GetObject("gridColumn3.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(gridColumn3.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn3.ImageOptions.SvgImage")));
		gridColumn3.Name = "gridColumn3";
		gridColumn3.OptionsColumn.FixedWidth = true;
		// 
		// nonVisibleFileExists
		// 
		resources.ApplyResources(nonVisibleFileExists, "nonVisibleFileExists");
		nonVisibleFileExists.FieldName = "FileExists";
		((DevExpress.Utils.ImageCollectionImageOptions)(nonVisibleFileExists.ImageOptions)).ImageIndex = ((int)(resources.GetObject("nonVisibleFileExists.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(nonVisibleFileExists.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("nonVisibleFileExists.ImageOptions.SvgImage")));
		nonVisibleFileExists.Name = "nonVisibleFileExists";
		// 
		// nonVisibleSizeNumeric
		// 
		resources.ApplyResources(nonVisibleSizeNumeric, "nonVisibleSizeNumeric");
		nonVisibleSizeNumeric.FieldName = "FileSize";
		((DevExpress.Utils.ImageCollectionImageOptions)(nonVisibleSizeNumeric.ImageOptions)).ImageIndex = ((int)(resources.GetObject("nonVisibleSizeNumeric.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(nonVisibleSizeNumeric.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("nonVisibleSizeNumeric.ImageOptions.SvgImage")));
		nonVisibleSizeNumeric.Name = "nonVisibleSizeNumeric";
		// 
		// nonVisibleFileChangeDate
		// 
		resources.ApplyResources(nonVisibleFileChangeDate, "nonVisibleFileChangeDate");
		nonVisibleFileChangeDate.FieldName = "FileChangeDate";
		((DevExpress.Utils.ImageCollectionImageOptions)(nonVisibleFileChangeDate.ImageOptions)).ImageIndex = ((int)(resources.GetObject("nonVisibleFileChangeDate.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(nonVisibleFileChangeDate.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("nonVisibleFileChangeDate.ImageOptions.SvgImage")));
		nonVisibleFileChangeDate.Name = "nonVisibleFileChangeDate";
		// 
		// buttonImportFromClipboard
		// 
		resources.ApplyResources(buttonImportFromClipboard, "buttonImportFromClipboard");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonImportFromClipboard.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonImportFromClipboard.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonImportFromClipboard.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonImportFromClipboard.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonImportFromClipboard.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImportFromClipboard)).Appearance.Options.UseFont = true;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonImportFromClipboard)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonImportFromClipboard.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonImportFromClipboard)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonImportFromClipboard.ImageOptions.SvgImage")));
		buttonImportFromClipboard.Name = "buttonImportFromClipboard";
		buttonImportFromClipboard.WantDrawFocusRectangle = true;
		buttonImportFromClipboard.Click += buttonImportFromClipboard_Click;
		// 
		// buttonExport
		// 
		resources.ApplyResources(buttonExport, "buttonExport");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExport.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonExport.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonExport.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonExport.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonExport.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonExport)).Appearance.Options.UseFont = true;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonExport)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonExport.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonExport)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonExport.ImageOptions.SvgImage")));
		buttonExport.Name = "buttonExport";
		buttonExport.WantDrawFocusRectangle = true;
		buttonExport.Click += buttonExport_Click;
		// 
		// newPopupMenu
		// 
		newPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.buttonMenuImport),
        new DevExpress.XtraBars.LinkPersistInfo(this.buttonMenuLink)});
		newPopupMenu.Manager = barManager;
		newPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta = ((int)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta")));
		newPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta")));
		newPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode")));
		newPopupMenu.MenuAppearance.HeaderItemAppearance.Image = ((System.Drawing.Image)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.Image")));
		newPopupMenu.Name = "newPopupMenu";
		// 
		// buttonMenuImport
		// 
		resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
		buttonMenuImport.Id = 0;
		((DevExpress.Utils.ImageCollectionImageOptions)(buttonMenuImport.ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(buttonMenuImport.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
		buttonMenuImport.Name = "buttonMenuImport";
		buttonMenuImport.ItemClick += buttonMenuImport_ItemClick;
		// 
		// buttonMenuLink
		// 
		resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
		buttonMenuLink.Id = 1;
		((DevExpress.Utils.ImageCollectionImageOptions)(buttonMenuLink.ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(buttonMenuLink.ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
		buttonMenuLink.Name = "buttonMenuLink";
		buttonMenuLink.ItemClick += buttonMenuLink_ItemClick;
		// 
		// barManager
		// 
		barManager.DockControls.Add(barDockControlTop);
		barManager.DockControls.Add(barDockControlBottom);
		barManager.DockControls.Add(barDockControlLeft);
		barManager.DockControls.Add(barDockControlRight);
		barManager.Form = this;
		barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
        this.buttonMenuImport,
        this.buttonMenuLink});
		barManager.MaxItemId = 2;
		// 
		// barDockControlTop
		// 
		resources.ApplyResources(barDockControlTop, "barDockControlTop");
		barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
		barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
		barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
		barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
		barDockControlTop.CausesValidation = false;
		barDockControlTop.Manager = barManager;
		// 
		// barDockControlBottom
		// 
		resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
		barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
		barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
		barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
		barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
		barDockControlBottom.CausesValidation = false;
		barDockControlBottom.Manager = barManager;
		// 
		// barDockControlLeft
		// 
		resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
		barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
		barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
		barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
		barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
		barDockControlLeft.CausesValidation = false;
		barDockControlLeft.Manager = barManager;
		// 
		// barDockControlRight
		// 
		resources.ApplyResources(barDockControlRight, "barDockControlRight");
		barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
		barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
		barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
		barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
		barDockControlRight.CausesValidation = false;
		barDockControlRight.Manager = barManager;
		// 
		// buttonImport
		// 
		resources.ApplyResources(buttonImport, "buttonImport");
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonImport.Appearance.Font")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonImport.Appearance.FontSizeDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonImport.Appearance.FontStyleDelta")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonImport.Appearance.GradientMode")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonImport.Appearance.Image")));
		((DevExpress.XtraEditors.BaseStyleControl)(buttonImport)).Appearance.Options.UseFont = true;
		buttonImport.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Show;
		buttonImport.DropDownControl = newPopupMenu;
		((DevExpress.Utils.ImageCollectionImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonImport)).ImageOptions)).ImageIndex = ((int)(resources.GetObject("buttonImport.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(((DevExpress.XtraEditors.SimpleButton)(buttonImport)).ImageOptions)).SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonImport.ImageOptions.SvgImage")));
		buttonImport.MenuManager = barManager;
		buttonImport.Name = "buttonImport";
		buttonImport.Click += buttonImport_Click;
		// 
		// AttachmentsControl
		// 
		resources.ApplyResources(this, "$this");
		Appearance.Font = ((System.Drawing.Font)(resources.GetObject("AttachmentsControl.Appearance.Font")));
		Appearance.FontSizeDelta = ((int)(resources.GetObject("AttachmentsControl.Appearance.FontSizeDelta")));
		Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("AttachmentsControl.Appearance.FontStyleDelta")));
		Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttachmentsControl.Appearance.GradientMode")));
		Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AttachmentsControl.Appearance.Image")));
		Appearance.Options.UseFont = true;
		AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(buttonImport);
		Controls.Add(attachmentsGridControl);
		Controls.Add(buttonEdit);
		Controls.Add(buttonImportFromClipboard);
		Controls.Add(buttonExport);
		Controls.Add(buttonOpen);
		Controls.Add(buttonDelete);
		Controls.Add(barDockControlLeft);
		Controls.Add(barDockControlRight);
		Controls.Add(barDockControlBottom);
		Controls.Add(barDockControlTop);
		Name = "AttachmentsControl";
		Load += AttachmentsControl_Load;
		VisibleChanged += AttachmentsControl_VisibleChanged;
		Enter += AttachmentsControl_Enter;
		Controls.Add(contentTablePanel);
		contentTablePanel.Name = "contentTablePanel";
		contentTablePanel.Dock = DockStyle.Fill;
		contentTablePanel.Padding = Padding.Empty;
		contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		contentTablePanel.Controls.Add(attachmentsGridControl);
		contentTablePanel.SetRow(attachmentsGridControl, 0);
		contentTablePanel.SetColumn(attachmentsGridControl, 0);
		attachmentsGridControl.Dock = DockStyle.Fill;
		attachmentsGridControl.Margin = Padding.Empty;
		attachmentsGridControl.TabIndex = 0;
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
		attachmentsGridView.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		contentTablePanel.Controls.Add(actionsTablePanel);
		contentTablePanel.SetRow(actionsTablePanel, 0);
		contentTablePanel.SetColumn(actionsTablePanel, 1);
		attachmentsGridControl.Margin = new Padding(0, 0, 6, 0);
		actionsTablePanel.Name = "actionsTablePanel";
		actionsTablePanel.Dock = DockStyle.Top;
		actionsTablePanel.AutoSize = true;
		actionsTablePanel.Padding = Padding.Empty;
		actionsTablePanel.Margin = Padding.Empty;
		actionsTablePanel.TabIndex = 1;
		actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonImport);
		actionsTablePanel.SetRow(buttonImport, 0);
		actionsTablePanel.SetColumn(buttonImport, 0);
		buttonImport.Dock = DockStyle.Fill;
		buttonImport.Margin = new Padding(0, 0, 0, 18);
		buttonImport.TabIndex = 0;
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonEdit);
		actionsTablePanel.SetRow(buttonEdit, 1);
		actionsTablePanel.SetColumn(buttonEdit, 0);
		buttonEdit.Dock = DockStyle.Fill;
		buttonEdit.Margin = new Padding(0, 0, 0, 6);
		buttonEdit.TabIndex = 1;
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonDelete);
		actionsTablePanel.SetRow(buttonDelete, 2);
		actionsTablePanel.SetColumn(buttonDelete, 0);
		buttonDelete.Dock = DockStyle.Fill;
		buttonDelete.Margin = new Padding(0, 0, 0, 6);
		buttonDelete.TabIndex = 2;
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonOpen);
		actionsTablePanel.SetRow(buttonOpen, 3);
		actionsTablePanel.SetColumn(buttonOpen, 0);
		buttonOpen.Dock = DockStyle.Fill;
		buttonOpen.Margin = new Padding(0, 0, 0, 6);
		buttonOpen.TabIndex = 3;
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonExport);
		actionsTablePanel.SetRow(buttonExport, 4);
		actionsTablePanel.SetColumn(buttonExport, 0);
		buttonExport.Dock = DockStyle.Fill;
		buttonExport.Margin = new Padding(0, 0, 0, 19);
		buttonExport.TabIndex = 4;
		actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		actionsTablePanel.Controls.Add(buttonImportFromClipboard);
		actionsTablePanel.SetRow(buttonImportFromClipboard, 5);
		actionsTablePanel.SetColumn(buttonImportFromClipboard, 0);
		buttonImportFromClipboard.Dock = DockStyle.Fill;
		buttonImportFromClipboard.Margin = Padding.Empty;
		buttonImportFromClipboard.TabIndex = 5;
		((System.ComponentModel.ISupportInitialize)(actionsTablePanel)).EndInit();
		((System.ComponentModel.ISupportInitialize)(contentTablePanel)).EndInit();
		((System.ComponentModel.ISupportInitialize)(textRepositoryItemMemoEdit)).EndInit();
		((System.ComponentModel.ISupportInitialize)(attachmentsGridControl)).EndInit();
		((System.ComponentModel.ISupportInitialize)(attachmentsGridView)).EndInit();
		((System.ComponentModel.ISupportInitialize)(newPopupMenu)).EndInit();
		((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
