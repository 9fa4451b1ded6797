extern alias desktop;

using System.Reflection;
using System.Windows.Forms;
using desktop::SybeNix.Main.Permissions;
using desktop::SybeNix.Main.UserManagement;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// A user added through the user editor (as user management's "New user" opens it once the licensed user count allows
/// it) into a group, and the group given a permission on a test plan through its permissions page.
/// </summary>
[Collection("Desktop host")]
public sealed class UserManagementTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [Fact]
    public void UserAddedAndGivenAPermission()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        var group = project.UserManager.CreateNewUserGroup();
        group.Name = "Testers";
        group.Role = UserRole.Tester;
        group.Store();

        using (var form = new UserEditForm { User = project.UserManager.CreateNewUser(), CanActivate = true })
        {
            using var timer = whenShown<UserEditForm>(_ =>
            {
                form.Controls.Find("samNameTextBox", true)[0].Text = "tester";
                form.Controls.Find("passwordTextBox", true)[0].Text = form.Controls.Find("passwordRepeatTextBox", true)[0].Text = "Tester-Pass-1";
                var groups = (GridView)((GridControl)form.Controls.Find("userGroupsGrid", true)[0]).MainView;
                groups.SetRowCellValue(groups.LocateByValue("Name", "Testers"), groups.Columns["CheckMarkSelection"], true);
                ((IButtonControl)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            Assert.Equal(DialogResult.OK, form.ShowDialog());
        }

        var plan = project.TestPlanManager.GetAllTestPlansDeepFlat().Single(p => p.Name == "Regression");
        using (var page = new Form())
        {
            var permissions = new ObjectPermissionsControl { Dock = DockStyle.Fill, AllowNew = true, AllowEdit = true };
            page.Controls.Add(permissions);
            using var timer = whenShown<Form>(_ =>
            {
                permissions.Initialize(plan);
                ((BarButtonItem)typeof(ObjectPermissionsControl).GetField("buttonNew", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(permissions)).PerformClick();
                page.Close();
            });
            using var editor = whenShown<ObjectPermissionEditForm>(form =>
            {
                var groups = (ComboBoxEdit)form.Controls.Find("userGroupComboBox", true)[0];
                groups.SelectedItem = groups.Properties.Items.Cast<UserGroup>().Single(g => g.Name == "Testers");
                ((CheckedListBoxControl)form.Controls.Find("permissionsListView", true)[0]).SetItemChecked(1, true);
                ((IButtonControl)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            page.ShowDialog();
        }

        var user = project.UserManager.GetUserBySamName("tester");
        Assert.Equal(new[] { "Testers" }, project.UserManager.GetAllGroupsForUser(user).Select(g => g.Name));
        Assert.True(project.ObjectPermissionManager.HasUserPermissionOnObject(user, plan, AllowedObjectPermissions.Read));
        Assert.False(project.ObjectPermissionManager.HasUserPermissionOnObject(user, plan, AllowedObjectPermissions.FullAccess));
    }

    /// <summary>
    /// Runs the action once on the first open form of the type.
    /// </summary>
    static System.Windows.Forms.Timer whenShown<T>(Action<T> act) where T : Form
    {
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible) is not { } form) return;
            timer.Stop();
            act(form);
        };
        timer.Start();
        return timer;
    }
}
