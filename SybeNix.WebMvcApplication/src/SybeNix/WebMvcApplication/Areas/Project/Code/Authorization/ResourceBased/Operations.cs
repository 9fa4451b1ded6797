using Microsoft.AspNetCore.Authorization.Infrastructure;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;

/// <summary>
/// The operations a resource check asks for.
/// </summary>
public static class Operations
{
    public static readonly OperationAuthorizationRequirement Read = new() { Name = nameof(Read) };
    public static readonly OperationAuthorizationRequirement Update = new() { Name = nameof(Update) };
}
