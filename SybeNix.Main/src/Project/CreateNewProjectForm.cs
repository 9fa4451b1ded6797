/*
 * Dialog that collects a new project name, copies a template folder into the projects folder,
 * gives the copy its own unique ID and then opens it. Each text change calls UpdateUI, which
 * enables OK only for a non-empty, valid directory name that does not already exist. OK runs the
 * creation on a non-cancelable background progress dialog, and the created project is opened only
 * if the worker finished. The example-values check box chooses the template; its state is restored
 * when the form loads and saved when it closes. Fonts, paddings and the client size are recomputed
 * on load and on DPI or font changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;
using ZetaShortPaths;

namespace SybeNix.Main.Project;

/// <summary>
/// Form offering new project creation.
/// </summary>
public partial class CreateNewProjectForm: ExtendedFormBase, ICopyFileEventsSink2
{
	/// <summary>
	/// Re-measures OK and Cancel; it is called with ?. so any call made before the constructor
	/// assigns it is skipped.
	/// </summary>
	private readonly Action _remeasureCreateFooter;

	public CreateNewProjectForm()
	{
		InitializeComponent();

		nameTextBox.UseContentBasedHeight = true;
		_remeasureCreateFooter = ResourceButtonSizes.Bind(
			typeof( CreateNewProjectForm ),
			[ buttonOK, buttonCancel ],
			verticalPadding: true,
			minimumHeightForViewportButtons: false );
	}

	/// <summary>
	/// Files are copied in one block, and the byte-progress callback below does nothing.
	/// </summary>
	bool ICopyFileEventsSink.CopyOneFileInOneBlock => true;

	/// <summary>
	/// Returns true only for a source folder with neither the Hidden nor the System attribute, e.g.
	/// a Hidden folder yields false.
	/// </summary>
	bool ICopyFileEventsSink2.OnProgressFolder( DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath )
	{
		return ( sourceFolderPath.Attributes & FileAttributes.Hidden ) == 0
			&& ( sourceFolderPath.Attributes & FileAttributes.System ) == 0;
	}

	/// <summary>
	/// Applies the same Hidden/System test to each source file.
	/// </summary>
	bool ICopyFileEventsSink2.OnProgressFile( FileInfo sourceFilePath, FileInfo destinationFilePath )
	{
		return ( sourceFilePath.Attributes & FileAttributes.Hidden ) == 0
			&& ( sourceFilePath.Attributes & FileAttributes.System ) == 0;
	}

	void ICopyFileEventsSink.OnProgress( string sourcePath, string destinationPath, long totalBytes, long bytesCopied )
	{
	}

	public override void UpdateUI()
	{
		base.UpdateUI();

		// Runs on every keystroke through nameTextBox_TextChanged, so OK follows the current
		// trimmed name.
		buttonOK.Enabled = IsValidNewProjectName( nameTextBox.Text.Trim() );
	}

	protected virtual bool DirectoryExistsForNewProject( string newName )
	{
		return MainHost.Current.ProjectsFolder
			.CombineDirectory( newName )
			.Exists;
	}

	private bool IsValidNewProjectName( string newName )
	{
		newName = newName.Trim();
		// A name made only of spaces trims to empty and is rejected here.
		if( string.IsNullOrEmpty( newName ) )
		{
			return false;
		}

		// The helper must accept the name and no folder of that name may exist, e.g. "Demo" is
		// rejected once ProjectsFolder/Demo exists.
		return SybeNixStringHelper.IsValidDirectoryName( newName, ' ' )
			&& !DirectoryExistsForNewProject( newName );
	}

	/// <summary>
	/// Called from the background worker; returns the folder path that OpenCreatedProject later
	/// loads.
	/// </summary>
	protected virtual string CreateProjectFolderFromTemplate( string newName, bool fillWithExampleValues )
	{
		return doCreateWebProject( newName );
	}

	protected virtual void OpenCreatedProject( string folderPath )
	{
		// Opens the copy, which has its own unique ID already.
		MainHost.Current.ClearProject();
		MainHost.Current.MainForm.LoadProject( new ZspFileOrDirectoryInfo( folderPath ) );
	}

	private string doCreateWebProject( string newName )
	{
		// The loaded project is closed before its files or the template are touched.
		if( MainHost.Current.CurrentProject.IsLoaded )
		{
			MainHost.Current.CurrentProject.Close( null, true );
		}

		// Checked selects the example-filled template, unchecked selects the blank one.
		string sourcePath = ( checkEditFillWithExampleValues.Checked ) ? MainHost.Current.StationaryNewFolder.FullName : MainHost.Current.StationaryNewBlankFolder.FullName;

		string destinationPath = ZspPathHelper.Combine( MainHost.Current.ProjectsFolder.FullName, newName );
		string resultFolderPath = ZspPathHelper.Combine( MainHost.Current.ProjectsFolder.FullName, newName );

		try
		{
			// This form is the copy sink, so its Hidden/System filters apply to the copy.
			SybeNixFileHelper.CopyFolderTree( sourcePath, destinationPath, this );
			ProjectHelper projectHelper = new ProjectHelper();
			projectHelper.AdjustConfigurationFileName( new DirectoryInfo( destinationPath ) );
			// Gives the copy its own unique ID before it is opened (and signed in to) by that ID.
			var project = MainHost.Current.ManufactureNewProject();
			// Loads in CheckOnly mode just to rewrite the ID, stores project and settings, then
			// closes it again.
			project.Load( new DirectoryInfo( destinationPath ), ProjectLoadMode.CheckOnly );
			project.ResetUniqueID();
			project.Store();
			project.Settings.Store();
			project.Close( null, true );
		}
		catch( Exception )
		{
			// A partly copied folder is removed, and the exception is rethrown so success in
			// buttonOK_Click stays false.
			ZspSafeFileOperations.SafeDeleteDirectory( destinationPath );
			throw;
		}

		return resultFolderPath;
	}

	protected override void InitiallyFillLists()
	{
		base.InitiallyFillLists();
		// Falls back to the designer's checked state when no value was saved.
		checkEditFillWithExampleValues.Checked = ConvertHelper.ToBoolean( PersistanceHelper.RestoreValue( "checkEditFillWithExampleValues.Checked" ), checkEditFillWithExampleValues.Checked );
	}

	protected override void OnDpiChanged( DpiChangedEventArgs e )
	{
		base.OnDpiChanged( e );

		// With a handle, the re-measure is posted so it runs after the current DPI message has
		// been handled.
		if( IsHandleCreated )
		{
			BeginInvoke( new Action( ApplyCreateNewProjectMetrics ) );
		}
		else
		{
			ApplyCreateNewProjectMetrics();
		}
	}

	protected override void OnFontChanged( EventArgs e )
	{
		base.OnFontChanged( e );

		// Skips font changes that arrive before the controls exist.
		if( panelControl1 != null )
		{
			ApplyCreateNewProjectMetrics();
		}
	}

	private void ApplyCreateNewProjectMetrics()
	{
		if( panelControl1 == null || formBottomPanel1 == null || footerTablePanel == null )
		{
			return;
		}

		// Both the appearance font and the control font are set, so measurement and drawing agree.
		label1.Appearance.Font = label1.Font = Font;
		nameTextBox.Properties.Appearance.Font = nameTextBox.Font = Font; 
		checkEditFillWithExampleValues.Properties.Appearance.Font = checkEditFillWithExampleValues.Font = Font;
		foreach( MySimpleButton button in new[]
		{
			buttonOK,
			buttonCancel
		} )
		{
			button.Appearance.Font = button.Font = Font;
		}

		// Designer paddings in logical units are scaled, e.g. 12 becomes 18 at 150%.
		panelControl1.Padding = new System.Windows.Forms.Padding(
			LogicalToDeviceUnits(12),
			LogicalToDeviceUnits(12),
			LogicalToDeviceUnits(12),
			LogicalToDeviceUnits(16) );
		label1.Margin = new System.Windows.Forms.Padding(
			0,
			0,
			0,
			LogicalToDeviceUnits(3) );
		formBottomPanel1.Padding = new System.Windows.Forms.Padding(
			LogicalToDeviceUnits(12),
			LogicalToDeviceUnits(15),
			LogicalToDeviceUnits(12),
			LogicalToDeviceUnits(15) );
		checkEditFillWithExampleValues.Margin = new System.Windows.Forms.Padding(
			0,
			LogicalToDeviceUnits(4),
			LogicalToDeviceUnits(12),
			0 );
		buttonOK.Margin = new System.Windows.Forms.Padding(
			0,
			0,
			LogicalToDeviceUnits(6),
			0 );
		buttonCancel.Margin = System.Windows.Forms.Padding.Empty;

		_remeasureCreateFooter?.Invoke();

		Size minClient = DialogTableLayout.ResourceClientDevice(
			this,
			typeof( CreateNewProjectForm ),
			new Size( 365, 134 ) );

		checkEditFillWithExampleValues.Properties.AutoWidth = true;
		Size checkPreferred = checkEditFillWithExampleValues.GetPreferredSize( Size.Empty );
		int checkWidth = checkPreferred.Width;
		// Single-line text width plus 28 scaled units; the larger of this and the preferred width
		// is used.
		int checkNeed = System.Windows.Forms.TextRenderer.MeasureText( checkEditFillWithExampleValues.Text, Font, Size.Empty, System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.SingleLine ).Width + LogicalToDeviceUnits(28);
		int checkboxWidth = Math.Max( checkWidth, checkNeed );

		// E.g. a 200-pixel check box, two 80-pixel buttons, 24 padding and 32 give 416, above the
		// 365 minimum.
		int requiredClientWidth = Math.Max(
			minClient.Width,
			checkboxWidth + buttonOK.Width + buttonCancel.Width + formBottomPanel1.Padding.Horizontal + LogicalToDeviceUnits(32) );

		// Forces layout so that the panel heights reflect the new fonts before they are summed.
		panelControl1.PerformLayout();
		footerTablePanel.PerformLayout();
		formBottomPanel1.PerformLayout();

		int requiredClientHeight = Math.Max(
			minClient.Height,
			panelControl1.Height + formBottomPanel1.Height
		);

		// Clearing the limits first stops the old bounds from clamping the new size; pinning min
		// and max afterwards fixes the dialog at that size.
		MinimumSize = MaximumSize = Size.Empty;
		ClientSize = new Size( requiredClientWidth, requiredClientHeight );
		MaximumSize = MinimumSize = Size;
	}

	private void createNewProjectForm_Load( object sender, EventArgs e )
	{
		// Metrics come first so that centering uses the final size; lists are filled before
		// UpdateUI reads them.
		ApplyCreateNewProjectMetrics();
		CenterToParent();
		InitiallyFillLists();
		FillItemToControls();
		UpdateUI();
	}

	private void createNewProjectForm_FormClosing( object sender, FormClosingEventArgs e )
	{
		PersistanceHelper.SaveValue( "checkEditFillWithExampleValues.Checked", checkEditFillWithExampleValues.Checked );
	}

	private void nameTextBox_TextChanged( object sender, EventArgs e )
	{
		UpdateUI();
	}

	private void buttonOK_Click( object sender, EventArgs e )
	{
		// These locals are captured by the worker; success stays false if creation throws.
		string resultFolderPath = null;
		string newName = nameTextBox.Text.Trim();
		bool success = false;

		// The using body is empty; the results are read from the captured locals after the dialog
		// is disposed.
		using( BackgroundWorkerLongProgressGui dialog = new BackgroundWorkerLongProgressGui( new BackgroundWorkerLongProgressGuiParameters()
		{
			Worker = ( _, _ ) =>
			{
				resultFolderPath = CreateProjectFolderFromTemplate( newName, checkEditFillWithExampleValues.Checked );
				success = true;
			},
			CancellationMode = ProgressCancellationMode.NotCancelable
		} ) )
		{
		}

		if( success )
		{
			OpenCreatedProject( resultFolderPath );

			// The project is opened before the form closes with OK.
			DialogResult = DialogResult.OK;
			Close();
		}
	}

	private void CreateNewProjectForm_Shown( object sender, EventArgs e )
	{
		// Focus is set in Shown because the text box must be visible to take it.
		nameTextBox.Focus();
	}
}
