/*
 * Handles the report designer's file and data-schema commands itself, so the designer's default
 * handling of them does not run. Reports are stored as .repx files: saving writes the layout XML
 * and then appends the data source definition through a ReportFileProcessor kept on the current
 * design panel. Opening loads the layout and then parses and applies the data source. If a
 * connection is needed, it is taken from a "p=" command-line argument or chosen in a dialog, and
 * cancelling throws SilentException. Every member reads the active design panel from the provider
 * at call time, so commands act on whichever report window is current.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraReports.UserDesigner.Native;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using RalvenorShortPaths;
using SybeNix.AppVersion;
using SybeNix.ReportDesigner.Code;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportRuntime.Code;
using SybeNix.RuntimeBase.Code.Sys;

namespace SybeNix.ReportDesigner.UI.DataSetEditing;

public sealed class CustomCommandHandler : ICommandHandler
{
    private IXRDesignPanelProvider _contextProvider;
    private XRDesignMdiController _xrDesignMdiController;

    public CustomCommandHandler(IXRDesignPanelProvider contextProvider, XRDesignMdiController xrDesignMdiController)
    {
        _contextProvider = contextProvider;
        _xrDesignMdiController = xrDesignMdiController;
    }
  
    /// <summary>
    /// Returns null when there is no design panel or no report. Otherwise it reuses the processor
    /// stored on the panel, creating and storing one on first access, so later reads for the same
    /// panel share one data definition.
    /// </summary>
    public ReportFileProcessor Processor
    {
        get
        {
            if (_contextProvider.DesignPanel?.Report == null)
                return null;

            ReportFileProcessor processor = _contextProvider.DesignPanel?.GetProcessor();
            if (processor == null)
            {
                processor = new ReportFileProcessor(_contextProvider.DesignPanel?.Report);
                _contextProvider.DesignPanel?.SetProcessor(processor);
            }
            return processor;
        }
    }

    /// <summary>
    /// Wraps the active panel's FileName. With no panel the getter yields null and the setter does
    /// nothing.
    /// </summary>
    private string fileName
    {
        get
        {
            return _contextProvider.DesignPanel?.FileName;
        }
        set
        {
            if (_contextProvider.DesignPanel == null)
                return;

            _contextProvider.DesignPanel.FileName = value;
        }
    }    

    private bool fileNameExists
    {
        get
        {
            return !string.IsNullOrEmpty(_contextProvider.DesignPanel?.FileName);
        }
    }

    #region ICommandHandler Members

    /// <summary>
    /// Claims seven commands and sets useNextHandler to false so no later handler also acts on
    /// them. For any other command it returns false and leaves useNextHandler unchanged. The switch
    /// in HandleCommand has no branch for EditQuery, so claiming it ends that command with no
    /// action.
    /// </summary>
    public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
    {
        if (command == ReportCommand.NewReport ||
            command == ReportCommand.OpenFile ||
            command == ReportCommand.SaveFile ||
            command == ReportCommand.SaveFileAs ||
            command == ReportCommand.SaveAll ||
            command == ReportCommand.EditQuery || command == ReportCommand.EditDataSchema)
        {
            useNextHandler = false;
            return true;
        }

        return false;
    }

    public void HandleCommand(ReportCommand command, object[] arguments)
    {
        bool useNextHandler = true;
        // Repeats the check so that a direct call with an unclaimed command does nothing.
        if (!CanHandleCommand(command, ref useNextHandler))
            return;
        
        // The definition and toolbox are cleared first, so the data set editor reached through the
        // switch's NewReport case starts from an empty definition.
        if (command == ReportCommand.NewReport)
        {
            Processor.Definition.Clear();
            _contextProvider.DesignPanel?.ExecCommand(ReportCommand.ClearToolbox);
        }

        switch (command)
        {
            case ReportCommand.OversizedPageError:
                break;
            case ReportCommand.NewReport:
            case ReportCommand.EditDataSchema:
                _contextProvider.EditDataSet();
                break;
            case ReportCommand.OpenFile:
                if (_contextProvider.DesignPanel != null)
                {
                    // The user may save or discard pending changes first. Cancel aborts the open
                    // and leaves the current report untouched.
                    if (_contextProvider.DesignPanel.SaveChangedReport() == DialogResult.Cancel)
                        break;
                }
                OpenFileDialog openDialog = new OpenFileDialog();

                openDialog.Filter = string.Format(Resources.ReportDesigner_SR_ReportFileFilter, ".repx", ".repx");
                openDialog.Multiselect = false;
                openDialog.CheckFileExists = true;
                // Uses the same persisted key as saveAs, with My Documents as the default when
                // nothing has been stored yet.
                openDialog.InitialDirectory = PersistanceHelper.RestoreValue("OpenDialog.InitialDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
                using (openDialog)
                {
                    if (openDialog.ShowDialog() == DialogResult.OK)
                    {
                        PersistanceHelper.SaveValue("OpenDialog.InitialDirectory", Path.GetDirectoryName(openDialog.FileName));

                        _contextProvider.DoOpenReport(openDialog.FileName);

                        try
                        {
                            // A DbException is reported and the report stays open without a
                            // working data source. Any other failure, including SilentException
                            // from needConnectionCallback, closes the report that was just loaded
                            // and is rethrown.
                            Processor.ParseAndApplyDataSource(openDialog.FileName, needConnectionCallback, null);
                        }
                        catch (DbException dbEx)
                        {
                            ReportDesignerHost.DoHandleException(dbEx);
                        }
                        catch
                        {
                            _contextProvider.DoCloseReport();
                            throw;
                        }

                        // Only reached when the data source was applied or a database error was
                        // reported.
                        if (_contextProvider.DesignPanel != null)
                            _contextProvider.DesignPanel.ReportState = ReportState.Opened;
                    }
                }
                break;
            case ReportCommand.SaveAll:
                 {
                    // Sends SaveFile to each report window's own panel, so every window uses its
                    // own file name and processor.
                    ProcessForms(_xrDesignMdiController, container => container.DesignPanel.ExecCommand(ReportCommand.SaveFile)); // Call SaveFile for all opened reports
                    break;
                }
            case ReportCommand.SaveFile:
                // A report that has never been saved has no file name and goes through the Save As
                // dialog instead.
                if (fileNameExists)
                {
                    save();
                    break;
                }
                saveAs();
                break;
            case ReportCommand.SaveFileAs:
                saveAs();
                break;
        }
    }

    /// <summary>
    /// Child controls that are not design panel containers are skipped. The delegate runs once per
    /// container in the order MdiChildren returns them.
    /// </summary>
    private void ProcessForms(XRDesignMdiController xrDesignMdiController, Action<IXRDesignPanelContainer> predicate)
    {
        foreach (Control control in getMdiChildren(xrDesignMdiController))
        {
            if (control is IXRDesignPanelContainer designPanelContainer)
            {
                predicate(designPanelContainer);
            }
        }
    }

    private static IEnumerable<Control> getMdiChildren(XRDesignMdiController xrDesignMdiController)
    {
        // Reads the controller's MdiChildren property by name through GetProperty.
        return xrDesignMdiController.GetProperty<IEnumerable<Control>>("MdiChildren");
    }

    #endregion

    

    /// <summary>
    /// Called by ParseAndApplyDataSource when the definition needs a connection. A valid "p="
    /// command-line argument fills the connection silently. Otherwise the user either picks a
    /// connection in DataSetEditingMainForm or cancels, and cancelling throws SilentException to
    /// abort the load.
    /// </summary>
    private void needConnectionCallback(EvtaLioDesignerDataDefinition definition)
    {
        if (!getCommandLineConnectionString(definition))
        {
            var mb = new MyMessageBoxInformation()
            {
                Owner = _contextProvider.DesignPanel,
                Text = Resources.ReportDesigner_SR_CustomCommandHandler_needConnectionCallback_Info,
                Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                Buttons = MessageBoxButtons.OKCancel,
                Icon = MessageBoxIcon.Information,
            };
            // The OK button is relabelled to the select-connection text, so OK means "choose a
            // connection now".
            var result = MyMessageBox.Show(mb.SetButtonText(DialogResult.OK, Resources.SelectConnection));
            if (result == DialogResult.OK)
            {
                using (DataSetEditingMainForm mainForm = new DataSetEditingMainForm())
                {
                    mainForm.Initialize(definition, true, _contextProvider.DesignPanel?.Report);
                    if (mainForm.ShowDialog(_contextProvider.DesignPanel) != DialogResult.OK)
                        throw new SilentException();
                }
            }
            else
            {
                throw new SilentException();
            }
        }
    }

    private static bool getCommandLineConnectionString(EvtaLioDesignerDataDefinition definition)
    {
        string cnnStr = parseCommandLine();
        if (string.IsNullOrEmpty(cnnStr))
            return false;

        // The Connection is built only to get a name derived from the string. Only its name and
        // connection string are copied into the definition.
        Connection connection = new Connection(EvtaLioDesignerDataDefinition.GetConnectionName(cnnStr), cnnStr);

        definition.ConnectionName = connection.Name;
        definition.ConnectionString = connection.ConnectionString;

        return true;
    }

    /// <summary>
    /// Only the first argument starting with "p=" is used. For example, p="C:\proj" becomes C:\proj
    /// after quotes and whitespace are trimmed. If that path is empty or invalid, null is returned
    /// and later arguments are not checked.
    /// </summary>
    private static string parseCommandLine()
    {
        string[] arguments = Environment.GetCommandLineArgs();
        // The executable path counts as an argument, so it is also tested against the prefix.
        if (arguments.Length == 0)
            return null;

        string parameter = "p=";
        foreach (string arg in arguments)
        {
            if (!arg.StartsWith(parameter))
                continue;

            string file = arg.Substring(parameter.Length).Trim('"', '\'', ' ', '\t', '\r', '\n');
            if (!string.IsNullOrEmpty(file) && ProjectHelper.IsValidFileOrFolderPath(file))
                return ProjectHelper.GetConnectionString(new ZspFileOrDirectoryInfo(file));
            return null;
        }
        return null;
    }

    private void saveAs()
    {
        SaveFileDialog saveDialog = new SaveFileDialog();
        saveDialog.Filter = string.Format(Resources.ReportDesigner_SR_ReportFileFilter, ".repx", ".repx");
        saveDialog.InitialDirectory = PersistanceHelper.RestoreValue("OpenDialog.InitialDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
        // With no file name yet, the report's type name is proposed.
        saveDialog.FileName = string.IsNullOrEmpty(fileName) ? _contextProvider.DesignPanel?.Report.GetType().Name : fileName;

        using (saveDialog)
        {
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // Setting the panel's file name first lets later SaveFile commands skip the
                // dialog. Unlike opening, this does not store the chosen directory.
                fileName = saveDialog.FileName;
                save();
            }
        }
    }

    private void save()
    {
        // A backup is made before the layout is overwritten. The data source is appended after the
        // layout is written, because it is added to the file just written.
        FileBackupController.CheckCreateBackupOfFile(fileName);
        _contextProvider.DesignPanel?.Report.SaveLayoutToXml(fileName);
        Processor.AppendDataSourceToReportXmlFile(fileName, false);
        if (_contextProvider.DesignPanel != null)
            _contextProvider.DesignPanel.ReportState = ReportState.Saved;
    }

    /// <summary>
    /// Writes a copy of the report to a chosen file without changing the panel's file name or
    /// state. It remembers its own directory under a separate key and passes true to
    /// AppendDataSourceToReportXmlFile, where save passes false.
    /// </summary>
    public void Export()
    {
        SaveFileDialog saveDialog = new SaveFileDialog();
        saveDialog.Filter = string.Format(Resources.ReportDesigner_SR_ReportFileFilter, ".repx", ".repx");
        saveDialog.InitialDirectory = PersistanceHelper.RestoreValue("ExportReport.InitialDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
        saveDialog.FileName = string.IsNullOrEmpty(fileName) ? _contextProvider.DesignPanel?.Report.GetType().Name : fileName;

        using (saveDialog)
        {
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // This local variable shadows the fileName property, so the panel's stored name
                // stays unchanged.
                string fileName = saveDialog.FileName;
                // Stores the drive or share plus directory of the exported file for the next
                // export dialog.
                PersistanceHelper.SaveValue("ExportReport.InitialDirectory", ZspPathHelper.GetDriveOrShareAndDirectory(fileName));
                _contextProvider.DesignPanel?.Report.SaveLayoutToXml(fileName);
                Processor.AppendDataSourceToReportXmlFile(fileName, true);
            }
        }
    }

}
