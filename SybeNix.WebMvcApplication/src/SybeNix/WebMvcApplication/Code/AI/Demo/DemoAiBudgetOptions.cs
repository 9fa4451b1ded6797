/*
 * Holds the demo AI configuration and wires it into dependency injection. AddAiDemoBudgets binds
 * the DemoAI section and re-parses the pricing expiry strictly. A marker file can force Enabled
 * on, and the options and budget store are registered as singletons. IsValid checks the endpoint
 * shape, size and price ranges, pricing freshness and every window of both limit scopes.
 * DemoAiBudgetScope keeps the current account's scope in an AsyncLocal slot, so code further down
 * the same async flow, such as the budget handler, can read it.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;
using System.IO;
namespace SybeNix.WebMvcApplication.Code.AI.Demo;
public sealed class DemoAiBudgetOptions
{
	public bool Enabled { get; set; }
	public string ProfileId { get; set; } = string.Empty;
	public string ModelId { get; set; } = string.Empty;
	public string Endpoint { get; set; } = string.Empty;
	public string OpenRouterProvider { get; set; } = string.Empty;
	public int MaximumRequestBytes { get; set; } = 64 * 1024;
	public int MaximumOutputTokens { get; set; } = 2048;
	public bool TextOnlyPricingVerified { get; set; }
	public decimal MaximumInputUsdPerMillionTokens { get; set; }
	public decimal MaximumOutputUsdPerMillionTokens { get; set; }
	public DateTime PricingValidUntilUtc { get; set; }
	public DemoAiBudgetLimits Limits { get; set; } = new();

	/// <summary>
	/// Every condition must hold. The endpoint must be an absolute https URL on the default port,
	/// with no user info, query or fragment, and a path ending in /chat/completions. Pricing expiry
	/// must be UTC, later than nowUtc and at most 93 days ahead, so prices must be renewed within
	/// that span.
	/// </summary>
	public bool IsValid(DateTime nowUtc) =>
		!string.IsNullOrWhiteSpace(ProfileId)
		&& !string.IsNullOrWhiteSpace(ModelId)
		&& Uri.TryCreate(Endpoint, UriKind.Absolute, out Uri? uri)
		&& uri.Scheme == Uri.UriSchemeHttps
		&& uri.IsDefaultPort
		&& string.IsNullOrEmpty(uri.UserInfo)
		&& string.IsNullOrEmpty(uri.Query)
		&& string.IsNullOrEmpty(uri.Fragment)
		&& uri.AbsolutePath.EndsWith("/chat/completions", StringComparison.Ordinal)
		&& MaximumRequestBytes is >= 1024 and <= 256 * 1024
		&& MaximumOutputTokens is >= 1 and <= 8192
		&& TextOnlyPricingVerified
		&& PricingValidUntilUtc.Kind == DateTimeKind.Utc
		&& PricingValidUntilUtc > nowUtc
		&& PricingValidUntilUtc <= nowUtc.AddDays(93.0)
		&& MaximumInputUsdPerMillionTokens is > 0m and <= 10000m
		&& MaximumOutputUsdPerMillionTokens is > 0m and <= 10000m
		&& Limits is not null
		&& ValidScope(Limits.Global)
		&& ValidScope(Limits.PerAccount);

	private static bool ValidScope(DemoAiBudgetScopeLimits scope) =>
		scope is not null && ValidWindow(scope.Minute) && ValidWindow(scope.Day) && ValidWindow(scope.Month);
	/// <summary>
	/// Requests, Tokens and CostUsd must each be positive and under their cap. CostUsd must also
	/// have at most ten decimal places: 0.5 passes, but 0.00000000001 fails.
	/// </summary>
	private static bool ValidWindow(DemoAiBudgetWindowLimit window) =>
		window is not null
		&& window.Requests is > 0 and <= 10000
		&& window.Tokens is > 0 and <= 1000000000
		&& window.CostUsd is > 0m and <= 10000m
		&& decimal.Round(window.CostUsd, 10) == window.CostUsd;
}
public static class DemoAiBudgetRegistration
{
	private const string DemoBudgetSafetyMarker = "demo-ai.required";

	public static Microsoft.Extensions.DependencyInjection.IServiceCollection AddAiDemoBudgets(this Microsoft.Extensions.DependencyInjection.IServiceCollection services, Microsoft.Extensions.Configuration.IConfiguration configuration, string contentRoot)
	{
		Microsoft.Extensions.Configuration.IConfigurationSection section = configuration.GetSection("DemoAI");
		// A missing section yields defaults, which leave Enabled false unless a marker file is
		// found.
		DemoAiBudgetOptions options = section.Get<DemoAiBudgetOptions>() ?? new();
		// The raw string is re-read so that only an explicit Z or offset form is accepted,
		// replacing whatever the binder produced. An absent key keeps the bound value.
		string? expiry = section["PricingValidUntilUtc"];
		if (expiry is not null)
		{
			options.PricingValidUntilUtc = ParsePricingExpiry(expiry);
		}
		// The marker file, in the content root or beside the binaries, can only turn the feature
		// on, never off.
		options.Enabled |= File.Exists(Path.Combine(contentRoot, DemoBudgetSafetyMarker)) || File.Exists(Path.Combine(AppContext.BaseDirectory, DemoBudgetSafetyMarker));
		services.AddSingleton(options);
		services.AddSingleton<IAiDemoBudgetStore, SqlCeAiDemoBudgetStore>();
		return services;
	}
	private static DateTime ParsePricingExpiry(string value)
	{
		string[] formats = ["yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", "yyyy-MM-dd'T'HH:mm:sszzz", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz"];
		// The suffix must be Z or a ±hh:mm offset. A value ending +02:00 passes, and
		// AdjustToUniversal then subtracts two hours. Anything else, or a string matching none of
		// the formats, throws.
		if (value.EndsWith('Z') || value.Length >= 6 && value[^3] == ':' && value[^6] is '+' or '-')
		{
			if (DateTimeOffset.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTimeOffset parsed))
			{
				return parsed.UtcDateTime;
			}
		}
		throw new InvalidOperationException("DemoAI:PricingValidUntilUtc requires an ISO 8601 timestamp with an explicit Z or UTC offset.");
	}
}
/// <summary>
/// Scopes nest: each remembers the slot value present when it was built, and Dispose puts that
/// value back, so scopes must be disposed in reverse order of entering.
/// </summary>
public sealed class DemoAiBudgetScope : IDisposable
{
	private readonly DemoAiBudgetScope? previous;
	private bool disposed;
	/// <summary>
	/// Enter uses this constructor, which makes the new scope current for this async flow. A value
	/// set inside an awaited child flow does not flow back to the caller.
	/// </summary>
	private DemoAiBudgetScope(string accountKey, RuntimeWebMain.AI.AiProviderProfile profile)
	{
		AccountKey = accountKey;
		Profile = profile;
		previous = Slot.Value;
		Slot.Value = this;
	}
	/// <summary>
	/// The budget scope of one account as a provider call carries it, not entered yet: the call
	/// enters it with the profile it runs against.
	/// </summary>
	public DemoAiBudgetScope(string accountKey, string AccountKind, decimal MonthlyLimitUsd, decimal RunningAverageCostUsd,
		string? expectedProjectReference, int expectedUserId)
	{
		AccountKey = accountKey;
		this.AccountKind = AccountKind;
		this.MonthlyLimitUsd = MonthlyLimitUsd;
		this.RunningAverageCostUsd = RunningAverageCostUsd;
		ExpectedProjectReference = expectedProjectReference;
		ExpectedUserId = expectedUserId;
		Profile = null!;
		// This constructor records the previous slot value but does not install itself, so Current
		// is unchanged by it.
		previous = Slot.Value;
	}
	public string AccountKind { get; } = string.Empty;
	public decimal MonthlyLimitUsd { get; }
	public decimal RunningAverageCostUsd { get; }
	public string? ExpectedProjectReference { get; }
	public int ExpectedUserId { get; }
	public static DemoAiBudgetScope? Current
	{
		// A disposed scope still left in the slot reads as null.
		get => Slot.Value is { disposed: false } value ? value : null;
	}
	public string AccountKey { get; }
	public RuntimeWebMain.AI.AiProviderProfile Profile { get; }
	public static DemoAiBudgetScope Enter(string accountKey, RuntimeWebMain.AI.AiProviderProfile profile) => new(accountKey, profile);
	public void Dispose()
	{
		disposed = true;
		Slot.Value = previous;
	}
	/// <summary>
	/// AsyncLocal gives each async flow its own current scope, which tasks started from that flow
	/// inherit.
	/// </summary>
	private static readonly AsyncLocal<DemoAiBudgetScope?> Slot = new();
}
