using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// A dialog's OK button (DialogResult OK) whose Click handler sets the form's result back to None keeps the
/// form open, as on .NET, and the form closes with OK when it is set later: the desktop client's sign-in form
/// stays open this way while it asks the server and after a refused password.
/// </summary>
public class DialogButtonTests
{
    [Fact]
    public void A_click_handler_resetting_the_result_keeps_the_dialog_open()
    {
        using var form = new Form { ShowInTaskbar = false };
        var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
        form.Controls.Add(ok);
        int clicks = 0;
        bool openAfterFirstClick = false;
        ok.Click += (_, _) =>
        {
            clicks++;
            // The first click is refused (as a wrong password), the second accepted.
            form.DialogResult = DialogResult.None;
            if (clicks == 2) form.BeginInvoke(new Action(() => form.DialogResult = DialogResult.OK));
        };

        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            if (!form.Visible) return;
            if (clicks == 0) { ok.PerformClick(); return; }
            if (clicks == 1) { openAfterFirstClick = form.Visible; ok.PerformClick(); timer.Stop(); }
        };
        timer.Start();

        var result = form.ShowDialog();

        Assert.True(openAfterFirstClick);
        Assert.Equal(2, clicks);
        Assert.Equal(DialogResult.OK, result);
    }
}
