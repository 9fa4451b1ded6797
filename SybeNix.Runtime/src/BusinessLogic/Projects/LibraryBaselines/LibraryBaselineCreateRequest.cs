/*
 * Carries the name, reason, scope and operation ID for creating a library baseline.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

using System;

public sealed record LibraryBaselineCreateRequest(string Name, string Reason, LibraryBaselineScope Scope, Guid OperationID);
