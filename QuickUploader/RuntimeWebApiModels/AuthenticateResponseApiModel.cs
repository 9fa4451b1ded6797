/*
 * Returns an issued token together with the moment it expires.
 */
using System;

namespace QuickUploader.RuntimeWebApiModels;

public sealed class AuthenticateResponseApiModel
{
    public string     Token      { get; set; }
    public DateTime Expiration { get; set; }
}
