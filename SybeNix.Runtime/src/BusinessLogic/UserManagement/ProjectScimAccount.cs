/*
 * Immutable record of a user's UUID, numeric ID, and active and protected flags.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public sealed record ProjectScimAccount(Guid UserUuid, int UserId, bool Active, bool Protected);
