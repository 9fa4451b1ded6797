/*
 * Dialog that edits one numeric project ID and can offer a pick list of projects fetched from the
 * bug tracker. Initialize stores the information and resets the cache, error and captured traffic;
 * it must run before the first popup, because the tracker members dereference that information.
 * Each text change re-parses the ID, and OK is enabled only when the text parses. On each popup,
 * checkGetCanFillListValues fetches once through ReadProjectDefaults and then reuses the cache. A
 * failed fetch keeps its exception and shows a link that opens it together with the captured
 * tracker traffic.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.Helper;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Main.Helper.Base;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Main.Helper.Layout;
using DevExpress.Utils.Layout;

namespace SybeNix.Main.BugTracker.Settings
{
    /// <summary>
    /// Dialog that edits ProjectIDInformation.ProjectID. The drop-down list is fetched from the
    /// tracker lazily, on the first popup.
    /// </summary>
    public class ProjectIDEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Owns the hint timer and the bar manager, which are created with it, so disposing it in
        /// Dispose disposes them too.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit projectIDComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl noDropDownItemsLabel;
        /// <summary>
        /// Fires after 2000 ms. Its handler stops it, so the hint hides once and the timer does not
        /// repeat.
        /// </summary>
        private System.Windows.Forms.Timer noDropDownItemsHintTimer;
        /// <summary>
        /// Visible only while the last fetch has failed. Clicking it opens the stored exception and
        /// the captured traffic.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit errorDetailsHyperLinkEdit;

        /// <summary>
        /// Null means the list was not fetched yet or the last fetch failed.
        /// </summary>
        private BugTrackerApi.Common.Objects.DorbevanProject[] _cachedListDefaults;
        /// <summary>
        /// Only Initialize clears this buffer, so traffic from several failed popups before a
        /// success accumulates and is all shown in the details.
        /// </summary>
        private readonly StringBuilder _soapLoggingText = new StringBuilder();

        /// <summary>
        /// Set by Initialize. HasProjectDefaultsSource reads it without a null check, so a popup
        /// before Initialize would throw.
        /// </summary>
        private ProjectIDInformation _information;
        /// <summary>
        /// Holds the last fetch failure. A successful fetch or Initialize sets it back to null, and
        /// the details link reads it.
        /// </summary>
        private Exception _exception;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.Utils.Layout.TablePanel projectIdTablePanel;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// When false, checkGetCanFillListValues returns false without calling ReadProjectDefaults,
        /// so no fetch runs, no exception is stored and the link stays hidden.
        /// </summary>
        protected virtual bool HasProjectDefaultsSource
        {
            get
            {
                // Both parts are needed, because ReadProjectDefaults uses the API and casts the
                // provider to BugTrackerPropertyGridProviderBase.
                return _information.BugTrackerApi != null && _information.ProjectPropertyGridProvider is not null;
            }
        }

        /// <summary>
        /// Exceptions from GetProjects are not caught here. They propagate to
        /// checkGetCanFillListValues, which stores them and shows the error link.
        /// </summary>
        protected virtual BugTrackerApi.Common.Objects.DorbevanProject[] ReadProjectDefaults()
        {
            var oldLogging = _information.BugTrackerApi.Settings.Logging;
            // Swaps in a logger that collects the tracker traffic for the error details, one line
            // per message as "[s] x". The finally block puts the previous logger back even when
            // GetProjects throws, so the form's buffer never stays attached to the shared
            // settings.
            _information.BugTrackerApi.Settings.Logging = (x, s) => _soapLoggingText.AppendLine(string.Format("[{1}] {0}", x, s));
            try
            {
                BugTrackerApi.Common.Params.ProjectsResult resultProjects =
                    _information.BugTrackerApi.GetProjects(
                        new BugTrackerApi.Common.Params.ProjectsInformation()
                        {
                            AdvancedSettings =
                                ((BugTrackerPropertyGridProviderBase)_information.ProjectPropertyGridProvider).LookupBugTrackerAdvancedSettings()
                        });
                // A null Infos leaves the cache null, so the next popup calls the tracker again.
                return resultProjects.Infos;
            }
            finally
            {
                _information.BugTrackerApi.Settings.Logging = oldLogging;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because InitializeProjectIdLayout moves the controls
        /// it creates into a table panel.
        /// </summary>
        public ProjectIDEditForm()
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();
            InitializeProjectIdLayout();
        }

        /// <summary>
        /// The ID is written with the invariant culture so the text round-trips through
        /// TryGetProjectId, which also parses with the invariant culture.
        /// </summary>
        public void Initialize(ProjectIDInformation information)
        {
            _information = information;
            // Clearing the cache, error and captured traffic makes a reused form fetch again for
            // the new information.
            _cachedListDefaults = null;
            _exception = null;
            _soapLoggingText.Clear();
            projectIDComboBox.Properties.Items.Clear();

            noDropDownItemsHintTimer.Stop();
            // Hides the hint and the error link that a previous use of the form may have left
            // visible.
            noDropDownItemsLabel.Visible = errorDetailsHyperLinkEdit.Visible = false;

            // ######################################################################
            // initially fill controls with properties
            projectIDComboBox.Text = information.ProjectID.ToString(CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Called on each text and selection change and at the end of Load, so the OK button tracks
        /// whether the current text parses.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            int iGarbage;
            buttonOK.Enabled = TryGetProjectId(out iGarbage);
        }

        private bool TryGetProjectId(out int projectId)
        {
            // NumberStyles.None accepts digits only, with no sign, spaces or group separators,
            // which is why the text is trimmed first. So "-5", "1,000" and values above
            // int.MaxValue fail, while "007" gives 7.
            return int.TryParse(projectIDComboBox.Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out projectId);
        }


        /// <summary>
        /// Does the same parse as UpdateUI, so only an ID that would enable OK is stored.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            int iProjectId;

            // Invalid text leaves the stored ProjectID unchanged.
            if (TryGetProjectId(out iProjectId))
            {
                // ######################################################################
                // wire controls
                _information.ProjectID = iProjectId;
            }
        }


        /// <summary>
        /// Re-checks the text before writing, because the click handler and the button's
        /// DialogResult act independently of the enabled state UpdateUI sets.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            int iGarbage;
            if (!TryGetProjectId(out iGarbage))
            {
                // buttonOK carries DialogResult.OK, so resetting it here is what keeps the dialog
                // open on invalid text.
                DialogResult = DialogResult.None;
                return;
            }

            // On valid text DialogResult stays OK, so the dialog closes after the parsed ID is
            // written to the information.
            FillControlsToItem();
        }

        private void projectIDComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void projectIDComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Runs once, when the form is first shown.
        /// </summary>
        private void ProjectIDEditForm_Load(object sender, EventArgs e)
        {
            // The minimum size is applied before centering so the form is centered at its final
            // size. UpdateUI runs last so OK reflects the loaded text.
            UpdateProjectIdMetrics();
            CenterToParent();
            InitiallyFillLists();
            FillItemToControls();
            UpdateUI();
        }

        /// <summary>
        /// The traffic buffer may hold lines from several attempts, because only Initialize clears
        /// it.
        /// </summary>
        private void errorDetailsHyperLinkEdit_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            // Marking the event handled stops the editor from trying to open the caption as a
            // link.
            e.Handled = true;
            // The captured traffic is appended below a separator only when some was logged.
            string strMessageText = Logger.MakeTraceMessage(_exception).Trim();
            if (_soapLoggingText.Length > 0)
            {
                strMessageText = strMessageText + Environment.NewLine + Environment.NewLine;
                strMessageText += "##################################";
                strMessageText = strMessageText + Environment.NewLine + Environment.NewLine;
                strMessageText += _soapLoggingText.ToString().Trim();
            }
            using (TextBoxForm textBoxForm = new TextBoxForm())
            {
                // The link's own text is passed to the details window.
                textBoxForm.Initialize(false, strMessageText, errorDetailsHyperLinkEdit.Text);
                textBoxForm.ShowDialog(FindForm());
            }
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer and the bar manager are disposed through components, which is why they
            // were created with it.
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectIDEditForm));
			this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			this.noDropDownItemsLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.projectIDComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
			this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.errorDetailsHyperLinkEdit = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit();
			this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.noDropDownItemsHintTimer = new System.Windows.Forms.Timer(this.components);
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.projectIDComboBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorDetailsHyperLinkEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.formBottomPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			resources.ApplyResources(this.panelControl1, "panelControl1");
			this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
			this.panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
			this.panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
			this.panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
			this.panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
			this.panelControl1.Appearance.Options.UseBackColor = true;
			this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.Controls.Add(this.noDropDownItemsLabel);
			this.panelControl1.Controls.Add(this.projectIDComboBox);
			this.panelControl1.Controls.Add(this.labelControl1);
			this.panelControl1.Name = "panelControl1";
			// 
			// noDropDownItemsLabel
			// 
			resources.ApplyResources(this.noDropDownItemsLabel, "noDropDownItemsLabel");
			this.noDropDownItemsLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("noDropDownItemsLabel.Appearance.Font")));
			this.noDropDownItemsLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("noDropDownItemsLabel.Appearance.FontSizeDelta")));
			this.noDropDownItemsLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("noDropDownItemsLabel.Appearance.FontStyleDelta")));
			this.noDropDownItemsLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("noDropDownItemsLabel.Appearance.ForeColor")));
			this.noDropDownItemsLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("noDropDownItemsLabel.Appearance.GradientMode")));
			this.noDropDownItemsLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("noDropDownItemsLabel.Appearance.Image")));
			this.noDropDownItemsLabel.Appearance.Options.UseFont = true;
			this.noDropDownItemsLabel.Appearance.Options.UseForeColor = true;
			this.noDropDownItemsLabel.Appearance.Options.UseTextOptions = true;
			this.noDropDownItemsLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.noDropDownItemsLabel.Name = "noDropDownItemsLabel";
			// 
			// projectIDComboBox
			// 
			resources.ApplyResources(this.projectIDComboBox, "projectIDComboBox");
			this.projectIDComboBox.Name = "projectIDComboBox";
			this.projectIDComboBox.Properties.AccessibleDescription = resources.GetString("projectIDComboBox.Properties.AccessibleDescription");
			this.projectIDComboBox.Properties.AccessibleName = resources.GetString("projectIDComboBox.Properties.AccessibleName");
			this.projectIDComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("projectIDComboBox.Properties.Appearance.Font")));
			this.projectIDComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("projectIDComboBox.Properties.Appearance.FontSizeDelta")));
			this.projectIDComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("projectIDComboBox.Properties.Appearance.FontStyleDelta")));
			this.projectIDComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("projectIDComboBox.Properties.Appearance.GradientMode")));
			this.projectIDComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("projectIDComboBox.Properties.Appearance.Image")));
			this.projectIDComboBox.Properties.Appearance.Options.UseFont = true;
			this.projectIDComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("projectIDComboBox.Properties.AutoHeight")));
			this.projectIDComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("projectIDComboBox.Properties.Buttons"))))});
			this.projectIDComboBox.Properties.DropDownRows = 15;
			this.projectIDComboBox.Properties.NullValuePrompt = resources.GetString("projectIDComboBox.Properties.NullValuePrompt");
			this.projectIDComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("projectIDComboBox.Properties.NullValuePromptShowForEmptyValue")));
			this.projectIDComboBox.SelectedIndexChanged += new System.EventHandler(this.projectIDComboBox_SelectedIndexChanged);
			this.projectIDComboBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.projectIDComboBox_QueryPopUp);
			this.projectIDComboBox.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.projectIDComboBox_CloseUp);
			this.projectIDComboBox.TextChanged += new System.EventHandler(this.projectIDComboBox_TextChanged);
			// 
			// labelControl1
			// 
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
			this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
			this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
			this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
			this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
			this.labelControl1.Appearance.Options.UseFont = true;
			this.labelControl1.Name = "labelControl1";
			// 
			// errorDetailsHyperLinkEdit
			// 
			this.errorDetailsHyperLinkEdit.AllowAutoWidth = true;
			resources.ApplyResources(this.errorDetailsHyperLinkEdit, "errorDetailsHyperLinkEdit");
			this.errorDetailsHyperLinkEdit.CausesValidation = false;
			this.errorDetailsHyperLinkEdit.Name = "errorDetailsHyperLinkEdit";
			this.errorDetailsHyperLinkEdit.Properties.AccessibleDescription = resources.GetString("errorDetailsHyperLinkEdit.Properties.AccessibleDescription");
			this.errorDetailsHyperLinkEdit.Properties.AccessibleName = resources.GetString("errorDetailsHyperLinkEdit.Properties.AccessibleName");
			this.errorDetailsHyperLinkEdit.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.BackColor")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.Font")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.FontSizeDelta")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.FontStyleDelta")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.GradientMode")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Appearance.Image")));
			this.errorDetailsHyperLinkEdit.Properties.Appearance.Options.UseBackColor = true;
			this.errorDetailsHyperLinkEdit.Properties.Appearance.Options.UseFont = true;
			this.errorDetailsHyperLinkEdit.Properties.AutoHeight = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.AutoHeight")));
			this.errorDetailsHyperLinkEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.errorDetailsHyperLinkEdit.Properties.Caption = resources.GetString("errorDetailsHyperLinkEdit.Properties.Caption");
			this.errorDetailsHyperLinkEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.AutoComplete")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.BeepOnError")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.EditMask = resources.GetString("errorDetailsHyperLinkEdit.Properties.Mask.EditMask");
			this.errorDetailsHyperLinkEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.IgnoreMaskBlank")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.MaskType")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.PlaceHolder")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.SaveLiteral")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.ShowPlaceHolders")));
			this.errorDetailsHyperLinkEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.Mask.UseMaskAsDisplayFormat")));
			this.errorDetailsHyperLinkEdit.Properties.NullValuePrompt = resources.GetString("errorDetailsHyperLinkEdit.Properties.NullValuePrompt");
			this.errorDetailsHyperLinkEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("errorDetailsHyperLinkEdit.Properties.NullValuePromptShowForEmptyValue")));
			this.errorDetailsHyperLinkEdit.Properties.ReadOnly = true;
			this.errorDetailsHyperLinkEdit.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.errorDetailsHyperLinkEdit_OpenLink);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
			this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
			this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
			this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
			this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
			this.buttonOK.Appearance.Options.UseFont = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
			this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.WantDrawFocusRectangle = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
			this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
			this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
			this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
			this.buttonCancel.Appearance.Options.UseFont = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
			this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.WantDrawFocusRectangle = true;
			// 
			// noDropDownItemsHintTimer
			// 
			this.noDropDownItemsHintTimer.Interval = 2000;
			this.noDropDownItemsHintTimer.Tick += new System.EventHandler(this.noDropDownItemsHintTimer_Tick);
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
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
			this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
			this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
			this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Manager = this.barManager;
			// 
			// barDockControlBottom
			// 
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
			this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
			this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
			this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
			this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Manager = this.barManager;
			// 
			// barDockControlLeft
			// 
			resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
			this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
			this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
			this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
			this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Manager = this.barManager;
			// 
			// barDockControlRight
			// 
			resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
			this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
			this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
			this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
			this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Manager = this.barManager;
			// 
			// buttonMenuImport
			// 
			resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
			this.buttonMenuImport.Id = 0;
			this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
			this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
			this.buttonMenuImport.Name = "buttonMenuImport";
			// 
			// buttonMenuLink
			// 
			resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
			this.buttonMenuLink.Id = 1;
			this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
			this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
			this.buttonMenuLink.Name = "buttonMenuLink";
			// 
			// formBottomPanel1
			// 
			resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
			this.formBottomPanel1.Controls.Add(this.errorDetailsHyperLinkEdit);
			this.formBottomPanel1.Controls.Add(this.buttonCancel);
			this.formBottomPanel1.Controls.Add(this.buttonOK);
			this.formBottomPanel1.Name = "formBottomPanel1";
			// 
			// ProjectIDEditForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ProjectIDEditForm.Appearance.FontSizeDelta")));
			this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ProjectIDEditForm.Appearance.FontStyleDelta")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ProjectIDEditForm.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ProjectIDEditForm.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelControl1);
			this.Controls.Add(this.formBottomPanel1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProjectIDEditForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ProjectIDEditForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.projectIDComboBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorDetailsHyperLinkEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.formBottomPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Builds the dialog layout inside panelControl1. A label column and the field row for the
        /// label and combo box come first, then a row for the hint under the combo box, then a row
        /// for the error link across both columns.
        /// </summary>
        private void InitializeProjectIdLayout()
        {
            projectIdTablePanel = BugTrackerSettingsFormLayout.Content(panelControl1, "projectIdTablePanel", true);
            BugTrackerSettingsFormLayout.InsertLabelColumn(projectIdTablePanel);
            BugTrackerSettingsFormLayout.Field(projectIdTablePanel, labelControl1, projectIDComboBox, 6, 3);
            // The row count is read before the new row is added, so it is the index of that new
            // row. For example, if the field uses row 0, the count is 1 and the hint goes into row
            // 1.
            int afterFieldRowIndex = projectIdTablePanel.Rows.Count;
            // The row is given an absolute height of 1.
            projectIdTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1F));
            // Column 1 places the hint under the combo box rather than under the label.
            DialogTableLayout.AddCell(
                projectIdTablePanel,
                noDropDownItemsLabel,
                afterFieldRowIndex,
                1,
                new Padding(0, 0, 0, 6));
            BugTrackerSettingsFormLayout.Row(projectIdTablePanel, errorDetailsHyperLinkEdit, withTopMargin: false, topMargin: 6);
            // Spanning two columns lets the link use the width of both the label and field
            // columns.
            projectIdTablePanel.SetColumnSpan(errorDetailsHyperLinkEdit, 2);

            // The second size, 373 by 168, is the one UpdateProjectIdMetrics applies again as the
            // minimum size.
            BugTrackerSettingsFormLayout.Finish(
                this,
                formBottomPanel1,
                buttonOK,
                buttonCancel,
                new Size(357, 130),
                new Size(373, 168));
            // Both controls are hidden and shown at run time, so the layout follows their
            // visibility.
            BugTrackerSettingsFormLayout.FollowVisibility(noDropDownItemsLabel);
            BugTrackerSettingsFormLayout.FollowVisibility(errorDetailsHyperLinkEdit);
            // Focus starts in the combo box, so the user can type the ID at once.
            ActiveControl = projectIDComboBox;
        }

        private void UpdateProjectIdMetrics()
        {
            // This matches the minimum size given to Finish. It is converted to device units here
            // and again on every DPI change.
            MinimumSize = LogicalToDeviceUnits(new Size(373, 168));
        }

        /// <summary>
        /// A DPI change would otherwise leave the minimum size in the old device units.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateProjectIdMetrics();
        }

        /// <summary>
        /// Returns true when there are entries to show. A missing source, a failed fetch, a null
        /// result or an empty array all give false, and the popup handler cancels on false.
        /// </summary>
        private bool checkGetCanFillListValues()
        {
            // A fetched array is reused even when empty. A failed fetch leaves the cache null, so
            // the next popup tries the tracker again.
            if (_cachedListDefaults is not null)
            {
                return true;
            }

            if (!HasProjectDefaultsSource)
            {
                _cachedListDefaults = null;
                return false;
            }

            try
            {
                _cachedListDefaults = ReadProjectDefaults();
                _exception = null;
                // Hides a link left visible by an earlier failed attempt.
                errorDetailsHyperLinkEdit.Visible = false;
            }
            catch (Exception intentionallyIgnoredException)
            {
                // The failure is logged and stored rather than thrown, so the popup only shows the
                // no-items hint and the error link.
                LogCentral.Current.LogWarn("Intentionally silently ignoring exception from bug tracker while trying to retrieve list of projects.", intentionallyIgnoredException);
                _exception = intentionallyIgnoredException;
                errorDetailsHyperLinkEdit.Visible = true;
            }
            // True only for a non-null, non-empty list, which lets the popup handler use the cache
            // without a null check.
            return _cachedListDefaults != null && _cachedListDefaults.Length > 0;
        }

        /// <summary>
        /// The wait cursor covers the tracker call that the first popup may make, and the previous
        /// cursor is restored afterwards.
        /// </summary>
        private void projectIDComboBox_QueryPopUp(object sender, CancelEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.CaptureAndRestore))
            {
                if (checkGetCanFillListValues())
                {
                    // The item list is rebuilt from the cache on each popup, so clearing it first
                    // prevents duplicates when the popup opens again.
                    projectIDComboBox.Properties.Items.Clear();
                    foreach (var item in _cachedListDefaults!)
                    {
                        // Entries hold the combined name/value display string, and CloseUp reduces
                        // the chosen entry again with CleanupValue. For example, a project with
                        // value 12 is listed under its combined text, but after a pick the text
                        // field is set to the cleaned value.
                        string value = BugTrackerApi.Common.BugTrackerHelper.CombineAdvancedSettingValue(item.Name, item.Value);
                        if (!string.IsNullOrEmpty(value) && value.Length > 0)
                        {
                            projectIDComboBox.Properties.Items.Add(value);
                        }
                    }

                    // The list can still end up empty when every entry combines to an empty
                    // string. The popup is cancelled then, as when nothing was fetched.
                    e.Cancel =
                        (projectIDComboBox.Properties.Items.Count <= 0);
                }
                else
                {
                    e.Cancel = true;
                }

                // controls anzeigen
                if (e.Cancel)
                {
                    // Stopping before starting restarts the two-second hint on each failed popup
                    // attempt instead of letting an earlier countdown hide it early.
                    noDropDownItemsHintTimer.Stop();
                    noDropDownItemsLabel.Visible = true;
                    noDropDownItemsHintTimer.Start();
                }
                else
                {
                    // The hint is hidden at once on a successful popup.
                    noDropDownItemsHintTimer.Stop();
                    noDropDownItemsHintTimer.Enabled = false;
                    noDropDownItemsLabel.Visible = false;
                }
            }
        }

        private void projectIDComboBox_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            // Rejecting the picked list entry stops the combined name/value display string from
            // becoming the text. The result of CleanupValue is written instead, and that text is
            // what TryGetProjectId parses.
            e.AcceptValue = false;

            // A value that is not a string becomes null here and is still passed to CleanupValue.
            string strCode = e.Value as string;
            projectIDComboBox.Text = BugTrackerApi.Common.BugTrackerHelper.CleanupValue(strCode);
        }

        /// <summary>
        /// A single tick hides the hint. Stopping the timer stops it from repeating, and the next
        /// failed popup restarts it.
        /// </summary>
        private void noDropDownItemsHintTimer_Tick(object sender, EventArgs e)
        {
            noDropDownItemsHintTimer.Stop();
            noDropDownItemsLabel.Visible = false;
        }
    }
}
