/*
 * Holds a user name and password, both marked required, for authentication.
 */
using System.ComponentModel.DataAnnotations;

namespace QuickUploader.RuntimeWebApiModels;

public sealed class AuthenticateRequestApiModel
{
    [Required]
    public string UserName { get; set; }

    [Required]
    public string Password { get; set; }
}
