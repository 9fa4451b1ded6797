/*
 * Default and DontNullEmptyResults share bit 1, so Default | ReturnProviderSpecificTypes equals 3.
 */
using System;

namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    [Flags]
    public enum AdoNetExecuteOption
    {
        None = 0,
        Default = 1,
        DontNullEmptyResults = Default,
        ReturnProviderSpecificTypes = 2
    }

    public enum IdentityControl
    {
        Get,
        DontGet
    }
}
