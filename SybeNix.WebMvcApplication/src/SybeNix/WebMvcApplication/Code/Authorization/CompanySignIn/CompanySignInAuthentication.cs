/*
 * Keeps a single OpenID Connect provider as JSON in the admin database settings, with its client
 * secret encrypted through Data Protection and a new revision stamped on each save. Register sets
 * up a named OpenIdConnect scheme whose options are filled from the stored provider when they are
 * built. That scheme signs its results into a short-lived pending cookie scheme. Each protocol
 * event checks through Current that the revision recorded in the authentication properties still
 * matches both the provider captured at build time and the one stored now. A provider that is
 * replaced or disabled mid-sign-in therefore fails. The ticket handler swaps the external
 * principal for one carrying only a resolved account claim and subject claim, and MatchProjectUser
 * maps that account to a single active user.
 */
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn
{
	internal sealed record CompanySignInProvider(
		string Name,
		string Authority,
		string ClientId,
		string Scopes,
		string MatchBy,
		string Revision = "",
		string ProtectedSecret = "")
	{
		/// <summary>
		/// Accepts only absolute https URIs that have no user info and no fragment.
		/// </summary>
		internal static bool IsHttpsEndpoint(string input)
		{
			return Uri.TryCreate(input, UriKind.Absolute, out Uri uri) && uri.Scheme == Uri.UriSchemeHttps
				&& uri.UserInfo.Length == 0 && uri.Fragment.Length == 0;
		}
	}

	internal sealed class CompanySignInStore(IDataProtectionProvider protection)
	{
		private const string Key = "CompanySignIn.Oidc.v1";
		/// <summary>
		/// Only a protector created with this same purpose can decrypt the stored secret, so
		/// changing the purpose string makes existing secrets fail in ReadSecret.
		/// </summary>
		private readonly IDataProtector protector = protection.CreateProtector("SybeNix.CompanySignIn.ClientSecret.v1");

		public CompanySignInProvider Read()
		{
			string value = AdminDatabaseSettingsManager.GetValue(Key);
			// Disable stores an empty string, not null, so an empty value also returns null.
			return string.IsNullOrEmpty(value) ? null : JsonSerializer.Deserialize<CompanySignInProvider>(value);
		}

		/// <summary>
		/// Throws CryptographicException when the payload cannot be decrypted; Configure catches
		/// this and treats the provider as absent.
		/// </summary>
		public string ReadSecret(CompanySignInProvider provider)
		{
			return protector.Unprotect(provider.ProtectedSecret);
		}

		/// <summary>
		/// The caller's record is left unchanged. The copy gets a new 32-hex-character revision, so
		/// any sign-in started under the old revision stops passing Current.
		/// </summary>
		public void Save(CompanySignInProvider provider, string secret)
		{
			// Rotate the revision for every accepted save.
			CompanySignInProvider protectedProvider = provider with
			{
				Revision = Guid.NewGuid().ToString("N"),
				ProtectedSecret = protector.Protect(secret)
			};
			AdminDatabaseSettingsManager.SetValue(Key, JsonSerializer.Serialize(protectedProvider));
		}

		public void Disable()
		{
			AdminDatabaseSettingsManager.SetValue(Key, string.Empty);
		}
	}

	internal sealed class CompanySignInAuthentication(CompanySignInStore store, ILogger<CompanySignInAuthentication> logger)
		: IConfigureNamedOptions<OpenIdConnectOptions>
	{
		public const string RemoteScheme = "ProjectCompanySignIn";
		public const string PendingScheme = "ProjectCompanySignInPending";
		public const string Callback = "/project/account/company-callback";
		public const string Complete = "/project/account/company-complete";
		public const string RevisionItem = "CompanyProviderRevision";
		public const string ProjectItem = "CompanyProject";
		public const string ReturnItem = "CompanyReturn";
		public const string AccountClaim = "garravio:company-account";
		public const string SubjectClaim = "garravio:company-subject";

		/// <summary>
		/// The store is registered as a singleton because the options configurator depends on it.
		/// AddOpenIdConnect gets an empty delegate because every setting comes from the named
		/// Configure below.
		/// </summary>
		internal static void Register(AuthenticationBuilder auth)
		{
			// Silences all log output from the framework's OpenIdConnect handler category.
			auth.Services.AddLogging(logging => logging.AddFilter(
				"Microsoft.AspNetCore.Authentication.OpenIdConnect",
				LogLevel.None));
			auth.Services.AddSingleton<CompanySignInStore>();
			// Because this type implements IConfigureNamedOptions, the options system calls the
			// named overload with each scheme name.
			auth.Services.AddSingleton<IConfigureOptions<OpenIdConnectOptions>, CompanySignInAuthentication>();
			auth.AddCookie(PendingScheme, options =>
			{
				options.Cookie.Name = ".Garravio.CompanySignIn";
				options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
				options.Cookie.SameSite = SameSiteMode.Lax;
				options.SlidingExpiration = false;
				// Fixed two-minute lifetime with no sliding renewal, sent only over HTTPS.
				options.ExpireTimeSpan = TimeSpan.FromMinutes(2);
			});
			auth.AddOpenIdConnect(RemoteScheme, _ => { });
		}

		/// <summary>
		/// Does nothing; all configuration happens in the named overload.
		/// </summary>
		public void Configure(OpenIdConnectOptions options)
		{
		}

		public void Configure(string name, OpenIdConnectOptions options)
		{
			if (name != RemoteScheme)
				return;
			CompanySignInProvider p = store.Read();
			options.CallbackPath = Callback;
			options.RemoteSignOutPath = PathString.Empty;
			options.SignedOutCallbackPath = PathString.Empty;
			options.SignInScheme = PendingScheme;
			// OpenIdConnectOptions validation rejects an empty ClientId, so a fixed value is used
			// when no provider is stored.
			options.ClientId = p?.ClientId ?? "disabled";
			options.Authority = p?.Authority;
			options.SignOutScheme = PendingScheme;
			options.RequireHttpsMetadata = true;
			// Authorization-code with form_post carries the code in the posted form, not the browser URL.
			options.ResponseType = "code";
			options.ResponseMode = "form_post";
			options.UsePkce = true;
			options.MapInboundClaims = false;
			options.SaveTokens = false;
			options.RemoteAuthenticationTimeout = TimeSpan.FromMinutes(5);
			options.BackchannelTimeout = TimeSpan.FromSeconds(12);
			// Back-channel discovery and token calls do not follow redirects.
			options.BackchannelHttpHandler = new HttpClientHandler { AllowAutoRedirect = false };
			options.TokenValidationParameters.ValidateIssuer = true;
			options.TokenValidationParameters.ValidateAudience = true;
			options.TokenValidationParameters.ValidateIssuerSigningKey = true;
			options.TokenValidationParameters.RequireSignedTokens = true;
			if (p == null)
			{
				// Setting Configuration directly means no discovery document is fetched for a
				// missing provider.
				options.Configuration = new OpenIdConnectConfiguration();
			}
			else
			{
				try
				{
					options.ClientSecret = store.ReadSecret(p);
				}
				catch (CryptographicException exception)
				{
					logger.LogError(exception, "The company sign-in secret could not be decrypted.");
					options.Configuration = new OpenIdConnectConfiguration();
					// Clearing p makes the rest of the method behave as if no provider exists, so
					// every later Current check fails.
					p = null;
				}
			}

			if (p != null)
			{
				// Default scopes are removed so that only the stored ones apply; for example,
				// "openid  email" yields two scopes because empty entries are dropped.
				options.Scope.Clear();
				foreach (string scope in p.Scopes.Split(' ', StringSplitOptions.RemoveEmptyEntries))
					options.Scope.Add(scope);
				// The token's iss value must equal the stored authority string.
				options.TokenValidationParameters.ValidIssuer = p.Authority;
			}

			// The event handlers close over this snapshot; when it is null, none of them can pass
			// Current.
			CompanySignInProvider configuration = p;
			options.Events.OnRedirectToIdentityProvider = async context =>
			{
				// When any check fails, the handler answers with a 400 status, no-store caching
				// and localized text instead of redirecting to the provider.
				if (Current(context.Properties, configuration)
					&& context.Request.IsHttps && CompanySignInProvider.IsHttpsEndpoint(context.ProtocolMessage.IssuerAddress))
					return;
				context.HandleResponse();
				context.Response.StatusCode = StatusCodes.Status400BadRequest;
				context.Response.Headers.CacheControl = "no-store";
				await context.Response.WriteAsync(CompanySignInText.Get("ProviderFailure"), context.HttpContext.RequestAborted);
			};
			options.Events.OnAuthorizationCodeReceived = async context =>
			{
				OpenIdConnectConfiguration discovered = await options.ConfigurationManager.GetConfigurationAsync(
					context.HttpContext.RequestAborted);
				// The discovered issuer must equal the stored authority exactly, and the token
				// endpoint must be an https endpoint.
				if (!Current(context.Properties, configuration)
					|| !context.Request.IsHttps
					|| discovered.Issuer != configuration?.Authority
					|| !CompanySignInProvider.IsHttpsEndpoint(discovered.TokenEndpoint))
				{
					context.Fail("Invalid company sign-in configuration for callback.");
					return;
				}
				// The token request is pinned to the endpoint that was just checked.
				context.TokenEndpointRequest.TokenEndpoint = discovered.TokenEndpoint;
			};
			options.Events.OnTokenValidated = context =>
			{
				if (!Current(context.Properties, configuration)
					|| !string.Equals(context.SecurityToken.Issuer, configuration?.Authority, StringComparison.Ordinal)
					|| string.IsNullOrEmpty(context.SecurityToken.RawSignature))
				{
					context.Fail("Unexpected or unsigned company sign-in token.");
				}
				return Task.CompletedTask;
			};
			options.Events.OnTicketReceived = context =>
			{
				if (!Current(context.Properties, configuration))
				{
					context.Fail("Company sign-in configuration changed.");
					return Task.CompletedTask;
				}
				// configuration is non-null here because Current returned true.
				string account = ResolveAccount(context.Principal, configuration.MatchBy);
				ClaimsIdentity identity = new(PendingScheme);
				// Each claim is added only when it resolves, so the pending principal may carry
				// neither claim.
				if (account != null)
					identity.AddClaim(new Claim(AccountClaim, account));
				string subject = ResolveSubject(context.Principal);
				if (subject != null)
					identity.AddClaim(new Claim(SubjectClaim, subject));
				context.Principal = new ClaimsPrincipal(identity);
				return Task.CompletedTask;
			};
			options.Events.OnRemoteFailure = context =>
			{
				// Only the failure's type name is logged, not its message.
				logger.LogWarning(
					"Company sign-in failed before project authentication ({FailureType}).",
					context.Failure?.GetType().Name);
				context.HandleResponse();
				context.Response.Headers.CacheControl = "no-store";
				context.Response.Redirect(context.Request.PathBase + "/project/account/login?companyError=true");
				return Task.CompletedTask;
			};
		}

		internal static string ResolveSubject(ClaimsPrincipal principal)
		{
			// Take(2) is enough to tell one value from several. The result is null for two sub
			// claims, an empty value, more than 256 characters, surrounding whitespace such as "
			// abc", or any control character.
			string[] values = principal.FindAll("sub").Select(claim => claim.Value).Take(2).ToArray();
			return values is [{ Length: > 0 and <= 256 } sub] && sub == sub.Trim()
				&& !sub.Any(char.IsControl) ? sub : null;
		}

		internal static string ResolveAccount(ClaimsPrincipal principal, string matchBy)
		{
			// Any email_verified claim whose value is not "true" (ignoring case) rejects the
			// account, whatever matchBy is. A missing claim passes.
			if (principal.FindAll("email_verified").Any(claim =>
				!string.Equals(claim.Value, "true", StringComparison.OrdinalIgnoreCase)))
			{
				return null;
			}
			// Any matchBy other than "email" falls back to preferred_username.
			string claimType = matchBy == "email" ? "email" : "preferred_username";
			string[] values = principal.FindAll(claimType).Select(claim => claim.Value.Trim()).ToArray();
			// Exactly one claim is required, and its trimmed value must be 1 to 256 characters
			// long; the trimmed value is returned.
			return values is [{ Length: > 0 and <= 256 }] ? values[0] : null;
		}

		internal static User MatchProjectUser(System.Collections.Generic.IEnumerable<User> users, string account, string matchBy)
		{
			// Exactly one case-insensitive exact account is required.
			User[] matches = users
				.Where(user => string.Equals(matchBy == "email" ? user.EMail : user.SamName, account, StringComparison.OrdinalIgnoreCase))
				.Take(2)
				.ToArray();
			// Two matches give null even if one of them is active, and a single inactive match
			// also gives null.
			return matches is [{ IsActive: true } user] ? user : null;
		}

		/// <summary>
		/// Rereads the store on every call, so a Save or Disable made after the options were built
		/// makes this return false.
		/// </summary>
		private bool Current(AuthenticationProperties properties, CompanySignInProvider configuration)
		{
			// Apply the pinned provider only while no newer provider has replaced it.
			return configuration != null
				&& properties?.Items.TryGetValue(RevisionItem, out string revision) == true
				&& revision == configuration.Revision
				&& store.Read()?.Revision == configuration.Revision;
		}
	}
}
