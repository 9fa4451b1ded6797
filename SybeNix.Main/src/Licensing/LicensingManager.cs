/*
 * Answers licensing questions for the UI using a license key. The key comes from the "licensekey"
 * command-line value or, if that is empty, from the server backend's generic "ReadLicenseKey"
 * action. Parsing the key is delegated to the LicensingV05 manager, while this class applies the
 * expiry rule: a key is valid when it parses and its expiry day, if it has one, is today or later.
 * Nothing is cached, so IsFreeware, IsValidLicense() and GetExpirationDate each read the key
 * again, which may mean a blocking backend call. Keys are stored through the backend's
 * "StoreLicenseKey" action.
 */
using System;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using System.Collections.Generic;
using SybeNix.LicensingV05;
using LicensingManagerV1 = SybeNix.LicensingV05.LicensingManager;

namespace SybeNix.Main.Licensing;

public class LicensingManager
{
    /// <summary>
    /// The default Lazy&lt;T&gt; mode builds the single instance once, even when it is first
    /// accessed from several threads.
    /// </summary>
    private static readonly Lazy<LicensingManager> _current = new(() => new LicensingManager());

    public static LicensingManager Current => _current.Value;
    /// <summary>
    /// Freeware simply means there is no currently valid license, and each read of this property
    /// fetches the key again.
    /// </summary>
    public bool IsFreeware => !IsValidLicense();


    public string LicenseKeyFromCommandLine => MainHost.Current.GetValue("licensekey");

    /// <summary>
    /// A non-empty command-line key wins over the stored one, so it takes effect even before
    /// CheckSendLicenseKeyToServer has stored it. Otherwise the backend is called with a blocking
    /// call and its "LicenseKey" result value is returned.
    /// </summary>
    public string GetLicenseKey()
    {
        var fromCommandLine = LicenseKeyFromCommandLine;
        if (!string.IsNullOrEmpty(fromCommandLine))
        {
            return fromCommandLine;
        }

        return
            ServerBackendCallerUiHelper
                .CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
                    new ServerBackendCallerUiJsonInformation<GenericActionInfoModel,
                        GenericActionResultModel>
                    {
                        CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                        MethodName = "GenericAction",
                        InputModel = new GenericActionInfoModel
                            { Action = "ReadLicenseKey" }
                    }).Values["LicenseKey"];
    }

    /// <summary>
    /// When waitUntilFinished is false the store request is fire-and-forget, so a GetLicenseKey
    /// call right after it may still see the old value.
    /// </summary>
    public void SetLicenseKey(string licenseKey, bool waitUntilFinished)
    {
        ServerBackendCallerUiHelper.CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
            new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
            {
                CallKind = (waitUntilFinished ? ServerBackendCallKind.CallDirectlyBlocking : ServerBackendCallKind.CallDirectlyFireAndForget),
                MethodName = "GenericAction",
                InputModel = new GenericActionInfoModel
                {
                    Action = "StoreLicenseKey",
                    Values = new Dictionary<string, string>
                    {
                        { "LicenseKey", licenseKey }
                    }
                }
            });
    }

    public bool IsValidLicense()
    {
        var licenseKey = GetLicenseKey();

        if (string.IsNullOrEmpty(licenseKey))
        {
            return false;
        }

        var info = LicensingManagerV1.ExtractLicenseKey(licenseKey, false);

        if (info == null)
        {
            return false;
        }

        // DateTime.MinValue and DateTime.MaxValue both mean the key has no expiry, so such keys
        // stay valid. Otherwise the expiry day itself still counts as valid, because only the date
        // part is compared with today.
        if (info.LicenseExpireDate > DateTime.MinValue && info.LicenseExpireDate < DateTime.MaxValue)
        {
            return info.LicenseExpireDate.Date >= DateTime.Today;
        }

        return true;
    }

    public DateTime? GetExpirationDate()
    {
        var licenseKey = GetLicenseKey();

        if (string.IsNullOrEmpty(licenseKey))
        {
            return null;
        }

        var info = LicensingManagerV1.ExtractLicenseKey(licenseKey, false);

        if (info == null)
        {
            return null;
        }

        // Only the date part is returned. A key without a real expiry yields null, the same as a
        // missing or unreadable key.
        if (info.LicenseExpireDate > DateTime.MinValue && info.LicenseExpireDate < DateTime.MaxValue)
        {
            return info.LicenseExpireDate.Date;
        }

        return null;
    }

    /// <summary>
    /// Validity here is decided entirely by the LicensingV05 manager, not by the expiry rule of the
    /// parameterless overload.
    /// </summary>
    public bool IsValidLicense(string licenseKey)
    {
        var result = LicensingManagerV1.IsLicenseKeyValid(licenseKey);

        return result;
    }

    /// <summary>
    /// Chooses a localized description. A MaxUsers of exactly 1 gets the single-user texts, and any
    /// other count gets the multi-user texts with the count as the first argument. When there is an
    /// expiry, comparing its day with today picks the expired or the valid text. For example,
    /// MaxUsers 5 expiring yesterday formats MultipleUsersLicenseExpired with 5 and that date.
    /// </summary>
    public string GetLicenseInfo(string licenseKey)
    {
        if (!IsValidLicense(licenseKey))
        {
            return Resources.InvalidLicense;
        }


        var info = LicensingManagerV1.ExtractLicenseKey(licenseKey, false);

        if (info == null)
        {
            return Resources.InvalidLicense;
        }

        var hasExpiry = info.LicenseExpireDate > DateTime.MinValue && info.LicenseExpireDate < DateTime.MaxValue;

        if (info.MaxUsers == 1)
        {
            if (!hasExpiry)
            {
                return Resources.OneUser;
            }

            return string.Format(info.LicenseExpireDate.Date < DateTime.Today
                ? Resources.OneUserLicenseExipred
                : Resources.OneUserLicenseValid, info.LicenseExpireDate);
        }

        if (!hasExpiry)
        {
            return string.Format(Resources.MultipleUsers, info.MaxUsers);
        }

        return string.Format(info.LicenseExpireDate.Date < DateTime.Today ? Resources.MultipleUsersLicenseExpired : Resources.MultipleUsersLicenseValid, info.MaxUsers,
            info.LicenseExpireDate);
    }

    /// <summary>
    /// Sends a command-line key to the backend without waiting, so later runs started without the
    /// argument still find it.
    /// </summary>
    public void CheckSendLicenseKeyToServer()
    {
        var licenseKey = LicenseKeyFromCommandLine;
        if (!string.IsNullOrEmpty(licenseKey))
        {
            SetLicenseKey(licenseKey, false);
        }
    }
}
