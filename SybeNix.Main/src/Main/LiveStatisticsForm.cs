/*
 * Shows a tool window that polls cache counters from the host's cache manager and thread-pool
 * counters from a singleton on a timer, and writes them as formatted text into read-only editors
 * and two memo tabs. The constructor first builds the designer controls, then moves them into a
 * table that holds a scrollable two-column values grid and the tab control. That table is laid out
 * side by side or stacked, depending on measured text widths. Font, DPI, show and size events all
 * funnel into one coalescing queue, which reruns the layout only when a cached snapshot of the
 * form's state changes. A persisted flag and a single-instance show method let the window reopen
 * with the application.
 */
#region bOS

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.General;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;
#endregion

namespace SybeNix.Main.Main;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	/// <summary>
	/// A modeless, single-instance statistics window. Designer fields are created by
	/// InitializeComponent, and the layout fields near the end of the class are created by
	/// InitializeStatisticsLayout.
	/// </summary>
	public class LiveStatisticsForm : ExtendedFormBase
	{
		public LiveStatisticsForm()
		{
			this.InitializeComponent();
			// This must run after InitializeComponent, because it moves the designer-created
			// controls into new tables and reads their texts.
			this.InitializeStatisticsLayout();
		}

		/// <summary>
		/// The value is static and is read from and written to the persistence store under a fixed
		/// key on every access, so it outlives the form instance and the session.
		/// ConvertHelper.ToBoolean turns the restored value into a bool.
		/// </summary>
		private static bool closedByFormOwner
		{
			get
			{
				return ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("CacheLiveStatisticsForm.closedByFormOwner"));
			}
			set
			{
				PersistanceHelper.SaveValue("CacheLiveStatisticsForm.closedByFormOwner", value);
			}
		}

		/// <summary>
		/// This runs every 1000 ms. When no cache manager exists, neither the cache counters nor
		/// the thread-pool counters are refreshed, but UpdateUI still runs.
		/// </summary>
		private void cachingStatusQueryTimer_Tick(object sender, EventArgs e)
		{
			if (MainHost.Current.CacheManager != null)
			{
				// The status property is read once into a local, so all six cache boxes are filled
				// from the same returned object.
				DataCacheManagerStatusInformation statusInformation = MainHost.Current.CacheManager.StatusInformation;
				// "N0" formats with group separators and no decimals. Under an en-US culture,
				// 1234567 is shown as "1,234,567".
				this.sqlCachingHitCountTextBox.Text = statusInformation.HitCount.ToString("N0");
				this.sqlCachingMissCountTextBox.Text = statusInformation.MissCount.ToString("N0");
				this.sqlCachingItemsInCacheCountTextBox.Text = statusInformation.ItemsInCacheCount.ToString("N0");
				this.sqlCachingAddCountTextBox.Text = statusInformation.AddCount.ToString("N0");
				this.sqlCachingRemoveCountTextBox.Text = statusInformation.RemoveCount.ToString("N0");
				this.sqlCachingScavengeRunCountTextBox.Text = statusInformation.ScavengeRunCount.ToString("N0");

				ThreadPoolManagerStatusInformation statusInformation2 = ThreadPoolManager.Instance.StatusInformation;
				this.threadInfoActiveThreadCountTextEdit.Text = statusInformation2.NumberOfActiveThreads.ToString("N0");
				this.threadInfoCompletedWorkItemsTextEdit.Text = statusInformation2.NumberOfCompletedWorkItems.ToString("N0");
				this.threadInfoQueuedWorkItemsTextEdit.Text = statusInformation2.NumberOfQueuedWorkItems.ToString("N0");
				this.threadInfoThreadInUseCountTextEdit.Text = statusInformation2.NumberOfThreadsInUse.ToString("N0");
				this.threadInfoWorkItemGroupsTextEdit.Text = statusInformation2.NumberOfWorkItemsGroups.ToString("N0");
				this.queueEntriesMemoEdit.Text = statusInformation2.QueueEntryNames.Trim();
				this.queueLogMemoEdit.Text = statusInformation2.QueueEntryLog.Trim();

			}
			UpdateUI();
		}

		/// <summary>
		/// Only one instance is kept: an open one is brought to the front, otherwise a new one is
		/// shown owned by the main form.
		/// </summary>
		internal static void ShowTheForm()
		{
			// This records whether the loop found an already open instance, so that a second
			// window is not created.
			bool flag = false;
			FormCollection openForms = Application.OpenForms;
			// Application.OpenForms holds every open form of the application. The first
			// LiveStatisticsForm found is activated and the search stops.
			foreach (Form form in openForms)
			{
				if (form is LiveStatisticsForm)
				{
					flag = true;
					form.BringToFront();
					form.Select();
					break;
				}
			}
			if (!flag)
			{
				// Passing the main form as owner is what later makes a main-form close arrive here
				// as CloseReason.FormOwnerClosing, which the FormClosing handler stores.
				new LiveStatisticsForm().Show(MainHost.Current.MainForm);
			}
		}

		private void internalDevelopmentStatisticsForm_Load(object sender, EventArgs e)
		{
			// The state is restored on Load, before the window is first shown. SaveState in the
			// FormClosing handler writes the counterpart.
			WinFormsPersistanceHelper.RestoreState(this);
		}

		private void internalDevelopmentStatisticsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The flag is true only when the window closes because its owner closed. A close by
			// the user clears it, so CheckRestoreShowForm reopens the window only in the first
			// case.
			closedByFormOwner = (e.CloseReason == CloseReason.FormOwnerClosing);
			// The state is saved on every close, whatever the close reason was.
			WinFormsPersistanceHelper.SaveState(this);
		}

		/// <summary>
		/// This reopens the window if the previous session ended with the owner closing it.
		/// </summary>
		public static void CheckRestoreShowForm()
		{
			// This reads the persisted flag written by the last FormClosing, possibly in an
			// earlier session.
			if (closedByFormOwner)
			{
				LiveStatisticsForm.ShowTheForm();
			}
		}

		/// <summary>
		/// Connection pools and project caches are cleared only for a loaded, non-empty project.
		/// The queue log is cleared and a full collection runs in every case.
		/// </summary>
		private void buttonGC_Click(object sender, EventArgs e)
		{
			// The using block ends the wait cursor's scope when the work finishes, including when
			// a step throws.
			using (new WaitCursor(this, WaitCursorOption.ShortSleep))
			{
				Project currentProject = MainHost.Current.CurrentProject;
				// A null project and an empty project both skip the cache clearing, so only the
				// queue log and the collection steps run.
				if (currentProject != null && !currentProject.IsEmpty)
				{
					// ClearAllPools empties every SqlClient connection pool in the process.
					// Connections still in use are discarded when they are closed.
					SqlConnection.ClearAllPools();
					currentProject.DataQuerier.CacheManager.InvalidateData();
					currentProject.ApplicationCacheManager.ClearAll();
					currentProject.PersistentCacheManager.ClearAll();
				}
				// These two steps sit outside the project check, so they run even with no project
				// loaded.
				ThreadPoolManager.Instance.ClearQueueItemLog();
				GCHelper.FullCollect(true);
			}
		}

		private void sqlCachingHitCountTextBox_EditValueChanged(object sender, EventArgs e)
		{
		}

		#region Dispose

		/// <summary>
		/// Disposing components also disposes cachingStatusQueryTimer and barManager, because both
		/// were created with this container. After that, no more ticks arrive.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveStatisticsForm));
            this.cachingStatusQueryTimer = new System.Windows.Forms.Timer(this.components);
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.queueEntriesMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.queueLogMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.buttonGC = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.lineUserControl3 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.sqlCachingScavengeRunCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label12 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.threadInfoActiveThreadCountTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.sqlCachingHitCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.sqlCachingRemoveCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.threadInfoThreadInUseCountTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.threadInfoWorkItemGroupsTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.threadInfoCompletedWorkItemsTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.sqlCachingMissCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.sqlCachingAddCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label10 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.threadInfoQueuedWorkItemsTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.sqlCachingItemsInCacheCountTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.queueEntriesMemoEdit.Properties)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.queueLogMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingScavengeRunCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoActiveThreadCountTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingHitCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingRemoveCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoThreadInUseCountTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoWorkItemGroupsTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoCompletedWorkItemsTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingMissCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingAddCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoQueuedWorkItemsTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingItemsInCacheCountTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // cachingStatusQueryTimer
            // 
            this.cachingStatusQueryTimer.Enabled = true;
            this.cachingStatusQueryTimer.Interval = 1000;
            this.cachingStatusQueryTimer.Tick += new System.EventHandler(this.cachingStatusQueryTimer_Tick);
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.xtraTabControl1);
            this.panelControl1.Controls.Add(this.buttonGC);
            this.panelControl1.Controls.Add(this.lineUserControl3);
            this.panelControl1.Controls.Add(this.lineUserControl2);
            this.panelControl1.Controls.Add(this.sqlCachingScavengeRunCountTextBox);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.labelControl6);
            this.panelControl1.Controls.Add(this.label12);
            this.panelControl1.Controls.Add(this.label7);
            this.panelControl1.Controls.Add(this.threadInfoActiveThreadCountTextEdit);
            this.panelControl1.Controls.Add(this.sqlCachingHitCountTextBox);
            this.panelControl1.Controls.Add(this.labelControl5);
            this.panelControl1.Controls.Add(this.sqlCachingRemoveCountTextBox);
            this.panelControl1.Controls.Add(this.label11);
            this.panelControl1.Controls.Add(this.threadInfoThreadInUseCountTextEdit);
            this.panelControl1.Controls.Add(this.label4);
            this.panelControl1.Controls.Add(this.threadInfoWorkItemGroupsTextEdit);
            this.panelControl1.Controls.Add(this.threadInfoCompletedWorkItemsTextEdit);
            this.panelControl1.Controls.Add(this.sqlCachingMissCountTextBox);
            this.panelControl1.Controls.Add(this.labelControl4);
            this.panelControl1.Controls.Add(this.labelControl7);
            this.panelControl1.Controls.Add(this.sqlCachingAddCountTextBox);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Controls.Add(this.label10);
            this.panelControl1.Controls.Add(this.threadInfoQueuedWorkItemsTextEdit);
            this.panelControl1.Controls.Add(this.label8);
            this.panelControl1.Controls.Add(this.sqlCachingItemsInCacheCountTextBox);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Padding = new System.Windows.Forms.Padding(9, 9, 0, 9);
            this.panelControl1.Size = new System.Drawing.Size(584, 408);
            this.panelControl1.TabIndex = 0;
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xtraTabControl1.AppearancePage.Header.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            this.xtraTabControl1.Location = new System.Drawing.Point(240, 3);
            this.xtraTabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(344, 405);
            this.xtraTabControl1.TabIndex = 62;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.queueEntriesMemoEdit);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.xtraTabPage1.Size = new System.Drawing.Size(338, 373);
            this.xtraTabPage1.Text = resources.GetString("xtraTabPage1.Text");
            // 
            // queueEntriesMemoEdit
            // 
            this.queueEntriesMemoEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.queueEntriesMemoEdit.CueText = null;
            this.queueEntriesMemoEdit.Location = new System.Drawing.Point(6, 6);
            this.queueEntriesMemoEdit.Name = "queueEntriesMemoEdit";
            this.queueEntriesMemoEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.queueEntriesMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.queueEntriesMemoEdit.Properties.NullValuePrompt = null;
            this.queueEntriesMemoEdit.Properties.ReadOnly = true;
            this.queueEntriesMemoEdit.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.queueEntriesMemoEdit.Properties.WordWrap = false;
            this.queueEntriesMemoEdit.Size = new System.Drawing.Size(326, 361);
            this.queueEntriesMemoEdit.TabIndex = 61;
            this.queueEntriesMemoEdit.TabStop = false;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.queueLogMemoEdit);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.xtraTabPage2.Size = new System.Drawing.Size(338, 373);
            this.xtraTabPage2.Text = resources.GetString("xtraTabPage2.Text");
            // 
            // queueLogMemoEdit
            // 
            this.queueLogMemoEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.queueLogMemoEdit.CueText = null;
            this.queueLogMemoEdit.Location = new System.Drawing.Point(6, 6);
            this.queueLogMemoEdit.Name = "queueLogMemoEdit";
            this.queueLogMemoEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.queueLogMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.queueLogMemoEdit.Properties.NullValuePrompt = null;
            this.queueLogMemoEdit.Properties.ReadOnly = true;
            this.queueLogMemoEdit.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.queueLogMemoEdit.Properties.WordWrap = false;
            this.queueLogMemoEdit.Size = new System.Drawing.Size(326, 361);
            this.queueLogMemoEdit.TabIndex = 62;
            this.queueLogMemoEdit.TabStop = false;
            // 
            // buttonGC
            // 
            this.buttonGC.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.buttonGC.Appearance.Options.UseFont = true;
            this.buttonGC.Location = new System.Drawing.Point(12, 366);
            this.buttonGC.Name = "buttonGC";
            this.buttonGC.Size = new System.Drawing.Size(75, 28);
            this.buttonGC.TabIndex = 59;
            this.buttonGC.Text = resources.GetString("buttonGC.Text");
            this.buttonGC.WantDrawFocusRectangle = true;
            this.buttonGC.Click += new System.EventHandler(this.buttonGC_Click);
            // 
            // lineUserControl3
            // 
            this.lineUserControl3.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lineUserControl3.Appearance.Options.UseFont = true;
            this.lineUserControl3.Location = new System.Drawing.Point(12, 351);
            this.lineUserControl3.Margin = new System.Windows.Forms.Padding(0);
            this.lineUserControl3.Name = "lineUserControl3";
            this.lineUserControl3.Size = new System.Drawing.Size(212, 6);
            this.lineUserControl3.TabIndex = 50;
            this.lineUserControl3.TabStop = false;
            // 
            // lineUserControl2
            // 
            this.lineUserControl2.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lineUserControl2.Appearance.Options.UseFont = true;
            this.lineUserControl2.Location = new System.Drawing.Point(12, 197);
            this.lineUserControl2.Margin = new System.Windows.Forms.Padding(0);
            this.lineUserControl2.Name = "lineUserControl2";
            this.lineUserControl2.Size = new System.Drawing.Size(212, 6);
            this.lineUserControl2.TabIndex = 50;
            this.lineUserControl2.TabStop = false;
            // 
            // sqlCachingScavengeRunCountTextBox
            // 
            this.sqlCachingScavengeRunCountTextBox.Bold = false;
            this.sqlCachingScavengeRunCountTextBox.CueText = null;
            this.sqlCachingScavengeRunCountTextBox.Location = new System.Drawing.Point(152, 160);
            this.sqlCachingScavengeRunCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingScavengeRunCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingScavengeRunCountTextBox.Name = "sqlCachingScavengeRunCountTextBox";
            this.sqlCachingScavengeRunCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingScavengeRunCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingScavengeRunCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingScavengeRunCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingScavengeRunCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingScavengeRunCountTextBox.TabIndex = 42;
            this.sqlCachingScavengeRunCountTextBox.TabStop = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl1.Location = new System.Drawing.Point(152, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(60, 17);
            this.labelControl1.TabIndex = 24;
            this.labelControl1.Text = resources.GetString("labelControl1.Text");
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl6.Location = new System.Drawing.Point(12, 216);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(115, 17);
            this.labelControl6.TabIndex = 51;
            this.labelControl6.Text = resources.GetString("labelControl6.Text");
            // 
            // label12
            // 
            this.label12.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label12.Location = new System.Drawing.Point(12, 34);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(55, 17);
            this.label12.TabIndex = 26;
            this.label12.Text = resources.GetString("label12.Text");
            // 
            // label7
            // 
            this.label7.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label7.Location = new System.Drawing.Point(12, 164);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(117, 17);
            this.label7.TabIndex = 41;
            this.label7.Text = resources.GetString("label7.Text");
            // 
            // threadInfoActiveThreadCountTextEdit
            // 
            this.threadInfoActiveThreadCountTextEdit.Bold = false;
            this.threadInfoActiveThreadCountTextEdit.CueText = null;
            this.threadInfoActiveThreadCountTextEdit.Location = new System.Drawing.Point(152, 214);
            this.threadInfoActiveThreadCountTextEdit.MaximumSize = new System.Drawing.Size(0, 24);
            this.threadInfoActiveThreadCountTextEdit.MinimumSize = new System.Drawing.Size(0, 24);
            this.threadInfoActiveThreadCountTextEdit.Name = "threadInfoActiveThreadCountTextEdit";
            this.threadInfoActiveThreadCountTextEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.threadInfoActiveThreadCountTextEdit.Properties.Appearance.Options.UseFont = true;
            this.threadInfoActiveThreadCountTextEdit.Properties.NullValuePrompt = null;
            this.threadInfoActiveThreadCountTextEdit.Properties.ReadOnly = true;
            this.threadInfoActiveThreadCountTextEdit.Size = new System.Drawing.Size(72, 24);
            this.threadInfoActiveThreadCountTextEdit.TabIndex = 52;
            this.threadInfoActiveThreadCountTextEdit.TabStop = false;
            // 
            // sqlCachingHitCountTextBox
            // 
            this.sqlCachingHitCountTextBox.Bold = false;
            this.sqlCachingHitCountTextBox.CueText = null;
            this.sqlCachingHitCountTextBox.Location = new System.Drawing.Point(152, 30);
            this.sqlCachingHitCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingHitCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingHitCountTextBox.Name = "sqlCachingHitCountTextBox";
            this.sqlCachingHitCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingHitCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingHitCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingHitCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingHitCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingHitCountTextBox.TabIndex = 27;
            this.sqlCachingHitCountTextBox.TabStop = false;
            this.sqlCachingHitCountTextBox.EditValueChanged += new System.EventHandler(this.sqlCachingHitCountTextBox_EditValueChanged);
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl5.Location = new System.Drawing.Point(12, 242);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(118, 17);
            this.labelControl5.TabIndex = 53;
            this.labelControl5.Text = resources.GetString("labelControl5.Text");
            // 
            // sqlCachingRemoveCountTextBox
            // 
            this.sqlCachingRemoveCountTextBox.Bold = false;
            this.sqlCachingRemoveCountTextBox.CueText = null;
            this.sqlCachingRemoveCountTextBox.Location = new System.Drawing.Point(152, 134);
            this.sqlCachingRemoveCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingRemoveCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingRemoveCountTextBox.Name = "sqlCachingRemoveCountTextBox";
            this.sqlCachingRemoveCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingRemoveCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingRemoveCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingRemoveCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingRemoveCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingRemoveCountTextBox.TabIndex = 39;
            this.sqlCachingRemoveCountTextBox.TabStop = false;
            // 
            // label11
            // 
            this.label11.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label11.Location = new System.Drawing.Point(12, 60);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(66, 17);
            this.label11.TabIndex = 29;
            this.label11.Text = resources.GetString("label11.Text");
            // 
            // threadInfoThreadInUseCountTextEdit
            // 
            this.threadInfoThreadInUseCountTextEdit.Bold = false;
            this.threadInfoThreadInUseCountTextEdit.CueText = null;
            this.threadInfoThreadInUseCountTextEdit.Location = new System.Drawing.Point(152, 240);
            this.threadInfoThreadInUseCountTextEdit.MaximumSize = new System.Drawing.Size(0, 24);
            this.threadInfoThreadInUseCountTextEdit.MinimumSize = new System.Drawing.Size(0, 24);
            this.threadInfoThreadInUseCountTextEdit.Name = "threadInfoThreadInUseCountTextEdit";
            this.threadInfoThreadInUseCountTextEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.threadInfoThreadInUseCountTextEdit.Properties.Appearance.Options.UseFont = true;
            this.threadInfoThreadInUseCountTextEdit.Properties.NullValuePrompt = null;
            this.threadInfoThreadInUseCountTextEdit.Properties.ReadOnly = true;
            this.threadInfoThreadInUseCountTextEdit.Size = new System.Drawing.Size(72, 24);
            this.threadInfoThreadInUseCountTextEdit.TabIndex = 54;
            this.threadInfoThreadInUseCountTextEdit.TabStop = false;
            // 
            // label4
            // 
            this.label4.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label4.Location = new System.Drawing.Point(12, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 17);
            this.label4.TabIndex = 38;
            this.label4.Text = resources.GetString("label4.Text");
            // 
            // threadInfoWorkItemGroupsTextEdit
            // 
            this.threadInfoWorkItemGroupsTextEdit.Bold = false;
            this.threadInfoWorkItemGroupsTextEdit.CueText = null;
            this.threadInfoWorkItemGroupsTextEdit.Location = new System.Drawing.Point(152, 318);
            this.threadInfoWorkItemGroupsTextEdit.MaximumSize = new System.Drawing.Size(0, 24);
            this.threadInfoWorkItemGroupsTextEdit.MinimumSize = new System.Drawing.Size(0, 24);
            this.threadInfoWorkItemGroupsTextEdit.Name = "threadInfoWorkItemGroupsTextEdit";
            this.threadInfoWorkItemGroupsTextEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.threadInfoWorkItemGroupsTextEdit.Properties.Appearance.Options.UseFont = true;
            this.threadInfoWorkItemGroupsTextEdit.Properties.NullValuePrompt = null;
            this.threadInfoWorkItemGroupsTextEdit.Properties.ReadOnly = true;
            this.threadInfoWorkItemGroupsTextEdit.Size = new System.Drawing.Size(72, 24);
            this.threadInfoWorkItemGroupsTextEdit.TabIndex = 58;
            this.threadInfoWorkItemGroupsTextEdit.TabStop = false;
            // 
            // threadInfoCompletedWorkItemsTextEdit
            // 
            this.threadInfoCompletedWorkItemsTextEdit.Bold = false;
            this.threadInfoCompletedWorkItemsTextEdit.CueText = null;
            this.threadInfoCompletedWorkItemsTextEdit.Location = new System.Drawing.Point(152, 292);
            this.threadInfoCompletedWorkItemsTextEdit.MaximumSize = new System.Drawing.Size(0, 24);
            this.threadInfoCompletedWorkItemsTextEdit.MinimumSize = new System.Drawing.Size(0, 24);
            this.threadInfoCompletedWorkItemsTextEdit.Name = "threadInfoCompletedWorkItemsTextEdit";
            this.threadInfoCompletedWorkItemsTextEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.threadInfoCompletedWorkItemsTextEdit.Properties.Appearance.Options.UseFont = true;
            this.threadInfoCompletedWorkItemsTextEdit.Properties.NullValuePrompt = null;
            this.threadInfoCompletedWorkItemsTextEdit.Properties.ReadOnly = true;
            this.threadInfoCompletedWorkItemsTextEdit.Size = new System.Drawing.Size(72, 24);
            this.threadInfoCompletedWorkItemsTextEdit.TabIndex = 58;
            this.threadInfoCompletedWorkItemsTextEdit.TabStop = false;
            // 
            // sqlCachingMissCountTextBox
            // 
            this.sqlCachingMissCountTextBox.Bold = false;
            this.sqlCachingMissCountTextBox.CueText = null;
            this.sqlCachingMissCountTextBox.Location = new System.Drawing.Point(152, 56);
            this.sqlCachingMissCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingMissCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingMissCountTextBox.Name = "sqlCachingMissCountTextBox";
            this.sqlCachingMissCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingMissCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingMissCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingMissCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingMissCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingMissCountTextBox.TabIndex = 30;
            this.sqlCachingMissCountTextBox.TabStop = false;
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl4.Location = new System.Drawing.Point(12, 268);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(116, 17);
            this.labelControl4.TabIndex = 55;
            this.labelControl4.Text = resources.GetString("labelControl4.Text");
            // 
            // labelControl7
            // 
            this.labelControl7.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl7.Location = new System.Drawing.Point(12, 322);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(109, 17);
            this.labelControl7.TabIndex = 57;
            this.labelControl7.Text = resources.GetString("labelControl7.Text");
            // 
            // sqlCachingAddCountTextBox
            // 
            this.sqlCachingAddCountTextBox.Bold = false;
            this.sqlCachingAddCountTextBox.CueText = null;
            this.sqlCachingAddCountTextBox.Location = new System.Drawing.Point(152, 108);
            this.sqlCachingAddCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingAddCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingAddCountTextBox.Name = "sqlCachingAddCountTextBox";
            this.sqlCachingAddCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingAddCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingAddCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingAddCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingAddCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingAddCountTextBox.TabIndex = 36;
            this.sqlCachingAddCountTextBox.TabStop = false;
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControl3.Location = new System.Drawing.Point(12, 296);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(134, 17);
            this.labelControl3.TabIndex = 57;
            this.labelControl3.Text = resources.GetString("labelControl3.Text");
            // 
            // label10
            // 
            this.label10.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label10.Location = new System.Drawing.Point(12, 86);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(85, 17);
            this.label10.TabIndex = 32;
            this.label10.Text = resources.GetString("label10.Text");
            // 
            // threadInfoQueuedWorkItemsTextEdit
            // 
            this.threadInfoQueuedWorkItemsTextEdit.Bold = false;
            this.threadInfoQueuedWorkItemsTextEdit.CueText = null;
            this.threadInfoQueuedWorkItemsTextEdit.Location = new System.Drawing.Point(152, 266);
            this.threadInfoQueuedWorkItemsTextEdit.MaximumSize = new System.Drawing.Size(0, 24);
            this.threadInfoQueuedWorkItemsTextEdit.MinimumSize = new System.Drawing.Size(0, 24);
            this.threadInfoQueuedWorkItemsTextEdit.Name = "threadInfoQueuedWorkItemsTextEdit";
            this.threadInfoQueuedWorkItemsTextEdit.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.threadInfoQueuedWorkItemsTextEdit.Properties.Appearance.Options.UseFont = true;
            this.threadInfoQueuedWorkItemsTextEdit.Properties.NullValuePrompt = null;
            this.threadInfoQueuedWorkItemsTextEdit.Properties.ReadOnly = true;
            this.threadInfoQueuedWorkItemsTextEdit.Size = new System.Drawing.Size(72, 24);
            this.threadInfoQueuedWorkItemsTextEdit.TabIndex = 56;
            this.threadInfoQueuedWorkItemsTextEdit.TabStop = false;
            // 
            // label8
            // 
            this.label8.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label8.Location = new System.Drawing.Point(12, 112);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(63, 17);
            this.label8.TabIndex = 35;
            this.label8.Text = resources.GetString("label8.Text");
            // 
            // sqlCachingItemsInCacheCountTextBox
            // 
            this.sqlCachingItemsInCacheCountTextBox.Bold = false;
            this.sqlCachingItemsInCacheCountTextBox.CueText = null;
            this.sqlCachingItemsInCacheCountTextBox.Location = new System.Drawing.Point(152, 82);
            this.sqlCachingItemsInCacheCountTextBox.MaximumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingItemsInCacheCountTextBox.MinimumSize = new System.Drawing.Size(0, 24);
            this.sqlCachingItemsInCacheCountTextBox.Name = "sqlCachingItemsInCacheCountTextBox";
            this.sqlCachingItemsInCacheCountTextBox.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sqlCachingItemsInCacheCountTextBox.Properties.Appearance.Options.UseFont = true;
            this.sqlCachingItemsInCacheCountTextBox.Properties.NullValuePrompt = null;
            this.sqlCachingItemsInCacheCountTextBox.Properties.ReadOnly = true;
            this.sqlCachingItemsInCacheCountTextBox.Size = new System.Drawing.Size(72, 24);
            this.sqlCachingItemsInCacheCountTextBox.TabIndex = 33;
            this.sqlCachingItemsInCacheCountTextBox.TabStop = false;
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(584, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 408);
            this.barDockControlBottom.Size = new System.Drawing.Size(584, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 408);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(584, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 408);
            // 
            // buttonMenuImport
            // 
            this.buttonMenuImport.Caption = "Import";
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            this.buttonMenuLink.Caption = "Link";
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // LiveStatisticsForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 408);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.panelControl1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LiveStatisticsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = resources.GetString("$this.Text");
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.internalDevelopmentStatisticsForm_FormClosing);
            this.Load += new System.EventHandler(this.internalDevelopmentStatisticsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.queueEntriesMemoEdit.Properties)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.queueLogMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingScavengeRunCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoActiveThreadCountTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingHitCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingRemoveCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoThreadInUseCountTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoWorkItemGroupsTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoCompletedWorkItemsTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingMissCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingAddCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadInfoQueuedWorkItemsTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlCachingItemsInCacheCountTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		/// <summary>
		/// Replaces the designer's absolute positions with table layouts, adds the footer and the
		/// close button, and subscribes every layout trigger to QueueStatisticsMetrics.
		/// </summary>
		private void InitializeStatisticsLayout()
		{
			// This resource manager supplies the localized texts for the controls created in code,
			// namely the thread-pool header and the close button.
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LiveStatisticsForm));

			// Each pair becomes one row of the values grid, in this order: six cache counters,
			// then five thread-pool counters.
			_statisticsFields = new (LabelControl, TextEdit)[] { (label12, sqlCachingHitCountTextBox), (label11, sqlCachingMissCountTextBox), (label10, sqlCachingItemsInCacheCountTextBox), (label8, sqlCachingAddCountTextBox), (label4, sqlCachingRemoveCountTextBox), (label7, sqlCachingScavengeRunCountTextBox), (labelControl6, threadInfoActiveThreadCountTextEdit), (labelControl5, threadInfoThreadInUseCountTextEdit), (labelControl4, threadInfoQueuedWorkItemsTextEdit), (labelControl3, threadInfoCompletedWorkItemsTextEdit), (labelControl7, threadInfoWorkItemGroupsTextEdit) };

			// The grid has a fixed-width values column, a relative tab column, a relative top row,
			// and a bottom row of height zero. UpdateStatisticsMetricsCore rewrites these sizes
			// for the side-by-side or stacked layout.
			statisticsTablePanel = PresetLayout.Content(panelControl1, nameof(statisticsTablePanel), 12);
			statisticsTablePanel.Columns.Clear();
			statisticsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 400));
			statisticsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
			statisticsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
			statisticsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 0));
			// AutoScroll lets the values grid scroll when its pane is shorter than the grid.
			_statisticsValuesScroll = new XtraScrollableControl() { Name = "statisticsValuesScroll", AutoScroll = true };
			DialogTableLayout.AddCell(statisticsTablePanel, _statisticsValuesScroll, 0, 0, Padding.Empty);
			DialogTableLayout.AddCell(statisticsTablePanel, xtraTabControl1, 0, 1, Padding.Empty);

			// Docked to the top with GrowAndShrink auto-size, the grid's height follows its rows,
			// which is what lets the scroll control scroll it. Column 0 takes the remaining width.
			// The 180-pixel value column is only a start value that UpdateStatisticsMetricsCore
			// replaces with a measured width.
			_statisticsValuesTable = new TableLayoutPanel() { Name = "statisticsValuesTable", Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 2, Margin = Padding.Empty, Padding = Padding.Empty };
			_statisticsValuesTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			_statisticsValuesTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
			_statisticsValuesScroll.Controls.Add(_statisticsValuesTable);
			_threadPoolHeader = new LabelControl() { Name = "threadPoolHeader", Text = componentResourceManager.GetString("threadPoolHeader.Text") };
			// labelControl1 becomes row 0, the header over the six cache counters.
			AddStatisticsHeader(labelControl1);
			for (int i = 0; i < _statisticsFields.Length; i++)
			{

				int num;
				// Index 6 is the first thread-pool entry in _statisticsFields. The thread-pool
				// header is inserted before it, so reordering the array requires changing this
				// index.
				if (i == 6)
				{
					AddStatisticsHeader(_threadPoolHeader);
				}

				// The new row's index is the old RowCount. Header row 0 puts fields 0 to 5 in rows
				// 1 to 6. The thread-pool header takes row 7, so fields 6 to 10 land in rows 8 to
				// 12, giving 13 rows in all.
				int rowCount = _statisticsValuesTable.RowCount;
				_statisticsValuesTable.RowCount = rowCount + 1;
				num = rowCount;
				_statisticsValuesTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				(LabelControl label, TextEdit editor) = _statisticsFields[i];
				// These margins last only until the first layout pass, where
				// UpdateStatisticsMetricsCore sets DPI-scaled margins.
				AddStatisticsCell(label, num, 0, new Padding(0, 4, 12, 8));
				AddStatisticsCell(editor, num, 1, new Padding(0, 0, 4, 8));
				// This overrides the Fill dock set by AddStatisticsCell. The editor keeps its own
				// height at the top of its cell while the label beside it may be taller.
				editor.Dock = DockStyle.Top;
				// Counters are right-aligned so that digits of different magnitudes line up.
				editor.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
				editor.Properties.Appearance.Options.UseTextOptions = true;
			}

			// The separator lines are hidden because the header rows of the values table replace
			// them.
			lineUserControl2.Visible = lineUserControl3.Visible = false;
			// The memo editors fill their tab pages. The page padding set here is rescaled by DPI
			// on each layout pass.
			MyMemoEdit[] array = new MyMemoEdit[] { queueEntriesMemoEdit, queueLogMemoEdit };
			for (int j = 0; j < array.Length; j++)
			{
				MyMemoEdit myMemoEdit = array[j];
				myMemoEdit.Dock = DockStyle.Fill;
				myMemoEdit.Margin = Padding.Empty;
				myMemoEdit.Parent.Padding = new Padding(8);
			}

			_statisticsFooter = new FormBottomPanel() { Name = "statisticsFooter" };
			MySimpleButton simpleButton;
			simpleButton = new MySimpleButton() { Name = "closeStatisticsButton", Text = componentResourceManager.GetString("closeStatisticsButton.Text")
			};
			simpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			_closeStatisticsButton = simpleButton;

			// ShowTheForm shows the window modelessly, where a button's DialogResult alone does
			// not close it, so the handler calls Close explicitly.
			_closeStatisticsButton.Click += delegate (object _, EventArgs _)
			{
			Close();
			};
			Controls.Add(_statisticsFooter);
			// The footer receives both buttons, so buttonGC leaves the values panel and is placed
			// beside the close button.
			PresetLayout.Footer(_statisticsFooter, new SimpleButton[] { _closeStatisticsButton, buttonGC });
			buttonGC.TabIndex = 0;
			_closeStatisticsButton.TabIndex = 1;
			// Single throws unless the footer contains exactly one TablePanel after
			// PresetLayout.Footer has run. That table is kept so its size changes can trigger
			// layout.
			_statisticsFooterTable = _statisticsFooter.Controls.OfType<TablePanel>().Single();
			// The fill-docked panel is brought to the front so it is docked last and takes only
			// the space left by the footer.
			panelControl1.BringToFront();

			// Enter and Esc both close the window through the same button.
			IButtonControl button = _closeStatisticsButton;
			CancelButton = _closeStatisticsButton;
			AcceptButton = button;
			// The 1000 by 680 size is in 96-DPI units. At 144 DPI it becomes 1500 by 1020 device
			// pixels.
			ClientSize = LogicalToDeviceUnits(new Size(1000, 680));
			// Each trigger only asks for a layout pass. Events raised before the handle exists are
			// dropped by QueueStatisticsMetrics, and Shown supplies the first real pass.
			FontChanged += delegate (object _, EventArgs _)
			{
				QueueStatisticsMetrics();
			};
			DpiChanged += delegate (object _, DpiChangedEventArgs _)
			{
				QueueStatisticsMetrics();
			};
			Shown += delegate (object _, EventArgs _)
			{
				QueueStatisticsMetrics();
			};
			// The layout pass itself resizes this panel. Those SizeChanged events return early
			// while a pass is queued or running, and afterwards they queue another pass only if
			// the snapshot state changed.
			statisticsTablePanel.SizeChanged += delegate (object _, EventArgs _)
			{
				QueueStatisticsMetrics();
			};
			_statisticsFooterTable.SizeChanged += delegate (object _, EventArgs _)
			{
				QueueStatisticsMetrics();
			};
		}

		/// <summary>
		/// Appends a bold row that spans both columns of the values grid.
		/// </summary>
		private void AddStatisticsHeader(LabelControl header)
		{
			int rowCount = _statisticsValuesTable.RowCount;
			_statisticsValuesTable.RowCount = rowCount + 1;
			_statisticsValuesTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			AddStatisticsCell(header, rowCount, 0, new Padding(0, 0, 0, 8));
			_statisticsValuesTable.SetColumnSpan(header, 2);
			// This is set after AddStatisticsCell, which turns label auto-size off. As a result,
			// headers size their own height while field labels get heights computed by
			// UpdateStatisticsMetricsCore.
			header.AutoSizeMode = LabelAutoSizeMode.Vertical;
			header.Appearance.FontStyleDelta = FontStyle.Bold;
		}

		/// <summary>
		/// Places a control in the values grid and resets its sizing. For example, the editor in
		/// row 8, column 1 gets TabIndex 17.
		/// </summary>
		private void AddStatisticsCell(Control control, int row, int column, Padding margin)
		{
			// TableLayoutPanel.Controls.Add takes the column before the row, the reverse of this
			// method's parameter order.
			_statisticsValuesTable.Controls.Add(control, column, row);
			control.Dock = DockStyle.Fill;
			control.Margin = margin;
			// The designer gave the editors a fixed 24-pixel height; clearing the limits lets the
			// table size them for the current font and DPI.
			control.MinimumSize = control.MaximumSize = Size.Empty;
			// Tab order follows the grid: two cells per row, with the label before the value.
			control.TabIndex = row * 2 + column;
			if (control is LabelControl labelControl)
			{
				// Auto-size is off so that the height assigned from the wrapped-text measurement
				// is kept.
				labelControl.AutoSizeMode = LabelAutoSizeMode.None;
				labelControl.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
				labelControl.Appearance.TextOptions.VAlignment = VertAlignment.Center;
				labelControl.Appearance.Options.UseTextOptions = true;
			}
		}

		/// <summary>
		/// The label text is part of the state, so a text change forces the labels to be measured
		/// again even when size, font and DPI are unchanged.
		/// </summary>
		private (Size ClientSize, Font Font, int DeviceDpi, string Text) CurrentStatisticsState
		{
			get
			{
				// Only label12's text is part of the snapshot, so a text change on the other
				// labels alone does not trigger a pass. A null text is compared as an empty
				// string.
				return (base.ClientSize, Font, base.DeviceDpi, label12?.Text ?? string.Empty);
			}
		}

		/// <summary>
		/// Layout changes are coalesced: only one update is pending at a time, and none is queued
		/// while the size, font, DPI and label text match the last applied state. BeginInvoke needs
		/// a window handle, so nothing is queued before the handle exists.
		/// </summary>
		private void QueueStatisticsMetrics()
		{
			if (_statisticsMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
			{
				return;
			}

			(Size oldSize, Font oldFont, int oldDpi, string oldText) = _lastStatisticsState;
			(Size newSize, Font newFont, int newDpi, string newText) = CurrentStatisticsState;
			// Font has no == overload, so fonts are compared by reference and a new Font with
			// equal settings still counts as a change.
			if (oldSize == newSize && oldFont == newFont && oldDpi == newDpi && oldText == newText)
			{
				return;
			}

			// The flag is set before queueing, so every further event until the delegate finishes
			// returns at the first check.
			_statisticsMetricsQueued = true;
			// BeginInvoke posts the delegate to the UI thread's message queue, so a burst of
			// resize events handled first collapses into a single pass.
			BeginInvoke(new Action(() =>
			{
				try
				{
					// The state is read again here because further resize or DPI events may arrive
					// before this delegate runs; the values at run time are what get applied.
					if (!IsDisposed && !Disposing)
					{
						(Size newSize, Font newFont, int newDpi, string newText) = CurrentStatisticsState;
						(Size oldSize, Font oldFont, int oldDpi, string oldText) = _lastStatisticsState;
						if (oldSize != newSize || oldFont != newFont || oldDpi != newDpi || oldText != newText)
						{
							UpdateStatisticsMetrics();
							// The snapshot is taken after the update, because the pass can itself
							// change ClientSize, for example by raising MinimumSize.
							_lastStatisticsState = CurrentStatisticsState;
						}
					}
				}
				finally
				{
					// The flag is cleared in finally so that an exception in the layout pass does
					// not block every later update.
					_statisticsMetricsQueued = false;
				}
			}));
		}

		/// <summary>
		/// Runs the layout pass with the form and all four containers suspended, so they lay out
		/// once instead of once per property change.
		/// </summary>
		private void UpdateStatisticsMetrics()
		{
			SuspendLayout();
			statisticsTablePanel.SuspendLayout();
			_statisticsValuesScroll.SuspendLayout();
			_statisticsValuesTable.SuspendLayout();
			_statisticsFooterTable.SuspendLayout();
			try
			{
				UpdateStatisticsMetricsCore();
			}
			finally
			{
				// Layout resumes in reverse order of suspension, innermost first, so each
				// container lays out after its children.
				_statisticsFooterTable.ResumeLayout(true);
				_statisticsValuesTable.ResumeLayout(true);
				_statisticsValuesScroll.ResumeLayout(true);
				statisticsTablePanel.ResumeLayout(true);
				ResumeLayout(true);
			}
		}

		private void UpdateStatisticsMetricsCore()
		{
			// The padding is 10 logical pixels, and the label-wrap width subtracts it as
			// Padding.Horizontal, 20 at 96 DPI.
			statisticsTablePanel.Padding = new Padding(LogicalToDeviceUnits(10));
			foreach (SimpleButton button in new SimpleButton[] { buttonGC, _closeStatisticsButton })
			{
				// Buttons copy the form's font on every pass, so font changes reach them.
				button.Appearance.Font = button.Font = Font;
				button.Appearance.Options.UseFont = true;
				// The minimum size is 75 by 28 at 96 DPI. At 192 DPI it becomes 150 by 56.
				button.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
				button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
				button.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), 0);
			}

			foreach (LabelControl label in new LabelControl[] { labelControl1, _threadPoolHeader })
			{
				label.Appearance.Font = label.Font = Font;
				label.Appearance.Options.UseFont = true;
				// Header height is the font's line height plus 2 logical pixels.
				label.Height = Font.Height + LogicalToDeviceUnits(2);
				label.Margin = new Padding(0, LogicalToDeviceUnits(2), 0, LogicalToDeviceUnits(2));
			}

			foreach ((LabelControl label, TextEdit editor) in _statisticsFields)
			{
				label.Appearance.Font = label.Font = Font;
				label.Appearance.Options.UseFont = true;
				SetStatisticsEditorFont(editor);
				// This height is provisional. The loop after the wrap measurement replaces it.
				label.Height = Math.Max(editor.Height, Font.Height + LogicalToDeviceUnits(2));
				label.Margin = new Padding(0, 0, LogicalToDeviceUnits(12), LogicalToDeviceUnits(2));
				editor.Margin = new Padding(0, 0, LogicalToDeviceUnits(4), LogicalToDeviceUnits(2));
			}

			MyMemoEdit[] array = new MyMemoEdit[] { queueEntriesMemoEdit, queueLogMemoEdit };
			for (int j = 0; j < array.Length; j++)
			{
				MyMemoEdit myMemoEdit = array[j];
				SetStatisticsEditorFont(myMemoEdit);
				myMemoEdit.Parent.Padding = new Padding(LogicalToDeviceUnits(8));
			}

			foreach (AppearanceObject appearance in new AppearanceObject[] { xtraTabControl1.AppearancePage.Header, xtraTabControl1.AppearancePage.HeaderActive, xtraTabControl1.AppearancePage.HeaderHotTracked })
			{
				// All three header states get the same font, so the active or hovered tab does not
				// switch to another font.
				appearance.Font = Font;
				appearance.Options.UseFont = true;
			}

			using Graphics graphics = CreateGraphics();
			// The value column is sized for long.MaxValue formatted with "N0", so no counter can
			// clip. The 24 logical pixels leave room for the editor border and padding.
			int num = TextRenderer.MeasureText(graphics, long.MaxValue.ToString("N0"), Font).Width + LogicalToDeviceUnits(24);
			(_statisticsValuesTable).ColumnStyles[1].Width = num;
			// This is the width the values pane needs side by side: the widest label, the value
			// column and 40 logical pixels of gaps.
			int num2 = _statisticsFields.Max((pair) => TextRenderer.MeasureText(graphics, pair.Label.Text, Font).Width) + num + LogicalToDeviceUnits(40);
			// If the panel cannot fit that width plus 340 logical pixels for the tab control, the
			// two panes are stacked vertically. At 96 DPI, a value column of 174 and a widest
			// label of 130 give 130 + 174 + 40 = 344, so the panes stack below a client width of
			// 684.
			bool flag = (statisticsTablePanel).ClientSize.Width < num2 + LogicalToDeviceUnits(340);
			// This is the width labels wrap to. Stacked, it is the panel width less padding, the
			// value column and gaps; side by side, it is the label column. It never drops below 80
			// logical pixels. In the example above, a 600-wide panel with 20 padding gives 600 -
			// 20 - 174 - 40 = 366.
			int num3 = Math.Max(LogicalToDeviceUnits(80), (flag ? (statisticsTablePanel).ClientSize.Width - (statisticsTablePanel).Padding.Horizontal : num2) - num - LogicalToDeviceUnits(40));
			foreach ((LabelControl label, TextEdit editor) in _statisticsFields)
			{
				// Height is measured with word breaking at the wrap width and no height limit.
				int num4 = TextRenderer.MeasureText(graphics, label.Text, Font, new Size(num3, int.MaxValue), TextFormatFlags.WordBreak).Height;
				// A label is never shorter than its editor, which keeps each label and value pair
				// on one row height.
				label.Height = Math.Max(editor.Height, num4 + LogicalToDeviceUnits(2));
			}

			(statisticsTablePanel).Columns[0].Style = TablePanelEntityStyle.Relative;
			(statisticsTablePanel).Columns[0].Width = flag ? 100 : num2;
			(statisticsTablePanel).Columns[1].Style = flag ? TablePanelEntityStyle.Absolute : TablePanelEntityStyle.Relative;
			(statisticsTablePanel).Columns[1].Width = (flag ? 0 : Math.Max(1, (statisticsTablePanel).ClientSize.Width - (statisticsTablePanel).Padding.Horizontal - num2));
			(statisticsTablePanel).Rows[0].Height = (flag ? 50 : 100);
			(statisticsTablePanel).Rows[1].Style = (flag ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.Absolute);
			(statisticsTablePanel).Rows[1].Height = (flag ? 50 : 0);
			// Side by side the tab control sits in column 1 of row 0; stacked it moves to row 1 of
			// column 0, and the rows split the height 50/50.
			statisticsTablePanel.SetCell(xtraTabControl1, (flag ? 1 : 0), (flag ? 0 : 1));
			// A 12-logical-pixel gap separates the panes: below the values when stacked, to their
			// right when side by side.
			_statisticsValuesScroll.Margin = (flag ? new Padding(0, 0, 0, LogicalToDeviceUnits(12)) : new Padding(0, 0, LogicalToDeviceUnits(12), 0));
			// The forced layouts make the footer's height final before the minimum size below adds
			// it.
			_statisticsValuesTable.PerformLayout();
			_statisticsFooter.NormalizeFooterLayout();
			_statisticsFooterTable.PerformLayout();
			(this).MinimumSize = (this).SizeFromClientSize(new Size(LogicalToDeviceUnits(440), LogicalToDeviceUnits(380) + _statisticsFooter.Height));
			// Only a visible window in the normal state is moved. Maximized and minimized windows
			// are left alone.
			if (Visible && WindowState == FormWindowState.Normal)
			{
				// For example, with a working area spanning 0 to 1920 and a window 2000 wide, the
				// upper bound becomes Max(0, -80) = 0, so Left is set to 0.
				Rectangle workingArea = Screen.FromControl(this).WorkingArea;
				// This keeps the window inside the screen's working area after a layout change.
				// Math.Max keeps the clamp's lower bound no greater than its upper bound when the
				// window is larger than the working area, since Math.Clamp throws in that case.
				Location = new Point(Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)), Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
			}
		}

		/// <summary>
		/// The font goes on the control and on all four appearance states. These editors are
		/// read-only, so AppearanceReadOnly is the one actually in use.
		/// </summary>
		private void SetStatisticsEditorFont(TextEdit editor)
		{
			editor.Font = Font;
			foreach (AppearanceObject appearance in new AppearanceObject[] { editor.Properties.Appearance, editor.Properties.AppearanceReadOnly, editor.Properties.AppearanceFocused, editor.Properties.AppearanceDisabled })
			{
				appearance.Font = Font;
				appearance.Options.UseFont = true;
			}
		}

		#endregion


		/// <summary>
		/// Owns the timer and the bar manager and disposes them in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Enabled in the designer with a 1000 ms interval, so it ticks as soon as the form's
		/// message loop runs.
		/// </summary>
		private System.Windows.Forms.Timer cachingStatusQueryTimer;
		private MyPanelControl panelControl1;
		private MyTextEdit sqlCachingScavengeRunCountTextBox;
		private MyLabelControl labelControl1;
		private MyLabelControl label12;
		private MyLabelControl label7;
		private MyTextEdit sqlCachingHitCountTextBox;
		private MyTextEdit sqlCachingRemoveCountTextBox;
		private MyLabelControl label11;
		private MyLabelControl label4;
		private MyTextEdit sqlCachingMissCountTextBox;
		private MyTextEdit sqlCachingAddCountTextBox;
		private MyLabelControl label10;
		private MyLabelControl label8;
		private MyTextEdit sqlCachingItemsInCacheCountTextBox;
		private LineUserControl lineUserControl2;
		private MyLabelControl labelControl6;
		private MyTextEdit threadInfoActiveThreadCountTextEdit;
		private MyLabelControl labelControl5;
		private MyTextEdit threadInfoThreadInUseCountTextEdit;
		private MyTextEdit threadInfoCompletedWorkItemsTextEdit;
		private MyLabelControl labelControl4;
		private MyLabelControl labelControl3;
		private MyTextEdit threadInfoQueuedWorkItemsTextEdit;
		private MyTextEdit threadInfoWorkItemGroupsTextEdit;
		private MyLabelControl labelControl7;
		private MySimpleButton buttonGC;
		private LineUserControl lineUserControl3;
		private MyMemoEdit queueEntriesMemoEdit;
		private MyXtraTabControl xtraTabControl1;
		private MyXtraTabPage xtraTabPage1;
		private MyXtraTabPage xtraTabPage2;
		private MyMemoEdit queueLogMemoEdit;
		/// <summary>
		/// Created by PresetLayout.Content in InitializeStatisticsLayout, not by the designer.
		/// </summary>
		private TablePanel statisticsTablePanel;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		#region Statistics layout

		private XtraScrollableControl _statisticsValuesScroll;
		private TableLayoutPanel _statisticsValuesTable;
		private TablePanel _statisticsFooterTable;
		private FormBottomPanel _statisticsFooter;
		private MySimpleButton _closeStatisticsButton;
		private LabelControl _threadPoolHeader;
		/// <summary>
		/// The array order sets the row order, and index 6 must stay the first thread-pool pair.
		/// </summary>
		private (LabelControl Label, TextEdit Editor)[] _statisticsFields;

		/// <summary>
		/// True from the moment a pass is queued until its finally block runs.
		/// </summary>
		private bool _statisticsMetricsQueued;
		/// <summary>
		/// It starts as the default tuple, with an empty size, a null font, DPI 0 and null text.
		/// The current text is never null, so the first call after the handle exists always queues
		/// a pass.
		/// </summary>
		private (Size ClientSize, Font Font, int DeviceDpi, string Text) _lastStatisticsState;
		#endregion
	}
