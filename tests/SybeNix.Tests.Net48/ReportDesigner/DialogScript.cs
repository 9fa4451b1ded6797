using System.Windows.Forms;

namespace SybeNix.Tests.Net48.ReportDesigner;

/// <summary>
/// Answers the modal windows a command opens, one step after the other: each step waits until its
/// window is the topmost one, then acts on it (clicks are posted, so a window they open runs its own loop).
/// </summary>
internal sealed class DialogScript : IDisposable
{
    private readonly Queue<(Func<Form, bool> Matches, Action<Form> Act)> _steps = new();
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 100 };
    private Exception _error;
    private DateTime _lastStep = DateTime.UtcNow;

    public DialogScript()
    {
        _timer.Tick += (_, _) =>
        {
            var top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible);
            // A step that never comes fails the test instead of leaving a window open for ever.
            if (top != null && _steps.Count > 0 && DateTime.UtcNow - _lastStep > TimeSpan.FromSeconds(30))
            {
                _error ??= new TimeoutException($"Waited for another window than '{top.GetType().FullName}' ({top.Text}).");
                top.Close();
                return;
            }
            if (top == null || _steps.Count == 0 || !_steps.Peek().Matches(top)) return;
            _lastStep = DateTime.UtcNow;
            var step = _steps.Dequeue();
            try
            {
                step.Act(top);
            }
            catch (Exception exception)
            {
                _error = exception;
                top.Close();
            }
        };
        _timer.Start();
    }

    public DialogScript Then<TForm>(Action<TForm> act) where TForm : Form
    {
        _steps.Enqueue((form => form is TForm, form => act((TForm)form)));
        return this;
    }

    /// <summary>Clicks a button of the program's own message box.</summary>
    public DialogScript ThenMessageBox(DialogResult button)
    {
        _steps.Enqueue((form => form.GetType().Name == "MyMessageBoxForm", form => Click(form, button.ToString())));
        return this;
    }

    /// <summary>Types the path into Mono's open or save dialog and confirms it.</summary>
    public DialogScript ThenFileDialog(string path)
    {
        _steps.Enqueue((form => form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", form =>
        {
            form.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Click(form.Controls.OfType<Button>().Single(button => button.Text is "Open" or "Save"));
        }));
        return this;
    }

    public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    public static void Click(Control form, string name) => Click(Find<Control>(form, name));

    private static void Click(Control button) => button.BeginInvoke(new Action(() => ((IButtonControl)button).PerformClick()));

    /// <summary>Every step was taken, and none failed.</summary>
    public void AssertDone()
    {
        if (_error != null) throw new InvalidOperationException("A dialog step failed.", _error);
        Xunit.Assert.Empty(_steps);
    }

    public void Dispose() => _timer.Dispose();
}
