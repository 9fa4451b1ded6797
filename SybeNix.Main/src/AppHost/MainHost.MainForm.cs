using System;
using System.Diagnostics;
using System.Linq;
using SybeNix.Main.Main;

namespace SybeNix.Main.AppHost;

/// <summary>The host's part that knows the main window.</summary>
public sealed partial class MainHost
{
    public MainForm MainForm { get; internal set; }

    partial void getMainFormHandle(ref IntPtr handle)
    {
        if (MainForm is { IsHandleCreated: true }) handle = MainForm.Handle;
    }

    /// <summary>The form a dialog should belong to: the active one, else the topmost visible one, else the main window.</summary>
    public static Form GetIntelligentActiveForm() =>
        Form.ActiveForm ?? Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible) ?? Current?.MainForm;

    /// <summary>The given owner when it is a form, else <see cref="GetIntelligentActiveForm()"/>.</summary>
    public static Form GetIntelligentActiveForm(IWin32Window owner) => owner as Form ?? GetIntelligentActiveForm();

    /// <summary>
    /// Closes the main window and starts the program again with the same command line, once no dialog holds the main
    /// window: the options dialog's OK calls this, and a main window closed within a dialog's message loop ends that
    /// loop, not the program's.
    /// </summary>
    public void Restart()
    {
        IsRestarting = true;
        EventHandler restart = null;
        restart = (_, _) =>
        {
            if (MainForm is { Enabled: false }) return;
            Application.Idle -= restart;
            MainForm?.Close();
            if (!ForcedApplicationExit)
            {
                Process.Start(new ProcessStartInfo(EntryAssemblyLocation, string.Join(" ", CommandLine.Select(a => $"\"{a}\""))) { UseShellExecute = false });
            }
        };
        Application.Idle += restart;
    }

    /// <summary>Ends the program at once, without asking the open forms.</summary>
    public void CloseApplicationForced()
    {
        ForcedApplicationExit = true;
        MainForm?.Close();
        Application.Exit();
    }
}
