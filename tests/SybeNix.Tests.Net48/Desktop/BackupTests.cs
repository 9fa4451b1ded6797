extern alias desktop;

using System.IO;
using System.Windows.Forms;
using desktop::SybeNix.Main.Backup;
using DevExpress.XtraWizard;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The project backed up through the create-backup wizard (closed and reopened by it, as the main form has it) and the
/// archive restored through the restore wizard into a new project folder.
/// </summary>
[Collection("Desktop host")]
public sealed class BackupTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void ProjectBackedUpAndRestored()
    {
        backend.EnsureLoaded();
        var host = backend.Host;
        string[] units() => host.CurrentProject.TestUnitManager.GetRootTestUnits().Select(unit => unit.Title).OrderBy(title => title).ToArray();
        var expected = units();
        var folder = host.CurrentProject.BaseFolderPath.FullName;
        // The wizard keeps its choices in the signed-in user's settings.
        host.SetCurrentUser(host.CurrentProject.UserManager.GetUserBySamName("admin"));

        using (var create = new CreateBackupSkinnedWizardForm())
        {
            create.Initialize(() => host.CurrentProject.Close(null, true), () => host.CurrentProject.Load(new DirectoryInfo(folder)));
            using var timer = stepThrough(create, "welcomeWizardPage");
            create.ShowDialog();
            Assert.True(timer.Tag is null, timer.Tag as string);
        }
        Assert.True(host.CurrentProject.IsLoaded);

        using var restore = new RestoreBackupSkinnedWizardForm();
        using (var timer = stepThrough(restore, "welcomeWizardPage", "selectDestinationWizardPage"))
        {
            restore.ShowDialog();
            Assert.True(timer.Tag is null, timer.Tag as string);
        }
        Assert.NotEqual(folder, restore.ProjectPathToLoad.FullName);

        host.CurrentProject.Close(null, true);
        try
        {
            host.CurrentProject.Load(new DirectoryInfo(restore.ProjectPathToLoad.FullName));
            Assert.Equal(expected, units());
        }
        finally
        {
            host.CurrentProject.Close(null, true);
        }
    }

    /// <summary>
    /// Clicks the wizard's "Next" on the named pages and its "Close" on the success page; an error page's text ends it
    /// in the timer's Tag.
    /// </summary>
    static System.Windows.Forms.Timer stepThrough(Form wizard, params string[] nextOn)
    {
        var control = wizard.Controls.Find("wizardControl", true).OfType<WizardControl>().Single();
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (_, _) =>
        {
            // The wizard's button row: Cancel (Close), Finish, Next, Back.
            var buttons = control.Controls[1].Controls;
            if (control.SelectedPage.Name == "successWizardPage")
                ((IButtonControl)buttons[0]).PerformClick();
            else if (control.SelectedPage.Name == "errorOccurredWizardPage")
            {
                timer.Tag = wizard.Controls.Find("errorTextMemoEdit", true)[0].Text;
                wizard.Close();
            }
            else if (nextOn.Contains(control.SelectedPage.Name) && buttons[2].Visible && buttons[2].Enabled)
                ((IButtonControl)buttons[2]).PerformClick();
        };
        timer.Start();
        return timer;
    }
}
