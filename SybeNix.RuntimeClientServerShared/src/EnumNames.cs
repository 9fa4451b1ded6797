// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using LocalBridgeExternalToolParseStatus = SybeNix.RuntimeClientServerShared.ExternalTools.LocalBridgeExternalToolParseStatus;

public static class LocalBridgeExternalToolParseStatusNames
{
    extension(LocalBridgeExternalToolParseStatus)
    {
        public static LocalBridgeExternalToolParseStatus ConfiguredProcess => LocalBridgeExternalToolParseStatus.Structured;
        public static LocalBridgeExternalToolParseStatus Parsed => LocalBridgeExternalToolParseStatus.Structured;
        public static LocalBridgeExternalToolParseStatus Valid => LocalBridgeExternalToolParseStatus.Structured;
    }
}
