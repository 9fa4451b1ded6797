using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;

namespace SybeNix.WebMvcApplication.Code.Authentication;

public sealed class ApiKeyAuthenticationOptions : AuthenticationSchemeOptions;

/// <summary>
/// Signs in a caller that sends the server's service API key as a bearer token. Without a
/// configured key, or without a bearer token, the scheme does not apply.
/// </summary>
public sealed class ApiKeyAuthenticationHandler(
    IOptionsMonitor<ApiKeyAuthenticationOptions> options,
    ILoggerFactory logger,
    UrlEncoder encoder) : AuthenticationHandler<ApiKeyAuthenticationOptions>(options, logger, encoder)
{
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string authorization = Request.Headers.Authorization.ToString();
        string expected = ApiKeyHelper.ApiKey;
        if (expected.Length == 0 || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return Task.FromResult(AuthenticateResult.NoResult());

        if (!ApiKeySecretComparer.Matches(expected, authorization["Bearer ".Length..].Trim()))
            return Task.FromResult(AuthenticateResult.Fail("Wrong API key."));

        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, "api")], Scheme.Name);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
    }
}
