/*
 * Three parse outcomes; Legacy is zero, so it is the default value.
 */
using System.Text.Json.Serialization;

namespace SybeNix.RuntimeClientServerShared.ExternalTools;

public enum LocalBridgeExternalToolParseStatus
{
    Legacy,
    Structured,
    Invalid
}
