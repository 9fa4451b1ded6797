using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.ReportDesigner.Code;
using SybeNix.ReportDesigner.UI.DataSetEditing;
using SybeNix.ReportDesigner.UI.Main;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ZetaShortPaths;

namespace SybeNix.ReportDesigner.UI.MainNewInherited;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class InheritanceResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal InheritanceResources() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.ReportDesigner.UI.MainNewInherited.InheritanceResources", typeof(InheritanceResources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    internal static string buttonEditDataSet_Text {
        get {
            return ResourceManager.GetString("buttonEditDataSet_Text", resourceCulture);
        }
    }
    
    internal static string buttonEditPermissions_Text {
        get {
            return ResourceManager.GetString("buttonEditPermissions_Text", resourceCulture);
        }
    }
    
    internal static string buttonExportReport_Text {
        get {
            return ResourceManager.GetString("buttonExportReport_Text", resourceCulture);
        }
    }
    
    internal static string buttonHelp_Text {
        get {
            return ResourceManager.GetString("buttonHelp_Text", resourceCulture);
        }
    }
    
    internal static string buttonOpenContainingFolder_Text {
        get {
            return ResourceManager.GetString("buttonOpenContainingFolder_Text", resourceCulture);
        }
    }
    
    internal static string buttonOptions_Text {
        get {
            return ResourceManager.GetString("buttonOptions_Text", resourceCulture);
        }
    }
    
    internal static string buttonResetLayout_Text {
        get {
            return ResourceManager.GetString("buttonResetLayout_Text", resourceCulture);
        }
    }
    
    internal static byte[] forreport_arrow_down_left {
        get {
            object obj = ResourceManager.GetObject("forreport_arrow_down_left", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_floppy_disk {
        get {
            object obj = ResourceManager.GetObject("forreport_floppy_disk", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_folder {
        get {
            object obj = ResourceManager.GetObject("forreport_folder", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_folder_document {
        get {
            object obj = ResourceManager.GetObject("forreport_folder_document", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_inbox_out {
        get {
            object obj = ResourceManager.GetObject("forreport_inbox_out", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_keyboard_key_o {
        get {
            object obj = ResourceManager.GetObject("forreport_keyboard_key_o", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_lock {
        get {
            object obj = ResourceManager.GetObject("forreport_lock", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_question {
        get {
            object obj = ResourceManager.GetObject("forreport_question", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static byte[] forreport_table {
        get {
            object obj = ResourceManager.GetObject("forreport_table", resourceCulture);
            return ((byte[])(obj));
        }
    }
    
    internal static System.Drawing.Icon forreport_window_equalizer {
        get {
            object obj = ResourceManager.GetObject("forreport_window_equalizer", resourceCulture);
            return ((System.Drawing.Icon)(obj));
        }
    }
}

/// <summary>
/// MainNewInherited
/// </summary>
public class MainFormNewInherited : XRDesignRibbonForm, IXRDesignPanelProvider
{
    private DevExpress.XtraBars.BarButtonItem buttonEditDataSet;

    private DevExpress.XtraBars.BarButtonItem buttonOpenContainingFolder;

    private DevExpress.XtraBars.BarButtonItem buttonHelp;

    private DevExpress.XtraBars.BarButtonItem buttonEditPermissions;

    private DevExpress.XtraBars.BarButtonItem buttonResetLayout;

    private DevExpress.XtraBars.BarButtonItem buttonExportReport;

    private DevExpress.XtraBars.BarButtonItem buttonOptions;

    private readonly CustomCommandHandler _ch;

    private string _prevFileName = null;

    private bool _wantRestart = false;

    private System.ComponentModel.IContainer components;

    XRDesignPanel currentDesignPanel => ActiveDesignPanel;
    /// <summary>
    /// Initializes a new instance of the <see cref="MainFormNewInherited"/> class.
    /// </summary>
    public MainFormNewInherited()
    {
        //
        // The InitializeComponent() call is required for Windows Forms designer support.
        //
        InitializeComponent();
        if (!DesignModeHelper.IsDesignMode)
        {
            Application.Idle += application_Idle;
            this.Icon = InheritanceResources.forreport_window_equalizer;
            this.IconOptions.Icon = InheritanceResources.forreport_window_equalizer;
            this.ShowIcon = true;
            this.IconOptions.ShowIcon = true;
            FormIconOptions.Default.Icon = InheritanceResources.forreport_window_equalizer;
     
            this.AutoScaleMode = AutoScaleMode.None;
            addCustomRibbonButtons();
            _ch = new CustomCommandHandler(this, base.DesignMdiController);
            base.DesignMdiController.AddCommandHandler(_ch);
        }
    }

    private void addCustomRibbonButtons()
    {
        var startPage = this.Ribbon.Pages[0];
        var serverPage = this.Ribbon.Pages[3]; // ToolsTab

        var layoutGroup = startPage.Groups[0];
        var itemsGroup = startPage.Groups[1];

        var reportSettingsGroup = serverPage.Groups[4];

        buttonExportReport = new DevExpress.XtraBars.BarButtonItem {Caption = InheritanceResources.buttonExportReport_Text};
        buttonEditDataSet = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonEditDataSet_Text };
        buttonEditPermissions = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonEditPermissions_Text };
        buttonOpenContainingFolder = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonOpenContainingFolder_Text };
        buttonHelp = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonHelp_Text };
        buttonOptions = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonOptions_Text };
        buttonResetLayout = new DevExpress.XtraBars.BarButtonItem { Caption = InheritanceResources.buttonResetLayout_Text };

        buttonExportReport.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_inbox_out);
        buttonEditDataSet.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_table);
        buttonEditPermissions.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_lock);
        buttonOpenContainingFolder.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_folder_document);
        buttonHelp.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_question);
        buttonOptions.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_keyboard_key_o);
        buttonResetLayout.ImageOptions.SvgImage = makeSvg(InheritanceResources.forreport_arrow_down_left);

        buttonExportReport.ItemClick += buttonExportReport_ItemClick;
        buttonEditDataSet.ItemClick += buttonEditDataSet_ItemClick;
        buttonEditPermissions.ItemClick += buttonEditPermissions_ItemClick;
        buttonOpenContainingFolder.ItemClick += buttonOpenContainingFolder_ItemClick;
        buttonHelp.ItemClick += buttonHelp_ItemClick;
        buttonOptions.ItemClick += buttonOptions_ItemClick;
        buttonResetLayout.ItemClick += buttonResetLayout_ItemClick;

        layoutGroup.ItemLinks.Add(buttonExportReport);

        itemsGroup.ItemLinks.Add(buttonEditDataSet, true);

        itemsGroup.ItemLinks.Add(buttonEditPermissions);
        itemsGroup.ItemLinks.Add(buttonOpenContainingFolder);
        itemsGroup.ItemLinks.Add(buttonHelp, true);

        itemsGroup.ItemLinks.Add(buttonOptions);

        reportSettingsGroup.ItemLinks.Add(buttonResetLayout);

    }
    private static SvgImage makeSvg(byte[] raw)
    {
        return SvgImageBinaryConverter.FromByteArray(raw);
    }

    private void application_Idle(object sender, EventArgs e)
    {
        string curFileName = currentDesignPanel?.FileName;
        
        if (!_prevFileName.EqualsNoCase(curFileName))  // optimization
        {
            this.Text = !string.IsNullOrEmpty(curFileName) 
                            ? $"{Path.GetFileName(curFileName)} – SybeNix Management {AppVersionInfo.Version.Major} Report Designer" 
                            : $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer"; // na-dash
            _prevFileName = curFileName;
        }
        UpdateUI();
    }

    public void UpdateUI()
    {
        this.buttonEditDataSet.Enabled = this.CanEditDataSet;
        this.buttonEditPermissions.Enabled = this.CanEditPermissions;
        this.buttonOpenContainingFolder.Enabled = !string.IsNullOrEmpty(currentDesignPanel?.FileName) && Directory.Exists(Path.GetDirectoryName(currentDesignPanel.FileName));
        this.buttonExportReport.Enabled = currentDesignPanel != null && currentDesignPanel.GetCommandEnabled(ReportCommand.SaveCompoundFile);
    }

    public bool CanEditDataSet
    {
        get { return currentDesignPanel?.Report != null; }

    }

    public bool CanEditPermissions
    {
        get { return currentDesignPanel?.Report != null; }
    }

    #region IXRDesignPanelProvider

    XRDesignPanel IXRDesignPanelProvider.DesignPanel
    {
        get { return currentDesignPanel; }
    }

    #endregion

    protected override void OnLoad(EventArgs e)
    {
        // initialization and other settings are done here
        base.OnLoad(e);

        Text = "SybeNix Management {VERSION} Report Designer".Replace("{VERSION}", AppVersionInfo.Version.Major.ToString());

        Settings.Default.UserDesignerOptions.ReportLoadingRestrictionLevel = RestrictionLevel.AllowMinimal;
        Settings.Default.UserDesignerOptions.ConvertBindingsToExpressions = PromptBoolean.False;
        Settings.Default.UserDesignerOptions.DataBindingMode = DataBindingMode.Bindings;

        RestoreResult persistanceRestoreResult;
        persistanceRestoreResult = WinFormsPersistanceHelper.RestoreState(this, new RestoreInformation()
        {
            SuggestZoomPercent = 90, 
            RespectWindowRatio = false,
            AutoCorrectPositionAndSize = false,
        });
        Ribbon.DrawGroupCaptions = DevExpress.Utils.DefaultBoolean.False;

        foreach (DevExpress.XtraBars.Ribbon.RibbonPage page in Ribbon.Pages)
        {
            foreach (DevExpress.XtraBars.Ribbon.RibbonPageGroup g in page.Groups)
            {
                g.CaptionButtonVisible = DefaultBoolean.False;
            }
        }

        if (!persistanceRestoreResult.DidMoveForm)
        {
            CenterToScreen();
        }

        if (!ReportDesignerHost.IsFirstStartAtNewVersion)
        {
            string layout = PersistanceHelper.RestoreValue("MainFormLayout") as string;
            if (!String.IsNullOrEmpty(layout))
            {
                using (var s = new MemoryStream(Encoding.Default.GetBytes(layout)))
                {
                    base.DesignDockManager.RestoreLayoutFromStream(s);
                }
            }
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);

        if (ReportDesignerHost.IsFirstStart)
        {
            string title = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer";

            MyMessageBoxInformation dlgInfo = new MyMessageBoxInformation()
            {
                Owner = this,
                Text = Properties.Resources.ReportDesigner_SR_MainFormFirstStartMsg,
                Caption = title,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button1,
            }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Read)
                .SetButtonText(DialogResult.No, Properties.Resources.SR_NoThanks);

            var dlgres = MyMessageBox.Show(dlgInfo);
            if (dlgres == DialogResult.Yes)
            {
                showShortOnlineHelp();
            }
        }

    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);

        WinFormsPersistanceHelper.SaveState(this);
        using (var s = new MemoryStream())
        {
            base.DesignDockManager.SaveLayoutToStream(s);
            s.Seek(0, SeekOrigin.Begin);
            using (var sr = new StreamReader(s, Encoding.Default))
            {
                PersistanceHelper.SaveValue("MainFormLayout", sr.ReadToEnd());
            }
        }

        if (!e.Cancel && _wantRestart)
        {
            Application.Restart();
        }

    }

    public void EditDataSet()
    {
        if (CanEditDataSet)
        {
            using (DataSetEditingMainForm f = new DataSetEditingMainForm())
            {
                f.Initialize(_ch.Processor.Definition, false /* we always have a design panel here */, currentDesignPanel?.Report);
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    _ch.Processor.Definition.ApplyToReport(currentDesignPanel?.Report);
                    
                    if (currentDesignPanel != null)
                    {
                        currentDesignPanel.ReportState = ReportState.Changed; // because if only the datasettings change, the report designer won't consider changing ReportState
                        UpdateUI();
                    }
                }
            }
        }
    }

    private void buttonEditDataSet_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        EditDataSet();
    }

    private void buttonOpenContainingFolder_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        string containingFolderPath = Path.GetDirectoryName(currentDesignPanel?.FileName);

        if (!string.IsNullOrWhiteSpace(containingFolderPath))
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = containingFolderPath,
                UseShellExecute = true
            });
        }
        UpdateUI();
    }

    private void buttonHelp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        showShortOnlineHelp();
    }

    private static void showShortOnlineHelp()
    {
        ReportDesignerHost.ExecuteOnlineCommand("CmdHowToDesignReports");
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        ReportDesignerHost.IsFirstStart = false;   // don't show the message box again
        ReportDesignerHost.StoreNewVersion();
    }

    private void buttonEditPermissions_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (CanEditPermissions)
        {
            using (EditPermissionsForm f = new EditPermissionsForm())
            {
                f.Initialize(_ch.Processor.Definition);
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    _ch.Processor.Definition.ApplyToReport(currentDesignPanel?.Report);
                    if (currentDesignPanel != null)
                    {
                        currentDesignPanel.ReportState = ReportState.Changed;
                        UpdateUI();
                    }
                }
            }
        }
    }

    private void buttonResetLayout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // clear layout.
        PersistanceHelper.SaveValue("MainFormLayout", string.Empty);

        var dlgInfo = new MyMessageBoxInformation()
                          {
                              Owner = this,
                              Text = Properties.Resources.ReportDesigner_SR_MainForm_resetLayoutBarButtonItem_ItemClick_Restart,
                              Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                              Buttons = MessageBoxButtons.YesNo,
                              Icon = MessageBoxIcon.Question,
                              DefaultButton = MessageBoxDefaultButton.Button2,
                          }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Restart)
                                    .SetButtonText(DialogResult.No, Properties.Resources.SR_Later);
        var res = MyMessageBox.Show(dlgInfo);

        if (res == System.Windows.Forms.DialogResult.Yes)
        {
            _wantRestart = false;  // in case Restart() throws an InvalidOperationException...
            try
            {
                Application.Restart();
            }
            catch (InvalidOperationException)
            {
                _wantRestart = true;  // If unsaved changes exist in the document, the user is prompted to save them. If the user cancels, the process is not restarted.
            }
        }
    }

    private void buttonExportReport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        var dlgInfo = new MyMessageBoxInformation()
                          {
                              Owner = this,
                              Text = Properties.Resources.ReportDesigner_SR_MainForm_exportReportBarButtonItem_ItemClick_Confirm,
                              Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                              Buttons = MessageBoxButtons.YesNo,
                              Icon = MessageBoxIcon.Question,
                              DefaultButton = MessageBoxDefaultButton.Button1,
                          }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Export)
                                    .SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel);
        var pr = MyMessageBox.Show(dlgInfo);
        if (pr == DialogResult.Yes)
        {
            this._ch.Export();
        }
    }

    private void buttonOptions_ItemClick(object sender, ItemClickEventArgs e)
    {
        using (OptionsForm f = new OptionsForm())
        {
            f.ShowDialog(this);
        }
    }

    #region IXRDesignPanelProvider

    void IXRDesignPanelProvider.DoOpenReport(string fileName)
    {
        base.OpenReport(fileName);
    }

    void IXRDesignPanelProvider.DoCloseReport()
    {
        XRDesignPanel panel = currentDesignPanel;
        panel?.ExecCommand(ReportCommand.Close);
        panel?.CloseReport();
    }

    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            if (components != null) 
            {
                components.Dispose();
            }
        }
        base.Dispose( disposing );
    }
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }
    #endregion

}
