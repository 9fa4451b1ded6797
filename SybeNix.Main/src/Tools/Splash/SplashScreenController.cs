using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Tools.Splash;

internal static class SplashScreenController
{
    private static bool _hasHidden;
    private static SplashScreenForm _splash;

    /// <summary>
    /// A missing setting defaults to true, so the splash shows unless it is turned off.
    /// </summary>
    private static bool isSplashScreenAllowed
        => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("SplashScreenAllowed"), true);

    internal static void ShowSplashScreen()
    {
        if (!isSplashScreenAllowed)
        {
            return;
        }

        // Any earlier splash is closed first so only one exists. _hasHidden is reset afterwards so
        // HideSplashScreen can close this one.
        HideSplashScreen();
        _splash = new SplashScreenForm();
        _splash.Show();
        _hasHidden = false;
        // The form doesnt always show up if this is not called.
        _splash.Update();
    }

    internal static void AssertSplashScreenHidden()
    {
        if (!isSplashScreenAllowed)
        {
            return;
        }

        // This also throws if ShowSplashScreen was never called, because _hasHidden starts false.
        if (_splash != null || !_hasHidden)
        {
            // we must do this or else we cant be sure
            // that the splashscreen is turned off after we
            // have called it.
            throw new Exception(
                "The splash screen is still visible. Please call HideSplashScreen() first.");
        }
    }

    internal static void SetSplashOwner(Form owner)
    {
        if (!isSplashScreenAllowed)
        {
            return;
        }

        if (_splash != null)
        {
            _splash.Owner = owner;
        }
    }

    internal static void HideSplashScreen()
    {
        if (!isSplashScreenAllowed)
        {
            return;
        }

        // Repeated calls do nothing until the next ShowSplashScreen.
        if (!_hasHidden)
        {
            _hasHidden = true;
            _splash?.Close();
            _splash = null;
        }
    }
}
