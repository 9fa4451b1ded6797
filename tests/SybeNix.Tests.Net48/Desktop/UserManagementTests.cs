/*
 * Checks one user-management pass on the shared desktop backend, run on the UI thread so that each
 * modal dialog runs its own message loop. The test first creates a "Testers" group as admin, then
 * opens the user management form modally. While each dialog's loop runs, Windows Forms timers poll
 * Application.OpenForms and act on whatever form appears: one timer answers message boxes and
 * records their text, and the timers from whenShown run their action once on the form they wait
 * for. The same pattern then drives the permissions page for a test plan, and the asserts re-read
 * the stored users, groups and permissions.
 */
extern alias desktop;

using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using desktop::SybeNix.Main.Permissions;
using desktop::SybeNix.Main.UserManagement;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// User management as the trial runs it: "New user" is refused (the licence stand-in grants no seat), an existing user is
/// given a password and put into a group through the user editor, and the group given a permission on a test plan
/// through its permissions page.
/// </summary>
[Collection("Desktop host")]
public sealed class UserManagementTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    /// <summary>
    /// A UI fact, because ShowDialog and the polling timers need a thread with a message loop.
    /// </summary>
    [UiFact]
    public void NewUserIsRefusedAndAnExistingUserIsPutIntoAGroupGivenAPermission()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        var admin = project.UserManager.GetUserBySamName("admin");
        // Acting as admin, who then edits their own account through the form.
        backend.Host.SetCurrentUser(admin);
        // The group is stored before the form opens, so the user editor's group grid can list it.
        var group = project.UserManager.CreateNewUserGroup();
        group.Name = "Testers";
        group.Role = UserRole.Tester;
        group.Store();
        // The user count from before the form opens; the assert after the dialog uses it to prove
        // that "New user" added nobody.
        var users = project.UserManager.GetAllUsers().Count;

        var messages = new List<string>();
        using (var management = new UserManagementForm())
        {
            // The toolbar buttons are private fields, read by reflection; PerformClick runs the
            // same handler a real click would.
            void click(string button) => ((BarButtonItem)typeof(UserManagementForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(management)).PerformClick();
            // This timer is never stopped inside the block, so it answers every message box shown
            // while the management form is open.
            using var boxes = new System.Windows.Forms.Timer { Interval = 300 };
            boxes.Tick += (_, _) =>
            {
                // The last entry in OpenForms is taken as the topmost form, and only a form
                // holding a control named "OK" that is a button is answered; other forms are left
                // alone.
                if (Application.OpenForms.Cast<Form>().LastOrDefault() is not { } box || box.Controls.Find("OK", true).FirstOrDefault() is not IButtonControl ok) return;
                // All label texts of the box are joined by spaces, so the assert compares the
                // whole message, here one label: "Too many users".
                messages.Add(string.Join(" ", descendants(box).OfType<MyLabelControl>().Select(label => label.Text)));
                ok.PerformClick();
            };
            boxes.Start();
            // whenShown returns a timer that is already running; `using var` disposes it when the
            // block ends.
            using var manage = whenShown<UserManagementForm>(_ =>
            {
                // The form asks the backend for the user counts when it is shown; "New user" reads them.
                while (UserBackendCommunicationController.NotifyResult == null) Application.DoEvents();
                // The click handler's message box runs its own modal loop, in which the boxes
                // timer records the message and clicks OK, so this call returns only after the box
                // is gone.
                click("buttonNewUser");
                var view = (GridView)typeof(UserManagementForm).GetField("usersListView", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(management);
                // Edit acts on the selection, so it is cleared first and then exactly the admin
                // row is selected.
                view.ClearSelection();
                view.SelectRow(view.LocateByValue("SamName", "admin"));
                click("buttonEditUser");
                // Reached only after the edit dialog has closed; closing this form ends the
                // ShowDialog below.
                management.Close();
            });
            using var edit = whenShown<UserEditForm>(form =>
            {
                // Both password boxes get the same value in one chained assignment, so they match.
                form.Controls.Find("passwordTextBox", true)[0].Text = form.Controls.Find("passwordRepeatTextBox", true)[0].Text = "Admin-Pass-1";
                var groups = (GridView)((GridControl)form.Controls.Find("userGroupsGrid", true)[0]).MainView;
                // Ticks the check column of the Testers row, which puts the user into that group
                // when OK is pressed.
                groups.SetRowCellValue(groups.LocateByValue("Name", "Testers"), groups.Columns["CheckMarkSelection"], true);
                ((IButtonControl)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            // Blocks in the dialog's loop; the timers above do all the clicking while it runs.
            management.ShowDialog();
        }

        // Exactly one message box appeared during the whole session.
        Assert.Equal(new[] { "Too many users" }, messages);
        Assert.Equal(users, project.UserManager.GetAllUsers().Count);

        // Single throws unless exactly one plan in the flattened tree is named "Regression".
        var plan = project.TestPlanManager.GetAllTestPlansDeepFlat().Single(p => p.Name == "Regression");
        using (var page = new Form())
        {
            // A plain form hosts the control so that it has a window and a loop while it is shown.
            var permissions = new ObjectPermissionsControl { Dock = DockStyle.Fill, AllowNew = true, AllowEdit = true };
            page.Controls.Add(permissions);
            using var timer = whenShown<Form>(_ =>
            {
                // Initialize is called only once the host form is visible, and the New click that
                // follows opens the permission editor modally.
                permissions.Initialize(plan);
                ((BarButtonItem)typeof(ObjectPermissionsControl).GetField("buttonNew", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(permissions)).PerformClick();
                // Runs after the editor has closed, which ends page.ShowDialog.
                page.Close();
            });
            using var editor = whenShown<ObjectPermissionEditForm>(form =>
            {
                var groups = (ComboBoxEdit)form.Controls.Find("userGroupComboBox", true)[0];
                // The combo box holds UserGroup objects, so the Testers group is picked by
                // reference rather than by its text.
                groups.SelectedItem = groups.Properties.Items.Cast<UserGroup>().Single(g => g.Name == "Testers");
                ((CheckedListBoxControl)form.Controls.Find("permissionsListView", true)[0]).SetItemChecked(1, true);
                ((IButtonControl)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            page.ShowDialog();
        }

        // Admin is fetched again, so the asserts see the stored state rather than the object read
        // before the form ran.
        admin = project.UserManager.GetUserBySamName("admin");
        Assert.True(admin.VerifyLocalPassword("Admin-Pass-1"));
        Assert.Contains("Testers", project.UserManager.GetAllGroupsForUser(admin).Select(g => g.Name));
        // Single also proves that exactly one permission entry exists for Testers; ticking only
        // the second item in the list must store exactly Read.
        Assert.Equal(AllowedObjectPermissions.Read, project.ObjectPermissionManager.GetPermissionsForObject(plan).Cast<ObjectPermission>().Single(p => p.UserGroupName == "Testers").AllowedPermissions);
    }

    /// <summary>
    /// Depth-first, each control before its own children; used to gather every label of a message
    /// box.
    /// </summary>
    static IEnumerable<Control> descendants(Control control) => control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(descendants(child)));

    /// <summary>
    /// Runs the action once on the first open form of the type.
    /// </summary>
    static System.Windows.Forms.Timer whenShown<T>(Action<T> act) where T : Form
    {
        // One timer per awaited form. It keeps running, and keeps the form waited for, until the
        // caller disposes it.
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (_, _) =>
        {
            // Only visible forms count, so a form that is built but not yet shown is not acted on.
            if (Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible) is not { } form) return;
            // The timer is stopped before the action, because the action may open a modal dialog
            // whose loop would keep ticking this timer and run the action again.
            timer.Stop();
            act(form);
        };
        timer.Start();
        return timer;
    }
}
