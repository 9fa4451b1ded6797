/*
 * Shows one bug-tracker entry for a planned test case result: a checkbox that decides whether
 * storing files or updates a bug, a read-only box with the linked issue's alternative ID, and a
 * drop-down button whose menu opens the bug, its project or the tracker start page. NotifyLoaded
 * keeps the bug-tracker-aware item and its first tracker item, NotifyTestResultChanged sets the
 * checkbox from the result's settings, and NotifyStored, when the box is checked, gathers summary,
 * description and attachments, may show an entry form, then sets up a background worker that adds
 * or updates the issue. updateUI turns the menu items on or off and runs on load, text, checkbox
 * and popup events. Every call into MainHost sits in a protected virtual method, so a subclass can
 * replace each one.
 */
#nullable disable
using System;
using System.ComponentModel;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Linking;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.BugTracker.BugTrackerItemEditing
{
  public class SingleBugTrackerItemControl : ExtendedUserControlBase, ISinglePlannedTestCaseResultItemControl
  {
    /// <summary>
    /// The item whose settings, project and links drive every URL lookup and upload; Initialize,
    /// NotifyLoaded and NotifyStored each overwrite it, so the last caller wins.
    /// </summary>
    private IBugTrackerAware _bugTrackerAware;
    private IContainer components;
    private TablePanel singleBugTablePanel;
    private MyCheckEdit automaticallyAddToBugTrackerCheckBox;
    private MyTextEdit bugTrackerIDTextBox;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private PopupMenu popupMenu;
    private MyDropDownButton buttonMenu;
    private BarButtonItem buttonOpenBug;
    private BarButtonItem buttonOpenProject;
    private BarButtonItem buttonOpenBugTracker;
    /// <summary>
    /// Kept so UseParentContentPadding can turn off the control's own 12-unit padding.
    /// </summary>
    private HostedContentPadding _singleBugPadding;

    public SingleBugTrackerItemControl()
    {
      InitializeComponent();
      // Must follow InitializeComponent, because it moves controls that the designer code creates
      // into the table panel.
      InitializeSingleBugLayout();
    }

    internal void UseParentContentPadding()
    {
      _singleBugPadding.Enabled = false;
    }

    private void InitializeSingleBugLayout()
    {
      singleBugTablePanel = new TablePanel
      {
        Name = "singleBugTablePanel",
        Dock = System.Windows.Forms.DockStyle.Top,
        AutoSize = true,
        AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
        Padding = new System.Windows.Forms.Padding(12),
        Margin = System.Windows.Forms.Padding.Empty
      };
      // The first column takes all spare width for the ID box, and the second sizes itself to the
      // menu button; both rows size to their content.
      singleBugTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      singleBugTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
      singleBugTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      singleBugTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      Controls.Add(singleBugTablePanel);
      _singleBugPadding = new HostedContentPadding(this, singleBugTablePanel, 12);
      // The panel is added after the designer's controls, so it is brought to the front of the
      // z-order.
      singleBugTablePanel.BringToFront();

      // Overrides the designer's AutoWidth = true, so the cell, not the caption length, decides
      // the checkbox width.
      automaticallyAddToBugTrackerCheckBox.Properties.AutoWidth = false;
      automaticallyAddToBugTrackerCheckBox.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
      automaticallyAddToBugTrackerCheckBox.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
      DialogTableLayout.AddCell(singleBugTablePanel, automaticallyAddToBugTrackerCheckBox, 0, 0,
        new System.Windows.Forms.Padding(0, 0, 0, 10));
      // Spanning both columns puts the checkbox alone on the first row, leaving the ID box and
      // menu button side by side below it.
      singleBugTablePanel.SetColumnSpan(automaticallyAddToBugTrackerCheckBox, 2);
      DialogTableLayout.AddCell(singleBugTablePanel, bugTrackerIDTextBox, 1, 0,
        new System.Windows.Forms.Padding(0, 0, 8, 0));
      DialogTableLayout.AddCell(singleBugTablePanel, buttonMenu, 1, 1, System.Windows.Forms.Padding.Empty);
      buttonMenu.AutoSize = false;
      UpdateSingleBugMetrics();
    }

    private void UpdateSingleBugMetrics()
    {
      // A DPI change that arrives before the layout is built would otherwise touch controls that
      // are not yet arranged.
      if (singleBugTablePanel == null)
      {
        return;
      }

      // Minimum and maximum are equal, so the button has a fixed size in logical units; at 144
      // DPI, 48x28 becomes 72x42 device pixels.
      buttonMenu.MinimumSize = buttonMenu.MaximumSize = LogicalToDeviceUnits(new System.Drawing.Size(48, 28));
      buttonMenu.Padding = new System.Windows.Forms.Padding(LogicalToDeviceUnits(2));
    }

    /// <summary>
    /// Re-applies the fixed button size after a monitor or scaling change, since the pixel values
    /// were computed for the old DPI.
    /// </summary>
    protected override void OnDpiChangedAfterParent(EventArgs e)
    {
      base.OnDpiChangedAfterParent(e);
      UpdateSingleBugMetrics();
    }

    /// <summary>
    /// Set by NotifyLoaded to the first stored tracker item, or null when there is none;
    /// NotifyStored reads it to choose between adding and updating.
    /// </summary>
    public BugTrackerItem BugTrackerItem
    {
      get;

      set;
    }

    /// <summary>
    /// Whether a host shows refresh and search buttons beside the item; this control has neither of its own (its
    /// menu opens the bug, project or tracker), so the result editor's settings are kept only.
    /// </summary>
    [DefaultValue(true)]
    public bool ButtonRefreshVisible { get; set; } = true;

    [DefaultValue(true)]
    public bool ButtonSearchVisible { get; set; } = true;

    /// <summary>
    /// Hidden from the designer and stored nowhere else: the checkbox state is the only copy of
    /// this flag.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public bool WantAutomaticallyAddToBugTracker
    {
      get
      {
        return automaticallyAddToBugTrackerCheckBox.Checked;
      }

      set
      {
        automaticallyAddToBugTrackerCheckBox.Checked = value;
      }
    }

    /// <summary>
    /// Only stores the item; NotifyLoaded and NotifyStored replace it later without consulting this
    /// value.
    /// </summary>
    public void Initialize(IBugTrackerAware bugTrackerAware)
    {
      _bugTrackerAware = bugTrackerAware;
    }

    private void updateUI()
    {
      // A null item makes the lifted comparison null, which is not true, so the open-bug item is
      // disabled; an ID of 0 disables it as well.
      bool url1 = this.BugTrackerItem?.ID > 0;
      buttonOpenBug.Enabled = url1;

      // The tracker and project items are enabled only when the host returns a non-empty URL for
      // them.
      string url = this.GetTrackerStartUrl();
      buttonOpenBugTracker.Enabled = !string.IsNullOrEmpty(url);

      url = this.GetTrackerProjectUrl();
      buttonOpenProject.Enabled = !string.IsNullOrEmpty(url);
    }

    private void bugTrackerIDTextBox_TextChanged(object sender, EventArgs e)
    {
      updateUI();
    }

    private void automaticallyAddToBugTrackerCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      updateUI();
    }

    private void BugTrackerHistoryItemControl_Load(object sender, EventArgs e)
    {
      // In the designer the URL lookups would reach MainHost, so updating is skipped there.
      if (DesignModeHelper.IsDesignMode)
      {
        return;
      }

      updateUI();
    }

    /// <summary>
    /// Called when the test result changes (new result loaded).
    /// Notification from parent - do NOT call back to parent.
    /// </summary>
    public void NotifyTestResultChanged(TestResult testResult)
    {
      if (testResult == null)
      {
        // With no result there is no setting to read, so the box is cleared and a later store
        // files nothing.
        this.WantAutomaticallyAddToBugTracker = false;
      }
      else
      {
        // self-loading - only read from data, do NOT call NotifyLoaded on parent
        var wantAutomaticallyAddToBugTracker = this.ReadAutomaticBugSetting(testResult);
        this.WantAutomaticallyAddToBugTracker = wantAutomaticallyAddToBugTracker;
      }
    }

    public void NotifyLoaded(PlannedTestCaseResultItem plannedTestCaseResultItem)
    {
      // Replaces the stored item, so later URL lookups and uploads use the newly loaded result.
      _bugTrackerAware = plannedTestCaseResultItem;
      var items = this.ReadTrackerItems(plannedTestCaseResultItem);
      // Only the first tracker item is shown and edited, even when the collection holds several.
      this.BugTrackerItem = items.GetFirstOrDefault();

      var altBug = this.BugTrackerItem?.AlternativeIssueIDIntelligent;
      // An alternative ID of "0" means no issue, so it shows as empty just like a missing one; for
      // example "0" gives "" and "1234" gives "1234".
      bugTrackerIDTextBox.Text = (!string.IsNullOrEmpty(altBug) && altBug != "0") ? altBug : string.Empty;
      this.updateUI();
    }

    private void buttonOpenBug_ItemClick(object sender, ItemClickEventArgs e)
    {
      // The enabled state can be stale if the item changed after the popup opened, so the click
      // checks it again.
      if (!this.buttonOpenBug.Enabled)
      {
        return;
      }

      string url = this.GetTrackerItemUrl(this.BugTrackerItem);
      if (string.IsNullOrEmpty(url))
      {
        return;
      }

      this.OpenTrackerUrl(url);
    }

    private void buttonOpenProject_ItemClick(object sender, ItemClickEventArgs e)
    {
      string url = this.GetTrackerProjectUrl();
      if (string.IsNullOrEmpty(url))
      {
        return;
      }

      this.OpenTrackerUrl(url);
    }

    private void buttonOpenBugTracker_ItemClick(object sender, ItemClickEventArgs e)
    {
      string url = this.GetTrackerStartUrl();
      if (string.IsNullOrEmpty(url))
      {
        return;
      }

      this.OpenTrackerUrl(url);
    }

    private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The project and tracker URLs depend on the current item, which can change without any text
      // or checkbox event, so the menu is refreshed just before it opens.
      this.updateUI();
    }

    public void NotifyStored(IBugTrackerAware plannedTestCaseResultItem)
    {
      _bugTrackerAware = plannedTestCaseResultItem;

      // Decided before the form is shown: no item, or an empty one, means a new issue; otherwise
      // the existing item is updated.
      var isNew = this.BugTrackerItem == null || this.BugTrackerItem.IsEmpty;
      var editingData = this.ReadEditingData();

      string summary = editingData.Summary;
      string description = editingData.Description;
      var attachments = editingData.Attachments;

      // With the box unchecked nothing reaches the tracker, though the stored item above has still
      // been replaced.
      if (this.WantAutomaticallyAddToBugTracker)
      {
        var advancedSettings = editingData.AdvancedSettings;
        var okToAdd = true;
        // When the project asks for an entry form, the user edits settings, summary, description
        // and attachments; Cancel or any result other than OK stops the upload entirely.
        if (editingData.UseEntryForm)
        {
          using (var form = new EditBugTrackerItemForm())
          {
            var bugEnteringFieldInfos = this.ReadEditingFields(advancedSettings);
            form.SetAdvancedSettings(isNew, advancedSettings, bugEnteringFieldInfos, summary, description, attachments,
              _bugTrackerAware);

            var formDialogResult = this.ShowTrackerEditor(form);
            if (formDialogResult == System.Windows.Forms.DialogResult.OK)
            {
              // Values read from the host are replaced by the form's values only after OK.
              advancedSettings = form.GetAdvancedSettings();
              summary = form.GetSummary();
              description = form.GetDescription();
              attachments = form.GetAttachments();
            }
            else
            {
              okToAdd = false;
            }
          }
        }

        if (okToAdd)
        {
          // Attachments go with the issue only when the project uploads them without a form, or
          // when the form was used; otherwise an empty collection is sent.
          var autoUploadAttachments = new SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection();
          if (editingData.UploadAttachmentsWithoutForm || editingData.UseEntryForm)
          {
            autoUploadAttachments = attachments;
          }

          var backgroundWorkerLongProgressGuiParameters = new BackgroundWorkerLongProgressGuiParameters();
          backgroundWorkerLongProgressGuiParameters.OwnerForm = this;
          backgroundWorkerLongProgressGuiParameters.Worker = delegate(object s2, System.ComponentModel.DoWorkEventArgs status)
          {
            // An update passes the description but no summary, so a changed summary only reaches a
            // newly added issue.
            if (isNew)
            {
              AddTrackerItem(summary, description, autoUploadAttachments, advancedSettings);
            }
            else
            {
              UpdateTrackerItem(this.BugTrackerItem, description, autoUploadAttachments, advancedSettings);
            }
          };

          // Marked not cancelable, so once the worker starts the progress UI offers no way to stop
          // the add or update.
          backgroundWorkerLongProgressGuiParameters.CancellationMode = ProgressCancellationMode.NotCancelable;
          backgroundWorkerLongProgressGuiParameters.Text = Resources.AddingIssue;

          using (var progressGui = new BackgroundWorkerLongProgressGui(backgroundWorkerLongProgressGuiParameters))
          {
          }
        }
      }
    }

    /// <summary>Overridable for unit testing without MainHost.</summary>
    protected virtual BugTrackerItemCollection ReadTrackerItems(IBugTrackerAware context) =>
      (BugTrackerItemCollection)MainHost.Current.BugTrackerModule.GetDiscreteValue(DiscreteBugTrackerItem.UndeleteAllBugTrackerItems, context);

    /// <summary>Overridable for unit testing without MainHost.</summary>
    protected virtual string GetTrackerStartUrl() =>
      MainHost.Current.BugTrackerModule.GetBugTrackerStartPageUrl();

    /// <summary>Overridable for unit testing without MainHost.</summary>
    protected virtual string GetTrackerProjectUrl() =>
      MainHost.Current.BugTrackerModule.GetProjectStartPageUrl((IDynamicSettingsProvider)_bugTrackerAware);

    /// <summary>Overridable for unit testing without MainHost.</summary>
    protected virtual string GetTrackerItemUrl(BugTrackerItem item) =>
      MainHost.Current.BugTrackerModule.GetBugTicketUrl(item?.IssueID ?? 0, item?.AlternativeIssueID, (IDynamicSettingsProvider)_bugTrackerAware);

    /// <summary>Overridable for unit testing without MainHost.</summary>
    protected virtual void OpenTrackerUrl(string url) =>
      MainHost.Current.ShellExecute(url);

    /// <summary>
    /// Overridable: reads form-editing configuration from AppHost, the bug-tracker-aware item and its project.
    /// </summary>
    protected virtual BugTrackerEditingData ReadEditingData()
    {
      // Both the item and its project must implement IDynamicSettingsProvider, and the project's
      // provider must be a ProjectPropertyGridProvider, or the casts throw InvalidCastException.
      var resultProvider =
        MainHost.Current.BugTrackerModule.GetPropertyGridProvider((IDynamicSettingsProvider)_bugTrackerAware);

      var projectProvider =
        (ProjectPropertyGridProvider)MainHost.Current.BugTrackerModule.GetPropertyGridProvider((IDynamicSettingsProvider)_bugTrackerAware.Project);

      // The summary, description and attachments come from the bug-tracker-aware item itself and
      // become the defaults shown in the form.
      MainHost.Current.BugTrackerModule.ExtractInformation(this._bugTrackerAware, out string summary, out string description, out var attachments);

      return new BugTrackerEditingData(
        projectProvider.BugTrackerUseFormToEnterBug,
        projectProvider.BugTrackerUploadAttachmentsWithoutBugEnterForm,
        resultProvider.LookupBugTrackerAdvancedSettings(),
        summary, description, attachments);
    }

    /// <summary>Overridable: reads the field-enter-form configuration from AppHost.</summary>
    protected virtual ConfigureBugEnteringFieldInfoCollection ReadEditingFields(
      System.Collections.Generic.Dictionary<string, string> advancedSettings)
    {
      var fields = MainHost.Current.BugTrackerModule
        .GetPropertyGridProvider((IDynamicSettingsProvider)_bugTrackerAware)
        .LookupBugEnteringFieldInfos();

      // The same dictionary is then handed to the form, and this only runs on the form path,
      // because NotifyStored calls this method only when an entry form is used.
      AdvancedSettingsHelper.ReplaceAttributePlaceholders(advancedSettings, _bugTrackerAware);

      return fields;
    }

    /// <summary>Overridable: reads the automatic-bug-tracking checkbox default from AppHost.</summary>
    protected virtual bool ReadAutomaticBugSetting(TestResult result)
    {
      // The result's provider must be a TestResultPropertyGridProvider, or the cast throws
      // InvalidCastException.
      var provider = (TestResultPropertyGridProvider)MainHost.Current.BugTrackerModule
        .GetPropertyGridProvider((IDynamicSettingsProvider)result);

      return provider.IsAddToBugTrackingCheckBoxCheckedByDefault;
    }

    /// <summary>Overridable: shows the bug-tracker entry form.</summary>
    protected virtual System.Windows.Forms.DialogResult ShowTrackerEditor(EditBugTrackerItemForm form) =>
      form.ShowDialog(this);

    /// <summary>Overridable: calls the bug-tracker add API without progress GUI.</summary>
    protected virtual void AddTrackerItem(
      string summary,
      string description,
      SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection attachments,
      System.Collections.Generic.Dictionary<string, string> settings) =>
      MainHost.Current.BugTrackerModule.DoAddBugTrackerItem(this._bugTrackerAware, summary, description, attachments, settings, LinkingController.GenerateLink);

    /// <summary>Overridable: calls the bug-tracker update API without progress GUI.</summary>
    protected virtual void UpdateTrackerItem(
      BugTrackerItem item,
      string description,
      SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection attachments,
      System.Collections.Generic.Dictionary<string, string> settings) =>
      MainHost.Current.BugTrackerModule.DoUpdateBugTrackerItem(item, description, attachments, settings);

    protected override void Dispose(bool disposing)
    {
      // The bar manager and popup menu were created with this container, so disposing it releases
      // both.
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the checkbox, the read-only ID box, and a bar manager whose three button items are
    /// listed in the popup menu that the drop-down button opens; the second link starts a new
    /// group, so a separator sits before the project item.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var resources = new ComponentResourceManager(typeof(SingleBugTrackerItemControl));
      automaticallyAddToBugTrackerCheckBox = new MyCheckEdit();
      bugTrackerIDTextBox = new MyTextEdit();
      barManager = new BarManager(components);
      barDockControlTop = new BarDockControl();
      barDockControlBottom = new BarDockControl();
      barDockControlLeft = new BarDockControl();
      barDockControlRight = new BarDockControl();
      buttonOpenBug = new BarButtonItem();
      buttonOpenProject = new BarButtonItem();
      buttonOpenBugTracker = new BarButtonItem();
      popupMenu = new PopupMenu(components);
      buttonMenu = new MyDropDownButton();
      ((ISupportInitialize)automaticallyAddToBugTrackerCheckBox.Properties).BeginInit();
      ((ISupportInitialize)bugTrackerIDTextBox.Properties).BeginInit();
      ((ISupportInitialize)barManager).BeginInit();
      ((ISupportInitialize)popupMenu).BeginInit();
      SuspendLayout();

      resources.ApplyResources(automaticallyAddToBugTrackerCheckBox, "automaticallyAddToBugTrackerCheckBox");
      automaticallyAddToBugTrackerCheckBox.Name = "automaticallyAddToBugTrackerCheckBox";
      automaticallyAddToBugTrackerCheckBox.Properties.Appearance.Font =
        (System.Drawing.Font)resources.GetObject("automaticallyAddToBugTrackerCheckBox.Properties.Appearance.Font");
      automaticallyAddToBugTrackerCheckBox.Properties.Appearance.Options.UseFont = true;
      automaticallyAddToBugTrackerCheckBox.Properties.AutoWidth = true;
      automaticallyAddToBugTrackerCheckBox.Properties.Caption =
        resources.GetString("automaticallyAddToBugTrackerCheckBox.Properties.Caption");
      automaticallyAddToBugTrackerCheckBox.CheckedChanged += automaticallyAddToBugTrackerCheckBox_CheckedChanged;

      bugTrackerIDTextBox.Bold = false;
      resources.ApplyResources(bugTrackerIDTextBox, "bugTrackerIDTextBox");
      bugTrackerIDTextBox.Name = "bugTrackerIDTextBox";
      bugTrackerIDTextBox.Properties.Appearance.Font =
        (System.Drawing.Font)resources.GetObject("bugTrackerIDTextBox.Properties.Appearance.Font");
      bugTrackerIDTextBox.Properties.Appearance.Options.UseFont = true;
      bugTrackerIDTextBox.Properties.NullValuePrompt = resources.GetString("bugTrackerIDTextBox.Properties.NullValuePrompt");
      bugTrackerIDTextBox.Properties.ReadOnly = true;
      bugTrackerIDTextBox.TextChanged += bugTrackerIDTextBox_TextChanged;

      barManager.DockControls.Add(barDockControlTop);
      barManager.DockControls.Add(barDockControlBottom);
      barManager.DockControls.Add(barDockControlLeft);
      barManager.DockControls.Add(barDockControlRight);
      barManager.Form = this;
      barManager.Items.AddRange(new BarItem[] { buttonOpenBug, buttonOpenProject, buttonOpenBugTracker });
      barManager.MaxItemId = 9;

      barDockControlTop.CausesValidation = false;
      resources.ApplyResources(barDockControlTop, "barDockControlTop");
      barDockControlTop.Manager = barManager;

      barDockControlBottom.CausesValidation = false;
      resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
      barDockControlBottom.Manager = barManager;

      barDockControlLeft.CausesValidation = false;
      resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
      barDockControlLeft.Manager = barManager;

      barDockControlRight.CausesValidation = false;
      resources.ApplyResources(barDockControlRight, "barDockControlRight");
      barDockControlRight.Manager = barManager;

      resources.ApplyResources(buttonOpenBug, "buttonOpenBug");
      buttonOpenBug.Id = 6;
      buttonOpenBug.Name = "buttonOpenBug";
      buttonOpenBug.ItemClick += buttonOpenBug_ItemClick;

      resources.ApplyResources(buttonOpenProject, "buttonOpenProject");
      buttonOpenProject.Id = 7;
      buttonOpenProject.Name = "buttonOpenProject";
      buttonOpenProject.ItemClick += buttonOpenProject_ItemClick;

      resources.ApplyResources(buttonOpenBugTracker, "buttonOpenBugTracker");
      buttonOpenBugTracker.Id = 8;
      buttonOpenBugTracker.Name = "buttonOpenBugTracker";
      buttonOpenBugTracker.ItemClick += buttonOpenBugTracker_ItemClick;

      popupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[]
      {
        new LinkPersistInfo(buttonOpenBug),
        new LinkPersistInfo(buttonOpenProject, true),
        new LinkPersistInfo(buttonOpenBugTracker)
      });
      popupMenu.Manager = barManager;
      popupMenu.Name = "popupMenu";
      popupMenu.BeforePopup += popupMenu_BeforePopup;

      resources.ApplyResources(buttonMenu, "buttonMenu");
      buttonMenu.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonMenu.Appearance.Font");
      buttonMenu.Appearance.Options.UseFont = true;
      buttonMenu.DropDownArrowStyle = DropDownArrowStyle.Hide;
      buttonMenu.DropDownControl = popupMenu;
      buttonMenu.ImageToTextAlignment = ImageAlignToText.LeftCenter;
      buttonMenu.ImageToTextIndent = 6;
      buttonMenu.ImageOptions.Image = null;
      buttonMenu.ImageOptions.SvgImage = ModernActionIcons.Vector("bug", false);
      buttonMenu.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
      buttonMenu.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
      buttonMenu.ImageLocation = ImageLocation.TopLeft;
      buttonMenu.Name = "buttonMenu";

      Appearance.BackColor = (System.Drawing.Color)resources.GetObject("SingleBugTrackerItemControl.Appearance.BackColor");
      Appearance.Font = (System.Drawing.Font)resources.GetObject("SingleBugTrackerItemControl.Appearance.Font");
      Appearance.Options.UseBackColor = true;
      Appearance.Options.UseFont = true;
      AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(buttonMenu);
      Controls.Add(automaticallyAddToBugTrackerCheckBox);
      Controls.Add(bugTrackerIDTextBox);
      Controls.Add(barDockControlLeft);
      Controls.Add(barDockControlRight);
      Controls.Add(barDockControlBottom);
      Controls.Add(barDockControlTop);
      resources.ApplyResources(this, "$this");
      Name = "SingleBugTrackerItemControl";
      Load += BugTrackerHistoryItemControl_Load;

      ((ISupportInitialize)automaticallyAddToBugTrackerCheckBox.Properties).EndInit();
      ((ISupportInitialize)bugTrackerIDTextBox.Properties).EndInit();
      ((ISupportInitialize)barManager).EndInit();
      ((ISupportInitialize)popupMenu).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
