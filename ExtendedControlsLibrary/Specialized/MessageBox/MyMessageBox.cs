/*
 * Shows a skinned modal message box built from a MyMessageBoxInformation. Show first moves to the
 * owner's UI thread if needed, then builds a form whose constructor lays out the icon, the
 * wrapping text and a button row from the standard MessageBox enums. OnShown focuses the default
 * button and, if a close count-down is set, starts a one-second timer. Each tick counts down, and
 * the last one closes the form with the default button's result.
 */
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;

namespace ExtendedControlsLibrary.Specialized.MessageBox;

/// <summary>
/// The skinned message box of the desktop programs.
/// </summary>
public static class MyMessageBox
{
    public static DialogResult Show(MyMessageBoxInformation information)
    {
        // When the owner was created on another thread, the whole call is repeated on that thread
        // and its result is returned from there.
        if (information.Owner is Control { InvokeRequired: true } control)
        {
            return (DialogResult)control.Invoke(new Func<DialogResult>(() => Show(information)));
        }

        // Disposing the form after the modal loop also disposes its timer through the Dispose
        // override.
        using var form = new MyMessageBoxForm(information);
        return form.ShowDialog(information.Owner);
    }

    private sealed class MyMessageBoxForm : XtraForm
    {
        private readonly MyMessageBoxInformation _information;
        /// <summary>
        /// Runs only once OnShown has started it for a count-down.
        /// </summary>
        private readonly Timer _timer = new() { Interval = 1000 };
        private MySimpleButton _defaultButton;
        private string _defaultButtonText;
        private int _secondsLeft;

        public MyMessageBoxForm(MyMessageBoxInformation information)
        {
            _information = information;
            Text = information.Caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = information.Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            // Column 0 holds the icon and column 1 the text; the button row spans both columns in
            // row 1.
            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            var icon = IconOf(information.Icon);
            if (icon != null)
            {
                layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), Size = new Size(32, 32), Margin = new Padding(0, 0, 12, 12) }, 0, 0);
            }

            // A maximum width of 500 with height 0 makes the label wrap at 500 pixels and grow
            // downward without limit.
            layout.Controls.Add(new MyLabelControl { Text = information.Text ?? string.Empty, MaximumSize = new Size(500, 0), AutoSizeMode = LabelAutoSizeMode.Vertical }, 1, 0);

            // With right-to-left flow the first control added stands rightmost, so adding from the
            // last index down keeps the array order from left to right.
            var buttonRow = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            var buttons = ButtonsOf(information.Buttons);
            // Button1, Button2 and Button3 are 0, 0x100 and 0x200, so shifting by 8 gives a
            // zero-based index, clamped to the last button: Button3 with YesNo gives min(2, 1) =
            // 1, the No button.
            var defaultIndex = Math.Min((int)information.DefaultButton >> 8, buttons.Length - 1);
            for (var index = buttons.Length - 1; index >= 0; index--)
            {
                var (text, result) = buttons[index];
                var button = new MySimpleButton { Text = information.ButtonTexts.TryGetValue(result, out var ownText) ? ownText : text, DialogResult = result, Name = result.ToString() };
                buttonRow.Controls.Add(button);
                if (index == defaultIndex) _defaultButton = button;
                // Because the loop runs backwards, Cancel is seen before No in YesNoCancel and
                // keeps the Escape role. With YesNo, No takes it. A lone button also answers
                // Escape.
                if (result == DialogResult.Cancel || (result == DialogResult.No && CancelButton == null) || buttons.Length == 1) CancelButton = button;
            }

            AcceptButton = _defaultButton;
            layout.Controls.Add(buttonRow, 0, 1);
            layout.SetColumnSpan(buttonRow, 2);
            Controls.Add(layout);

            _timer.Tick += timer_Tick;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _defaultButton.Focus();
            if (_information.CloseCountDown is { } countDown)
            {
                // Rounds up to whole seconds with a minimum of one, so 2.3 seconds gives 3 and
                // zero gives 1.
                _secondsLeft = Math.Max(1, (int)Math.Ceiling(countDown.TotalSeconds));
                _defaultButtonText = _defaultButton.Text;
                showCountDown();
                _timer.Start();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // With 3 seconds the button shows 3, then 2 and 1 on the first two ticks, and the
            // third tick closes the box.
            if (--_secondsLeft > 0)
            {
                showCountDown();
                return;
            }

            _timer.Stop();
            // Setting DialogResult on the modal form ends ShowDialog with that result.
            DialogResult = _defaultButton.DialogResult;
        }

        private void showCountDown()
        {
            if (_information.VisualCloseCountDown)
            {
                _defaultButton.Text = $"{_defaultButtonText} ({_secondsLeft})";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Any other icon value gives null, and no picture box is added.
        /// </summary>
        private static Icon IconOf(MessageBoxIcon icon) =>
            icon switch
            {
                MessageBoxIcon.Error => SystemIcons.Error,
                MessageBoxIcon.Warning => SystemIcons.Warning,
                MessageBoxIcon.Question => SystemIcons.Question,
                MessageBoxIcon.Information => SystemIcons.Information,
                _ => null,
            };

        /// <summary>
        /// Every value not listed, including OK, gives a single OK button; an ampersand marks the
        /// access key.
        /// </summary>
        private static (string, DialogResult)[] ButtonsOf(MessageBoxButtons buttons) =>
            buttons switch
            {
                MessageBoxButtons.OKCancel => [("OK", DialogResult.OK), ("Cancel", DialogResult.Cancel)],
                MessageBoxButtons.AbortRetryIgnore => [("&Abort", DialogResult.Abort), ("&Retry", DialogResult.Retry), ("&Ignore", DialogResult.Ignore)],
                MessageBoxButtons.YesNoCancel => [("&Yes", DialogResult.Yes), ("&No", DialogResult.No), ("Cancel", DialogResult.Cancel)],
                MessageBoxButtons.YesNo => [("&Yes", DialogResult.Yes), ("&No", DialogResult.No)],
                MessageBoxButtons.RetryCancel => [("&Retry", DialogResult.Retry), ("Cancel", DialogResult.Cancel)],
                _ => [("OK", DialogResult.OK)],
            };
    }
}
