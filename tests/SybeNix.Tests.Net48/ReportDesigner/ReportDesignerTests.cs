/*
 * Tests the report designer against a copy of the blank project template. The constructor walks up
 * from the test output folder to the first folder containing SybeNix.Runtime and copies the
 * template's top-level files into a fresh temporary project folder. Each test drives the designer
 * (whose form is never shown) or a query editor through commands, while a DialogScript answers the
 * modal windows those commands open, step by step in order. AssertDone then checks that every
 * scripted window appeared and no step failed, before the results are checked against the VistaDB
 * project database.
 */
using System.Data;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using SybeNix.ReportDesigner.UI.DataSetEditing;
using SybeNix.ReportDesigner.UI.MainNewInherited;
using SybeNix.ReportRuntime.Code;
using SybeNix.Tests.Net48.Programs;
using Xunit;
using SqlEditor = SybeNix.ReportDesigner.ExtendedControls.ScintillaSyntaxColoringEditorControl;

namespace SybeNix.Tests.Net48.ReportDesigner;

/// <summary>
/// The report designer's window (not shown) and its dialogs, answered as a user would, on a project
/// database made from the blank project template.
/// </summary>
public sealed class ReportDesignerTests : IDisposable
{
    /// <summary>
    /// A fresh folder per test instance, removed as a whole by Dispose.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "sybenix-designer-" + Guid.NewGuid().ToString("N"));
    private readonly string _projectFile;

    public ReportDesignerTests()
    {
        var template = new DirectoryInfo(MonoProgram.BinFolder);
        while (!Directory.Exists(Path.Combine(template.FullName, "SybeNix.Runtime"))) template = template.Parent;
        var project = Directory.CreateDirectory(Path.Combine(_folder, "Project"));
        // GetFiles copies only files at the top level, so subfolders of the template are not
        // copied.
        foreach (var file in new DirectoryInfo(Path.Combine(template.FullName, "SybeNix.Runtime", "Packaging", "Stationary", "en", "NewBlank")).GetFiles())
            file.CopyTo(Path.Combine(project.FullName, file.Name));
        _projectFile = Path.Combine(project.FullName, "NewBlank.ztproj");
    }

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// The designer's XRDesignPanel is reached through the form's IXRDesignPanelProvider interface.
    /// </summary>
    private static XRDesignPanel panelOf(MainFormNewInherited form) => ((IXRDesignPanelProvider)form).DesignPanel;

    /// <summary>
    /// A UI fact, because the commands open modal dialogs that need this test's message loop.
    /// </summary>
    [UiFact]
    public void A_new_report_keeps_its_data_definition_in_the_file_it_is_saved_to_and_opened_from()
    {
        var reportPath = Path.Combine(_folder, "Users.repx");
        using (var form = new MainFormNewInherited())
        {
            // The steps are consumed in this order: pick the connection, choose the project file,
            // add a query, fill it in, confirm the data set, then give the save path.
            using (var script = new DialogScript()
                .Then<DataSetEditingMainForm>(f => DialogScript.Click(f, "buttonSelectConnection"))
                .ThenFileDialog(_projectFile)
                .Then<DataSetEditingMainForm>(f => DialogScript.Click(f, "buttonAddQuery"))
                .Then<QueryEditForm>(f =>
                {
                    DialogScript.Find<Control>(f, "nameTextBox").Text = "Users";
                    findEditor(f).Text = "SELECT [SamName] FROM [Users]";
                    DialogScript.Click(f, "buttonOK");
                })
                .Then<DataSetEditingMainForm>(f => DialogScript.Click(f, "buttonOK"))
                .ThenFileDialog(reportPath))
            {
                // NewReport returns only after the data set dialogs are done, so the report
                // already has its filled DataSet here.
                panelOf(form).ExecCommand(ReportCommand.NewReport);
                Assert.Equal("admin", ((DataSet)panelOf(form).Report.DataSource).Tables["Users"].Rows[0]["SamName"]);

                // The save path is asked for through the last file-dialog step.
                panelOf(form).ExecCommand(ReportCommand.SaveFile);
                script.AssertDone();
            }
        }

        // Opening asks for the project whose data the report shows (the designer was not started for one);
        // the connection kept in the file is offered and taken.
        using (var reopened = new MainFormNewInherited())
        using (var script = new DialogScript()
            .ThenFileDialog(reportPath)
            .ThenMessageBox(DialogResult.OK)
            .Then<DataSetEditingMainForm>(f => DialogScript.Click(f, "buttonOK")))
        {
            // Open runs the whole second script (file dialog, connection prompt, data set
            // confirmation) before returning.
            panelOf(reopened).ExecCommand(ReportCommand.OpenFile);
            script.AssertDone();

            var panel = panelOf(reopened);
            Assert.Equal(reportPath, panel.FileName);
            // Assert.Single both checks that exactly one query was read back from the file and
            // returns it.
            var query = Assert.Single(panel.GetProcessor().Definition.Queries);
            Assert.Equal("SELECT [SamName] FROM [Users]", query.Query);
            Assert.Equal("admin", ((DataSet)panel.Report.DataSource).Tables["Users"].Rows[0]["SamName"]);
        }
    }

    [UiFact]
    public void An_edited_query_shows_its_result_from_the_project_database()
    {
        // Points straight at the copied project's database file, with no dialogs needed to choose
        // the connection.
        var definition = new EvtaLioDesignerDataDefinition { ConnectionString = new VistaDB.Provider.VistaDBConnectionStringBuilder { DataSource = Path.Combine(Path.GetDirectoryName(_projectFile), "SybeNix.vdbx") }.ConnectionString };
        // The initial query differs from the edited one, so the first assert below proves the edit
        // was written back.
        var query = new EvtaLioDesignerQueryDefinition { Name = "Users", Query = "SELECT * FROM [Users]" };
        DataTable shown = null;

        using (var script = new DialogScript()
            .Then<QueryEditForm>(f =>
            {
                findEditor(f).Text = "SELECT [Name], [SamName] FROM [Users] WHERE [IsActive] = 1";
                // Show opens a QueryResultForm on top, which the next step reads and closes before
                // the editor's OK step can match.
                DialogScript.Click(f, "buttonShow");
            })
            .Then<QueryResultForm>(f =>
            {
                // The result table is taken before closing, because the form's grid may not
                // outlive it.
                shown = (DataTable)DialogScript.Find<DataGridView>(f, "resultGrid").DataSource;
                f.Close();
            })
            .Then<QueryEditForm>(f => DialogScript.Click(f, "buttonOK")))
        using (var form = new QueryEditForm())
        {
            form.Initialize(definition, query, new XtraReport());
            // The last script step clicks OK, which ends this dialog with OK.
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            script.AssertDone();
        }

        // The edit was written into the query object that Initialize was given.
        Assert.Equal("SELECT [Name], [SamName] FROM [Users] WHERE [IsActive] = 1", query.Query);
        // Exactly one row comes back, holding the two selected columns in order.
        Assert.Equal(new object[] { "Administrator", "admin" }, Assert.Single(shown.Rows.Cast<DataRow>()).ItemArray);
    }

    [UiFact]
    public void Open_refuses_a_file_that_is_no_report_and_keeps_the_open_report()
    {
        // The file has the .repx extension but holds plain text, so the loader must refuse it.
        var textPath = Path.Combine(_folder, "notes.repx");
        File.WriteAllText(textPath, "These are notes, not a report layout.");

        using var form = new MainFormNewInherited();
        var report = panelOf(form).Report;
        using var script = new DialogScript().ThenFileDialog(textPath);

        // ThrowsAny also accepts types derived from XmlException.
        Assert.ThrowsAny<XmlException>(() => panelOf(form).ExecCommand(ReportCommand.OpenFile));
        script.AssertDone();
        // The report that was open before is still the very same instance.
        Assert.Same(report, panelOf(form).Report);
        // No file name was taken over from the refused file.
        Assert.Null(panelOf(form).FileName);
    }

    /// <summary>
    /// Single fails unless the form holds exactly one SQL editor.
    /// </summary>
    private static SqlEditor findEditor(Control form) => findAll<SqlEditor>(form).Single();

    /// <summary>
    /// Recursive search of the whole tree; each control is tested before its children.
    /// </summary>
    private static IEnumerable<T> findAll<T>(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(child => (child is T found ? new[] { found } : Enumerable.Empty<T>()).Concat(findAll<T>(child)));
}
