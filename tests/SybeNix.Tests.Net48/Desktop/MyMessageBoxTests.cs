/*
 * Tests that the message box returns the clicked button's result, and that a close countdown
 * answers with the default button. The first test clicks "Yes" from a timer, because Show blocks
 * until the box closes.
 */
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

public class MyMessageBoxTests
{
    [UiFact]
    public void Returns_the_button_the_user_clicks()
    {
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        // The tick runs on the UI thread while Show's modal loop runs, so it can reach the box. It
        // retries every 200 ms until the Yes button exists, then stops the timer so it clicks only
        // once.
        timer.Tick += (_, _) =>
        {
            var box = Application.OpenForms.Cast<Form>().LastOrDefault();
            var yes = box?.Controls.Find("Yes", true).OfType<MySimpleButton>().FirstOrDefault();
            if (yes == null) return;
            timer.Stop();
            yes.PerformClick();
        };
        timer.Start();

        var result = MyMessageBox.Show(new MyMessageBoxInformation
        {
            Text = "Delete the test case?", Caption = "SybeNix", Buttons = MessageBoxButtons.YesNoCancel,
            Icon = MessageBoxIcon.Question, DefaultButton = MessageBoxDefaultButton.Button2,
        });

        Assert.Equal(DialogResult.Yes, result);
    }

    [UiFact]
    public void A_close_count_down_answers_with_the_default_button()
    {
        // With YesNo, Button2 is No. Nothing clicks, so the one-second countdown closes the box
        // with that answer.
        var result = MyMessageBox.Show(new MyMessageBoxInformation
        {
            Text = "The project was not found.", Buttons = MessageBoxButtons.YesNo, DefaultButton = MessageBoxDefaultButton.Button2,
            CloseCountDown = TimeSpan.FromSeconds(1), VisualCloseCountDown = true,
        });

        Assert.Equal(DialogResult.No, result);
    }
}
