extern alias desktop;

using System.IO;
using System.Windows.Forms;
using desktop::SybeNix.Main.Project.Copying;
using desktop::SybeNix.Main.Project.Moving;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Microsoft.Data.SqlClient;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The project copied through the copy wizard (welcome page's folder, "Copy to vista db", Start) into a new folder, where
/// the copy opens with the source's test units under a unique ID of its own.
/// </summary>
[Collection("Desktop host")]
public sealed class CopyProjectTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    /// <summary>The copy's folder, which the wizard shows in the file browser on closing (Mono has none for folders).</summary>
    sealed class Wizard : CopyProjectWizardForm
    {
        public string? Shown;
        protected override void ShowCopiedProjectFolder(string destinationFolderPath) => Shown = destinationFolderPath;
    }

    [UiFact]
    public void ProjectCopiedIntoANewFolderOpens()
    {
        backend.EnsureLoaded();
        var host = backend.Host;
        var source = host.CurrentProject;
        string[] units(Project project) => project.TestUnitManager.GetRootTestUnits().Select(unit => unit.Title).OrderBy(title => title).ToArray();
        host.SetCurrentUser(source.UserManager.GetUserBySamName("admin"));
        // Next needs an existing folder; an empty one takes the copy itself.
        var destination = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "copy-" + Guid.NewGuid().ToString("N"))).FullName;
        using var wizard = new Wizard();
        var control = wizard.Controls.Find("wizardControl", true).OfType<WizardControl>().Single();
        string? error = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (_, _) =>
        {
            // The wizard's button row: Cancel (Close), Finish, Next, Back.
            var buttons = control.Controls[1].Controls;
            switch (control.SelectedPage.Name)
            {
                case "welcomeWizardPage":
                    wizard.Controls.Find("destinationFolderPathTextBox", true)[0].Text = destination;
                    if (buttons[2].Enabled) ((IButtonControl)buttons[2]).PerformClick();
                    break;
                case "databaseWizardPage":
                    ((DevExpress.XtraEditors.CheckEdit)wizard.Controls.Find("radioCopyToVistaDB", true)[0]).Checked = true;
                    if (buttons[2].Enabled) ((IButtonControl)buttons[2]).PerformClick();
                    break;
                case "successWizardPage":
                    ((IButtonControl)buttons[0]).PerformClick();
                    break;
                case "errorOccurredWizardPage":
                    error = wizard.Controls.Find("errorTextMemoEdit", true)[0].Text;
                    wizard.Close();
                    break;
            }
        };
        timer.Start();
        wizard.ShowDialog();
        Assert.Null(error);

        var copy = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        try
        {
            copy.Load(new DirectoryInfo(wizard.Shown));
            Assert.Equal(units(source), units(copy));
            Assert.NotEqual(source.UniqueID, copy.UniqueID);
        }
        finally
        {
            copy.Close(null, false);
            try { Directory.Delete(destination, true); } catch (IOException) { }
        }
    }

    [UiFact]
    public void SqlLoginPasswordWithASemicolonIsReadBackFromTheConfigFilesConnectionString()
    {
        // The wizard's SQL Server page with a SQL login whose password is kept unprotected in the configuration file.
        using var control = new NewConfigureSqlServerConnectionUserControl();
        T field<T>(string name) where T : Control => (T)control.Controls.Find(name, true)[0];
        field<ComboBoxEdit>("serverNameComboBox").Text = "db.example";
        field<ComboBoxEdit>("authenticationComboBox").SelectedIndex = 1;
        field<TextEdit>("userNameTextBox").Text = "tester";
        field<TextEdit>("passwordTextBox").Text = "pa;ss=word";
        field<CheckEdit>("encryptPasswordCheckEdit").Checked = false;

        Assert.Equal("pa;ss=word", new SqlConnectionStringBuilder(control.Configuration.AlternativeConnectionStringForConfigFile).Password);
    }
}
