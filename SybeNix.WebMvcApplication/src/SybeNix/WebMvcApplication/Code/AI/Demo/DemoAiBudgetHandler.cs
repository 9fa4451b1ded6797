/*
 * Meters each outgoing demo AI provider request against a stored budget before it is sent. The
 * handler reads the ambient DemoAiBudgetScope, validates the body, and prices a worst case of body
 * bytes plus the full output allowance. It then asks IAiDemoBudgetStore to reserve that amount
 * under the configured limits. Only an Accepted reservation lets the request through. Afterwards
 * the same store is told how the attempt ended, keyed by the reservation's random AttemptId.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Code.AI.Demo;
public sealed record DemoAiBudgetReservation
{
	public Guid AttemptId { get; init; }
	public string AccountKey { get; init; } = string.Empty;
	public DateTime NowUtc { get; init; }
	public long Tokens { get; init; }
	public decimal CostUsd { get; init; }
}
public sealed record DemoAiBudgetLimits
{
	public DemoAiBudgetScopeLimits Global { get; init; } = new();
	public DemoAiBudgetScopeLimits PerAccount { get; init; } = new();
}
public sealed record DemoAiBudgetScopeLimits
{
	public DemoAiBudgetWindowLimit Minute { get; init; } = new();
	public DemoAiBudgetWindowLimit Day { get; init; } = new();
	public DemoAiBudgetWindowLimit Month { get; init; } = new();
}
public sealed record DemoAiBudgetWindowLimit
{
	public long Requests { get; init; }
	public long Tokens { get; init; }
	public decimal CostUsd { get; init; }
}
public sealed record DemoAiBudgetReservationResult
{
	/// <summary>
	/// A result built without setting a status reads as LimitExceeded, so the handler refuses it.
	/// </summary>
	public DemoAiBudgetReservationStatus Status { get; init; } = DemoAiBudgetReservationStatus.LimitExceeded;
	public string? LimitKey { get; init; }
}
public sealed partial class DemoAiBudgetHandler(DemoAiBudgetOptions options, IServiceProvider services, TimeProvider timeProvider, Microsoft.Extensions.Logging.ILogger<DemoAiBudgetHandler> logger)
	: System.Net.Http.DelegatingHandler
{
	protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
	{
		DemoAiBudgetScope? scope = DemoAiBudgetScope.Current;
		DateTime nowUtc = timeProvider.GetUtcNow().UtcDateTime;
		// If the feature is off, or there is no entered and undisposed scope, nothing is reserved
		// and no request leaves.
		if (!options.Enabled || scope is null)
		{
			throw NotAllowed();
		}

		byte[] body = request.Content is null
			? []
			: await request.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
		// Validation runs on the buffered body before any estimate, so an oversized or disallowed
		// request throws before a reservation exists.
		DemoAiRequestPolicy.Validate(request, body, scope.Profile, options.MaximumRequestBytes, options.MaximumOutputTokens);
		// Reserved tokens are the body byte count plus the whole output allowance, e.g. 1000 bytes
		// with 2048 output tokens reserves 3048.
		long tokens = CheckedAdd(EstimateInputTokens(body), options.MaximumOutputTokens);
		long inputNumerator = CheckedMultiply(EstimateInputTokens(body), options.MaximumInputUsdPerMillionTokens);
		long outputNumerator = CheckedMultiply(options.MaximumOutputTokens, options.MaximumOutputUsdPerMillionTokens);
		const long millionThousands = 1000000L * 1000L;
		// Each numerator is cost in USD times 1e12. Adding 1e9−1 and then integer-dividing by 1e9
		// rounds up to whole thousandths of a dollar. Example: 1000 bytes at 3 and 2048 tokens at
		// 15 give 3e9 + 30.72e9 = 33.72e9, which rounds up to 34, so the reservation costs 0.034
		// USD.
		long rounded = CheckedAdd(CheckedAdd(inputNumerator, outputNumerator), millionThousands - 1L);
		decimal costUsd = (decimal)(rounded / millionThousands) / 1000m;
		DemoAiBudgetReservation reservation = new()
		{
			AttemptId = new Guid(RandomNumberGenerator.GetBytes(16)),
			AccountKey = scope.AccountKey,
			NowUtc = nowUtc,
			Tokens = tokens,
			CostUsd = costUsd
		};
		DemoAiBudgetReservationResult result;
		// The store is resolved from the provider on each call. Only these three exception types
		// become Unavailable; any other exception propagates unchanged.
		try
		{
			IAiDemoBudgetStore store = services.GetRequiredService<IAiDemoBudgetStore>();
			result = await store.ReserveAsync(reservation, options.Limits, cancellationToken).ConfigureAwait(false);
		}
		catch (Exception exception) when (exception is InvalidOperationException or System.Data.Common.DbException or ArgumentException)
		{
			logger.LogWarning(exception, "AI demo budget rejected a provider request.");
			throw Unavailable();
		}

		if (result.Status == DemoAiBudgetReservationStatus.LimitExceeded)
		{
			throw new AiProviderException(AiErrorCode.RateLimited, AiProviderLocalization.DemoAiOutOfBudget, true);
		}
		if (result.Status != DemoAiBudgetReservationStatus.Accepted)
		{
			throw Unavailable();
		}

		// If sending throws, including on cancellation, FinalizeAsync is never reached and the
		// reservation stays as the store recorded it.
		HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

		// The listed client-error codes finalize the attempt as Rejected. Every other status,
		// success included, finalizes as Unknown.
		DemoAiBudgetReservationStatus final = new[] { HttpStatusCode.BadRequest, HttpStatusCode.Unauthorized, HttpStatusCode.Forbidden, HttpStatusCode.NotFound, HttpStatusCode.Conflict, HttpStatusCode.RequestEntityTooLarge, HttpStatusCode.UnprocessableEntity }.Contains(response.StatusCode)
			? DemoAiBudgetReservationStatus.Rejected
			: DemoAiBudgetReservationStatus.Unknown;
		// A failed finalize is only logged, and the provider response is still returned to the
		// caller.
		try
		{
			IAiDemoBudgetStore store = services.GetRequiredService<IAiDemoBudgetStore>();
			await store.FinalizeAsync(reservation.AttemptId, final, cancellationToken).ConfigureAwait(false);
		}
		catch (Exception exception) when (exception is InvalidOperationException or System.Data.Common.DbException or ArgumentException)
		{
			logger.LogWarning(exception, "AI demo budget could not finalize a reservation.");
		}
		return response;
	}

	// Every UTF-8 byte of the body is counted as one token, an upper bound for the prompt.
	private static long EstimateInputTokens(byte[] body) => body.LongLength;

	/// <summary>
	/// Overflow raises OverflowException instead of wrapping, and it is thrown outside the guarded
	/// store calls.
	/// </summary>
	private static long CheckedAdd(long left, long right) => checked(left + right);

	// Tokens times USD per million tokens, scaled by one million, rounded up.
	private static long CheckedMultiply(long tokens, decimal usdPerMillionTokens) =>
		checked((long)decimal.Ceiling(tokens * usdPerMillionTokens * 1000000m));

	internal static AiProviderException NotAllowed() => new(AiErrorCode.InvalidRequest, AiProviderLocalization.DemoAiOperationNotAllowed);
	private static AiProviderException Unavailable() => new(AiErrorCode.ConfigurationInvalid, AiProviderLocalization.DemoAiUnavailable);
}
