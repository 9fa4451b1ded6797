/*
 * Immutable snapshot holding a policy path, string-keyed process actions and optional linked-file
 * settings, plus a message-only exception.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.LocalBridge.Policy;

public sealed record BridgePolicySnapshot(
    string PolicyPath,
    IReadOnlyDictionary<string, ConfiguredProcessAction> ProcessActions,
    LinkedFilePolicy LinkedFiles = null
);

public sealed class BridgePolicyException(string message) : Exception(message);
