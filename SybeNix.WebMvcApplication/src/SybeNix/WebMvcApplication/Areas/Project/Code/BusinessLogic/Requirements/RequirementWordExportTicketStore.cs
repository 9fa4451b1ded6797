/*
 * Holds generated Word export files in an in-memory cache under random 43-character URL-safe
 * tokens, with each ticket bound to the requesting actor and expiring ten minutes after issue.
 * Issue rejects empty or oversized content, stores a ticket built from the artifact's target and
 * file data, and returns only the token and expiry. TryPeek, TryConsume and RemoveOwned check the
 * token's shape first, then look up the ticket under one shared lock and fail unless the stored
 * actor matches the caller. TryConsume and RemoveOwned also delete the entry.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public sealed record RequirementWordExportTarget(
    string Kind,
    int Id,
    int DocumentId,
    string Title,
    string Path,
    int ChapterCount,
    string Fingerprint)
{
    // The names and members of the second copy in RequirementWordExportService.cs.
    public string VisualPath => Path;

    public bool IsChapter => Kind == RequirementWordExportService.ChapterKind;

    public string KindResourceText => IsChapter ? SybeNix.WebMvcApplication.Localization.WebUiRes.UiRequirementChapter_78341250 : SybeNix.WebMvcApplication.Localization.WebUiRes.UiRequirements_E1BB1EEC;
}

public sealed record RequirementWordExportArtifact(
    RequirementWordExportTarget Target,
    string Format,
    string FileName,
    string ContentType,
    byte[] Content,
    string Sha256)
{
    public string NormalizedFormat => Format;

    public string ContentFingerprint => Sha256;
}

public sealed record RequirementWordExportTicket(
    AiActionActorBinding Actor,
    string CapabilityId,
    string TargetKind,
    int TargetId,
    string TargetFingerprint,
    string FileName,
    string ContentType,
    byte[] Content,
    string Sha256,
    DateTimeOffset ExpiresAtUtc);

public sealed record RequirementWordExportTicketHandle(
    string Token,
    DateTimeOffset ExpiresAtUtc);

/// <summary>
/// Stores immutable, opaque, byte-quota-bounded generated-file tickets.
/// Callers receive only a 256-bit ticket token.
/// </summary>
public sealed class RequirementWordExportTicketStore
{
	public static readonly TimeSpan TicketLifetime = TimeSpan.FromMinutes(10);
	/// <summary>
	/// 25 MiB is 26,214,400 bytes; Issue accepts content from 1 byte up to and including this size.
	/// </summary>
	public const int MaximumArtifactBytes = 25 * 1024 * 1024;
	private const string CacheKeyPrefix = "requirement-word-export-ticket:";

	private readonly IMemoryCache _cache;
	/// <summary>
	/// Serialises lookup and removal so two TryConsume calls for the same token cannot both
	/// succeed.
	/// </summary>
	private readonly object _gate = new();

	public RequirementWordExportTicketStore(IMemoryCache cache)
	{
		_cache = cache;
	}

	public RequirementWordExportTicketHandle? Issue(AiActionActorBinding actor, RequirementWordExportArtifact artifact)
	{
		// Signals rejection with null instead of throwing, so callers must check the handle.
		if (artifact.Content.Length < 1 || artifact.Content.Length > MaximumArtifactBytes)
		{
			return null;
		}

		var token = CreateToken();
		var expiresAtUtc = DateTimeOffset.UtcNow.Add(TicketLifetime);
		var ticket = new RequirementWordExportTicket(
			actor,
			"project.requirement.word-export",
			artifact.Target.Kind,
			artifact.Target.Id,
			artifact.Target.Fingerprint,
			artifact.FileName,
			artifact.ContentType,
			artifact.Content,
			artifact.Sha256,
			expiresAtUtc);

		lock (_gate)
		{
			// The expiry is absolute, and the handle reports the same instant.
			_cache.Set(CacheKeyPrefix + token, ticket, expiresAtUtc);
		}

		return new RequirementWordExportTicketHandle(token, expiresAtUtc);
	}

	public bool TryPeek(string token, AiActionActorBinding actor, out RequirementWordExportTicket? ticket)
	{
		ticket = null;
		if (!IsValidToken(token))
		{
			return false;
		}

		lock (_gate)
		{
			// A ticket owned by another actor fails just like a missing one, so the caller cannot
			// tell which case occurred.
			if (!_cache.TryGetValue<RequirementWordExportTicket>(CacheKeyPrefix + token, out var candidate)
				|| candidate is null
				|| !Matches(candidate.Actor, actor))
			{
				return false;
			}

			ticket = candidate;
			return true;
		}
	}

	public bool TryConsume(string token, AiActionActorBinding actor, out RequirementWordExportTicket? ticket)
	{
		ticket = null;
		if (!IsValidToken(token))
		{
			return false;
		}

		lock (_gate)
		{
			var key = CacheKeyPrefix + token;
			if (!_cache.TryGetValue<RequirementWordExportTicket>(key, out var candidate)
				|| candidate is null
				|| !Matches(candidate.Actor, actor))
			{
				return false;
			}

			// Removal makes consumption one-time; a second TryConsume with the same token returns
			// false.
			_cache.Remove(key);
			ticket = candidate;
			return true;
		}
	}

	/// <summary>
	/// Removes only a ticket whose immutable actor binding matches the caller's actor.
	/// </summary>
	public bool RemoveOwned(string token, AiActionActorBinding actor)
	{
		if (!IsValidToken(token))
		{
			return false;
		}

		lock (_gate)
		{
			var key = CacheKeyPrefix + token;
			if (!_cache.TryGetValue<RequirementWordExportTicket>(key, out var candidate)
				|| candidate is null
				|| !Matches(candidate.Actor, actor))
			{
				return false;
			}

			_cache.Remove(key);
			return true;
		}
	}

	private static string CreateToken()
	{
		// Converting 32 random bytes gives 44 Base64 characters ending in one '='. Trimming leaves
		// 43 characters, and swapping '+' and '/' yields the URL-safe alphabet that IsValidToken
		// expects.
		return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
			.TrimEnd('=')
			.Replace('+', '-')
			.Replace('/', '_');
	}

	private static bool IsValidToken(string? token)
	{
		return token is not null
			&& token.Length == 43
			&& token.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');
	}

	private static bool Matches(AiActionActorBinding expected, AiActionActorBinding actual)
	{
		// ProjectId is compared ignoring case, while CredentialId must match exactly.
		return expected.UserId == actual.UserId
			&& expected.Surface == actual.Surface
			&& expected.ProjectId.Equals(actual.ProjectId, StringComparison.OrdinalIgnoreCase)
			&& expected.CredentialId.Equals(actual.CredentialId, StringComparison.Ordinal);
	}
}
