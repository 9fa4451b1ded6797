/*
 * Immutable records that carry SCIM provisioning data: group bindings with an expected role, group
 * member lists, per-user identity bindings and a provisioned account.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

using System;
using System.Collections.Generic;

public sealed record ProjectScimGroupBinding(
    Guid GroupId,
    string ExternalId,
    UserRole ExpectedRole);

public sealed record ProjectScimGroup(
    Guid GroupId,
    IReadOnlyList<Guid> Members);

/// <summary>
/// Authority, ClientId and Subject are nullable, while UserName and ExternalId are not.
/// </summary>
public sealed record ProjectScimProvisioningBinding(
    Guid UserId,
    string ExternalId,
    string UserName,
    string? Authority,
    string? ClientId,
    string? Subject,
    bool MatchEmail);

public sealed record ProjectScimProvisionedAccount(
    ProjectScimAccount Account,
    bool Created);
