/*
 * Flags enum of license codes whose descriptions are resource keys looked up in Resources. None is
 * 1, not 0, so a zero value means no flag is set and is distinct from None. The values 1, 2 and 4
 * combine; WindowsClient | WebAccess, for example, is 6.
 */
using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.Licensing
{
    [Flags]
    public enum LicenseCodes
    {
        [LocalizableDescription("Str_Description_LicenseCodeNone",typeof(Resources))]
        None = 1 << 0,
        [LocalizableDescription("Str_Description_LicenseCodeWindowsClient",typeof(Resources))]
        WindowsClient = 1 << 1,
        [LocalizableDescription("Str_Description_LicenseCodeWebAccess",typeof(Resources))]
        WebAccess = 1 << 2
    }
}
