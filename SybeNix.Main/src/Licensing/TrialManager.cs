/*
 * Decides at start-up whether the trial dialog appears, which happens only when no valid license
 * exists; a Cancel result from the dialog forces the application to exit. Remaining days are
 * derived from a trial start date that the backend reports.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;

namespace SybeNix.Main.Licensing;

public static class TrialManager
{
    public static void CheckShowTrialForm(IWin32Window owner)
    {
        if (LicensingManager.Current.IsFreeware)
        {
            using (var form = new TrialForm())
            {
                form.Initialize(GetTrialDaysLeft());
                var result = form.ShowDialog(owner);
                if (result == DialogResult.Cancel)
                {
                    MainHost.Current.ForcedApplicationExit = true;
                    Application.Exit();
                }
            }
        }
    }

    public static int TrialTotalDays => 30;

    /// <summary>
    /// Subtracts the whole days elapsed since the start date from 30. Started 10 days ago gives 20,
    /// and started 35 days ago gives -5, which the dialog treats as expired. Both dates are at
    /// midnight, so the cast truncates nothing.
    /// </summary>
    internal static int GetTrialDaysLeft()
    {
        var d = getTrialStartedDate();

        return (int)(TrialTotalDays - (DateTime.Today - d.Date).TotalDays);
    }

    /// <summary>
    /// Reads "TrialStartedDate" from the same "ReadLicenseKey" action used for the key, with a
    /// progress dialog if applicable.
    /// </summary>
    private static DateTime getTrialStartedDate()
    {
        var value = ServerBackendCallerUiHelper
            .CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
                new ServerBackendCallerUiJsonInformation<GenericActionInfoModel,
                    GenericActionResultModel>
                {
                    CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                    MethodName = "GenericAction",
                    InputModel = new GenericActionInfoModel
                        { Action = "ReadLicenseKey" }
                }).Values["TrialStartedDate"];

        return ConvertHelper.ToDateTime(value);
    }
}
