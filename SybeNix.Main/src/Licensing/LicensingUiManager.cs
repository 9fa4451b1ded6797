/*
 * Shows the license-expired dialog modally. If it is cancelled, the exit is marked as forced on
 * the main host and the application shuts down.
 */
using System;
using System.Windows.Forms;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Licensing;

public static class LicensingUiManager
{
    public static void NotifyAboutExpiredLicense(IWin32Window owner, DateTime licenseExipredAt)
    {
        using var form = new LicenseExpiredForm();
        form.Initialize(licenseExipredAt);
        if (form.ShowDialog(owner) == DialogResult.Cancel)
        {
            MainHost.Current.ForcedApplicationExit = true;
            Application.Exit();
        }
    }
}
