/*
 * Immutable record that pairs a UTC timestamp with a text description of one change.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

public sealed record RequirementTicketHistoryEntry(DateTime AtUtc, string Change);
