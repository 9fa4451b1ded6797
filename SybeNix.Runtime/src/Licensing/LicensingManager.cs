/*
 * Works out the product license key, checks which license codes it grants, and caches the results
 * until ClearCache runs. The key comes from the LicenseKeyLookupAction handler first, then the
 * "licenseKey" app setting, then the host's global persistent storage. GetLicenseCode and
 * HasLicenseCode pass that key, with the fixed license name, to a LicenseKeyer and store the
 * outcome under _cacheLock. SetLicense saves a new name and key, clears the caches, and may record
 * an entry date. Callers share one instance through Current.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.LicensingV04.Code.Licensing;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.Runtime.Code.Licensing
{
    public class LicensingManager : Caching.IActivatableCache
    {
        /// <summary>
        /// Marked volatile so the double-checked lock in Current sees a fully constructed instance.
        /// </summary>
        static volatile LicensingManager _current;
        private static readonly object TypeLock = new object();
        /// <summary>
        /// The handler receives this manager and returns a key; a null or empty result lets the
        /// lookup fall through to the next source.
        /// </summary>
        public delegate string LicenseKeyLookupActionHandler(LicensingManager licensingManager);
        public event LicenseKeyLookupActionHandler LicenseKeyLookupAction;

        /// <summary>
        /// Holds each code's HasLicenseCode(host, code) result; ClearCache empties it.
        /// </summary>
        private readonly Dictionary<LicenseCodes, bool> _cacheForHasLicenseCode = new Dictionary<LicenseCodes, bool>();
        /// <summary>
        /// Null means the code has not been computed since the last ClearCache.
        /// </summary>
        private LicenseCodes? _cacheForLicenseCode;
        private string _cacheForLicenseKey;
        private readonly object _cacheLock = new object();

        public string GetLicenseKey(RuntimeAppBaseHost host)
        {
            // An empty cached key counts as missing, so the lookup runs again on every call until
            // some source returns a non-empty value.
            if (string.IsNullOrEmpty(_cacheForLicenseKey))
            {
                lock (_cacheLock)
                {
                    // Each later source is read only if the earlier ones gave null or empty. For
                    // example, if the handler returns "" and the app setting holds a key, the
                    // setting is used and storage is not read.
                    if (LicenseKeyLookupAction != null)
                        _cacheForLicenseKey = LicenseKeyLookupAction(this);
                    if (string.IsNullOrEmpty(_cacheForLicenseKey))
                        _cacheForLicenseKey = FlexibleConfigurationManager.AppSettings["licenseKey"];
                    if (string.IsNullOrEmpty(_cacheForLicenseKey))
                        _cacheForLicenseKey =
                            ConvertHelper.ToString(PersistanceHelper.RestoreValue(host.GlobalPersistentStorage,
                                                                                  "LicenseKey"));
                }
            }
            return _cacheForLicenseKey;
        }

        public DateTime GetLicenseEnteredDate(RuntimeAppBaseHost host)
        {
            // SetLicense treats a result at or below DateTime.MinValue as meaning no date was
            // entered.
            object v = PersistanceHelper.RestoreValue(host.GlobalPersistentStorage, "LicenseEnterDate");
            return ConvertHelper.ToDateTime(v);
        }

        public string LicenseName
        {
            // License checks use this fixed name, not the "LicenseName" value that SetLicense
            // stores.
            get { return FixLicenseName; }
        }
        public static LicensingManager Current
        {
            get
            {
                if (_current == null)
                {
                    lock (TypeLock)
                    {
                        if (_current == null)
                        {
                            _current = new LicensingManager();
                        }
                    }
                }


                return _current;
            }
        }
        public string FixLicenseName
        {
            get { return "SybeNix"; }
        }

        public LicenseCodes GetLicenseCode(RuntimeAppBaseHost host)
        {
            // Once cached, the code is returned without reading the key again until ClearCache.
            if (_cacheForLicenseCode != null)
                return _cacheForLicenseCode.Value;
            LicenseCodes retVal = getLicenseCode(LicenseName, GetLicenseKey(host));
            lock (_cacheLock)
            {
                _cacheForLicenseCode = retVal;
            }
            return retVal;
        }
        #region IActivatableCache Members

        Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheManagerStatusInformation Caching.IActivatableCache.StatusInformation
        {
            get { return null; }
        }

        /// <summary>
        /// Always reports the cache as active; values assigned to the setter are ignored.
        /// </summary>
        bool Caching.IActivatableCache.IsCacheActive
        {
            get { return true; }
            set { }
        }

        #endregion

        public void ClearCache()
        {
            lock (_cacheLock)
            {
                _cacheForHasLicenseCode.Clear();
                _cacheForLicenseKey = null;
                _cacheForLicenseCode = null;
            }
        }
        public bool HasLicenseCode(RuntimeAppBaseHost host, LicenseCodes code)
        {
            bool retVal;
            {
                // On a miss, the result is computed from the host's current key and stored for
                // this code only.
                if (!_cacheForHasLicenseCode.TryGetValue(code, out retVal))
                {
                    bool v = HasLicenseCode(code, LicenseName, GetLicenseKey(host));
                    lock (_cacheLock)
                    {
                        _cacheForHasLicenseCode[code] = v;
                    }
                    retVal = v;
                }
            }
            return retVal;
        }
        public string GetLicenseText(string licenseName, string licenseNo)
        {
            return getLicenseCode(licenseName, licenseNo).GetEnumDescription();
        }

        public int GetLicenseCount(string licenseName, string licenseNo)
        {
            // The count is the keyer's NumericValue after it is initialized with this name and
            // number.
            LicenseKeyer k = new LicenseKeyer();
            k.Initialize(licenseName, licenseNo);

            return k.NumericValue;
        }

        public void SetLicense(RuntimeAppBaseHost host, string licenseName, string licenseKey)
        {
            // The code is read before the new values are saved, so it can be compared with the
            // code read afterwards.
            LicenseCodes codeBefore = GetLicenseCode(host);
            PersistanceHelper.SaveValue(host.GlobalPersistentStorage, "LicenseName", licenseName);
            PersistanceHelper.SaveValue(host.GlobalPersistentStorage, "LicenseKey", licenseKey);
            LicenseCodes codeAfter = GetLicenseCode(host);
            // Clears every cache so the next lookup resolves the newly saved key.
            ClearCache();
            if (GetLicenseEnteredDate(host) <= DateTime.MinValue || codeBefore != codeAfter)
                PersistanceHelper.SaveValue(host.GlobalPersistentStorage, "LicenseEnterDate", DateTime.Now);
        }
        public bool HasLicenseCode(LicenseCodes code, string licenseName, string licenseNo)
        {
            LicenseKeyer k = new LicenseKeyer();
            k.Initialize(licenseName, licenseNo);

            // Each requested flag is checked against its application, and the first licensed one
            // returns true. For example, WebServer|WindowsClient with only the Windows client
            // licensed fails the first check, skips the second and passes the third.
            if ((LicenseCodes.WebServer & code) != 0)
                if (k.ApplicationIsLicensed(ApplicationID.SybeNixWebServer))
                    return true;

            if ((LicenseCodes.WebUserPlugin & code) != 0)
                if (k.ApplicationIsLicensed(ApplicationID.SybeNixTfsClientPlugin))
                    return true;

            if ((LicenseCodes.WindowsClient & code) != 0)
                if (k.ApplicationIsLicensed(ApplicationID.SybeNixWindowsClient))
                    return true;

            return false;
        }

        private LicenseCodes getLicenseCode(string licenseName, string licenseNo)
        {
            // Only WindowsClient is tested, so the result is always WindowsClient or None.
            if (!HasLicenseCode(LicenseCodes.WindowsClient, licenseName, licenseNo))
                return LicenseCodes.None;
            return LicenseCodes.WindowsClient;
        }

    }
}
