/*
 * Decides whether a database token may be written by asking a delegate held in the current
 * AppDomain's data under CapabilityKey.
 */
using System;

namespace SybeNix.DatabaseWriteGuard
{
    public static class ProtocolGuard
    {
        public const string CapabilityKey = "SybeNix.DatabaseWriteProtocol.185";
        public const string Legacy184CapabilityKey = "SybeNix.DatabaseWriteProtocol.184";
        public const string LegacyV2CapabilityKey = "SybeNix.DatabaseWriteProtocol.180.V2";
        public const string LegacyCapabilityKey = "SybeNix.DatabaseWriteProtocol.180";

        public static bool Allows(string databaseToken)
        {
            Func<string, bool, bool> allowed =
                AppDomain.CurrentDomain.GetData(CapabilityKey) as Func<string, bool, bool>;

            // Denies when no delegate of that exact type is stored; otherwise the token passes if
            // either call, with true or false, returns true.
            return allowed != null && (allowed(databaseToken, true)
                || allowed(databaseToken, false));
        }
    }
}
