/*
 * Exposes a narrow SCIM 2.0 surface over the user and group bindings held in options. It can list
 * and read users, deactivate one user with a single PATCH, provision preapproved users by POST,
 * and list, read or change group membership. Each action first passes AuthorizeRequest, or
 * AuthorizeGroups for groups. It then checks the query, the content type and the JSON shape
 * strictly, and only after that opens the project through the directory with the configured
 * ProjectId and Authority. Responses are built from configured bindings combined with what the
 * project returns. Failures use the SCIM error schema through the same JSON writer as success
 * bodies, and a busy database on writes maps to 503 with Retry-After.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http.Extensions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Authorization.ScimOffboarding;

// Narrow headless identity-offboarding, group-membership, and provisioning
// endpoints.
// Do not move or relax this anonymous controller without replacing its
// Bearer credential and HTTPS-only gates.
[AllowAnonymous]
[ScimOffboardingActivity]
[Route("scim/v2/Users")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed partial class ScimOffboardingController(
	IOptions<ScimOffboardingOptions> options, IScimOffboardingDirectory directory,
	DemoAiBudgetOptions demo, ILogger<ScimOffboardingController> logger) : ControllerBase
{
	/// <summary>
	/// Compared with exact ordinal case when read from request bodies and written into every
	/// schemas array of responses.
	/// </summary>
	private const string CoreUser = "urn:ietf:params:scim:schemas:core:2.0:User";
	private const string ListResponse = "urn:ietf:params:scim:api:messages:2.0:ListResponse";
	private const string ScimError = "urn:ietf:params:scim:api:messages:2.0:Error";
	private const string PatchOp = "urn:ietf:params:scim:api:messages:2.0:PatchOp";
	/// <summary>
	/// Accepted alongside application/json on write endpoints; responses always carry this type
	/// with charset utf-8.
	/// </summary>
	private const string ScimMediaType = "application/scim+json";
	private const string CoreGroup = "urn:ietf:params:scim:schemas:core:2.0:Group";

	[HttpGet]
	public IActionResult List()
	{
		// A non-null result from the gate is the ready-made error response; null means the request
		// may proceed.
		if (AuthorizeRequest() is { } denied) return denied;
		if (!TryQuery(out var matches, out var startIndex, out var count)) return Failure(400,
			"Use an exact userName or externalId equality filter and valid pagination.", "invalidFilter");
		using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
		if (project is null) return Failure(404, "SCIM offboarding is unavailable.");
		// The filter runs over configured bindings before any project read, and OfType drops
		// bindings whose account UserResource refuses. totalResults therefore counts only visible
		// users.
		var resources = options.Value.Users.Where(matches)
			.Select(binding => UserResource(binding, project.Read(binding.UserId))).OfType<object>()
			.ToArray();
		// startIndex is 1-based. With 5 resources, startIndex=3 and count=2 skip 2 and take items
		// 3 and 4, giving itemsPerPage=2 and totalResults=5. count=0 yields an empty page that
		// still reports the total.
		var page = resources.Skip(startIndex - 1).Take(count).ToArray();
		return ResponseBody(new
		{
			schemas = new[] { ListResponse },
			totalResults = resources.Length,
			startIndex,
			itemsPerPage = page.Length,
			Resources = page
		});
	}

		/// <summary>
		/// The binding lookup happens before the directory is opened, so unknown ids never touch
		/// the project. SingleOrDefault throws if the configuration lists the same UserId twice.
		/// </summary>
		[HttpGet("{id:guid}")]
		public IActionResult Get(Guid id)
		{
			if (AuthorizeRequest() is { } denied) return denied;
			if (Request.Query.Count != 0) return Failure(400, "This resource does not accept query parameters.", "invalidValue");
			var binding = options.Value.Users.SingleOrDefault(user => user.UserId == id);
			if (binding == null) return Failure(404, "User not found.");
			using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
			// A null project gives a null account, so an unavailable directory reads here as "User
			// not found", unlike List.
			var body = UserResource(binding, project?.Read(binding.UserId));
			return body == null ? Failure(404, "User not found.") : ResponseBody(body);
		}

	/// <summary>
	/// Only deactivation is supported, and the request body is capped at 8 KiB.
	/// </summary>
	[HttpPatch("{id:guid}")]
	[RequestSizeLimit(8 * 1024)]
	public async Task<IActionResult> Patch(Guid id, CancellationToken cancellationToken)
	{
		if (AuthorizeRequest() is { } denied) return denied;
		if (Request.Query.Count != 0) return Failure(400, "This resource does not accept query parameters.", "invalidValue");
		ScimOffboardingBinding? binding = options.Value.Users.SingleOrDefault(user => user.UserId == id);
		if (binding == null) return Failure(404, "User not found.");
		// The media type is compared case-insensitively, and a missing charset passes.
		// "application/scim+json; charset=UTF-8" is accepted, "application/json; charset=latin1"
		// is rejected, and an absent or unparseable header gives 415.
		if (!MediaTypeHeaderValue.TryParse(Request.ContentType, out var contentType)
			|| contentType.MediaType?.ToLowerInvariant() is not (ScimMediaType or "application/json")
			|| contentType.CharSet is { } charSet && !charSet.Equals("utf-8", StringComparison.OrdinalIgnoreCase))
			return Failure(415, "Send a UTF-8 SCIM JSON patch.");
		try
		{
			// Nesting deeper than 8 raises JsonException, which becomes a 400 invalidSyntax below.
			using var document = await JsonDocument.ParseAsync(Request.Body,
				new JsonDocumentOptions { MaxDepth = 8 }, cancellationToken);
			if (!IsDisablePatch(document.RootElement))
				return Failure(400, "Only a single replace operation resulting in active=false is supported.", "invalidValue");
		}
		catch (JsonException exception)
		{
			// Only the error position is logged, never body content.
			logger.LogDebug("Rejected malformed SCIM JSON at line {Line}, byte {Column}.",
				exception.LineNumber, exception.BytePositionInLine);
			return Failure(400, "Invalid SCIM JSON.", "invalidSyntax");
		}
		// Checked after the body is read and before the write, so a cancelled request never
		// deactivates the account.
		cancellationToken.ThrowIfCancellationRequested();
		try
		{
			using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
			var account = project?.Deactivate(binding.UserId);
			// Success needs the returned account to be unprotected, now inactive and carrying the
			// bound UUID; anything else is reported as a missing user. Success answers 204 with no
			// body.
			return account == null || account.Protected || account.Active || account.UserUuid != binding.UserId
				? Failure(404, "User not found.") : NoContent();
		}
		catch (Exception exception) when (ProjectScimOffboarding.IsDatabaseBusy(exception))
		{
			logger.LogDebug(exception, "SCIM offboarding could not acquire the project database.");
			Response.Headers.RetryAfter = "2";
			return Failure(503, "The project database is busy. Retry the same request.");
		}
	}

	/// <summary>
	/// Availability gates run before transport and credential gates: demo mode or missing
	/// configuration answer 404 whatever the scheme. Reading options may throw
	/// InvalidOperationException, and only its type name is logged. HTTP gets 403, and a rejected
	/// bearer gets 401 with a WWW-Authenticate challenge. It returns null only when every gate
	/// passes.
	/// </summary>
	private IActionResult? AuthorizeRequest()
	{
		if (demo.Enabled) return Failure(404, "SCIM offboarding is unavailable.");
		try { if (!options.Value.IsConfigured) return Failure(404, "SCIM offboarding is unavailable."); }
		catch (InvalidOperationException exception)
		{
			logger.LogWarning("SCIM offboarding options could not be read ({ErrorType}).", exception.GetType().Name);
			return Failure(404, "SCIM offboarding is unavailable.");
		}
		if (!Request.IsHttps) return Failure(403, "HTTPS is required.");
		if (options.Value.Authorizes(Request)) return null;
		Response.Headers.WWWAuthenticate = "Bearer";
		return Failure(401, "Invalid bearer credential.");
	}

	/// <summary>
	/// Identity fields come from the configured binding; only active comes from the project
	/// account. A protected account or one whose UUID differs from the binding yields null, which
	/// callers turn into a 404.
	/// </summary>
	private static object? UserResource(ScimOffboardingBinding binding, ProjectScimAccount? user)
	{
		return user is { Protected: false } && user.UserUuid == binding.UserId
			? new { schemas = new[] { CoreUser }, id = binding.UserId.ToString("D"), externalId = binding.ExternalId,
				userName = binding.UserName, active = user.Active, meta = new { resourceType = "User" } } : null;
	}

	/// <summary>
	/// Default serializer options keep property names as declared, such as Resources, and write
	/// null members such as an absent scimType as null.
	/// </summary>
	private static ContentResult ResponseBody(object body, int code = 200)
		=> new()
		{
			Content = JsonSerializer.Serialize(body), ContentType = "application/scim+json; charset=utf-8",
			StatusCode = code
		};

	/// <summary>
	/// The status is written as an invariant-culture string, so 400 becomes "400".
	/// </summary>
	private IActionResult Failure(int code, string detail, string? type = null)
		=> ResponseBody(new { schemas = new[] { ScimError }, status = code.ToString(CultureInfo.InvariantCulture),
			scimType = type, detail }, code);

	/// <summary>
	/// Defaults are no filter, startIndex 1 and count 100. Each parameter must carry exactly one
	/// value, because a repeated key such as count=1&amp;count=2 arrives as two values and is
	/// rejected. Names match case-insensitively, and any unknown parameter fails the whole query.
	/// </summary>
	private bool TryQuery(out Func<ScimOffboardingBinding, bool> matches, out int startIndex, out int count)
	{
		matches = _ => true;
		startIndex = 1;
		count = 100;
		foreach (var (name, values) in Request.Query)
		{
			if (values.Count != 1 || values[0] is not { } value) return false;
			switch (name.ToLowerInvariant())
			{
			case "filter":
				if (!TryFilter(value, out matches)) return false;
				break;
			case "startindex":
				// NumberStyles.None rejects signs, spaces and separators, so "+2", " 2" and "-1"
				// fail; "0" parses but fails the lower bound.
				if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out startIndex) || startIndex < 1)
					return false;
				break;
			case "count":
				if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out count)) return false;
				// Larger counts are capped, so count=500 becomes 100; count=0 stays valid.
				count = Math.Min(count, 100);
				break;
			default:
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The length cap runs before the regex. Group 2 is the quoted literal, decoded as a JSON
	/// string so escapes like \" become real characters. An escape the regex admits but JSON does
	/// not, such as \q, throws and is rejected.
	/// </summary>
	private bool TryFilter(string input, out Func<ScimOffboardingBinding, bool> matches)
	{
		matches = _ => true;
		if (input.Length > 1024) return false;
		var match = EqualityFilter().Match(input);
		if (!match.Success) return false;
		try
		{
			var value = JsonSerializer.Deserialize<string>(match.Groups[2].Value);
			if (!ScimOffboardingOptions.IsIdentifier(value)) return false;
			// The attribute name matched case-insensitively, so "USERNAME eq" takes the userName
			// branch. userName values compare case-insensitively, externalId values ordinally.
			matches = match.Groups[1].Value.Equals("userName", StringComparison.OrdinalIgnoreCase)
				? binding => binding.UserName.Equals(value, StringComparison.OrdinalIgnoreCase)
				: binding => binding.ExternalId.Equals(value, StringComparison.Ordinal);
			return true;
		}
		catch (JsonException exception)
		{
			logger.LogDebug("Rejected malformed SCIM filter string at byte {Column}.", exception.BytePositionInLine);
			return false;
		}
	}

	/// <summary>
	/// Accepts an attribute, one or more spaces, eq, spaces, then a double-quoted string without
	/// raw quotes, backslashes or control characters except as escape pairs, for example userName
	/// eq "user1". NonBacktracking keeps matching linear.
	/// </summary>
	[GeneratedRegex(@"\A(userName|externalId)[ ]+eq[ ]+(""(?:[^""\\\x00-\x1F]|\\.)*"")\z",
		RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.NonBacktracking)]
	private static partial Regex EqualityFilter();

	/// <summary>
	/// Accepts only an envelope of exactly schemas and Operations, with schemas equal to [PatchOp]
	/// and one operation of exactly op, path and value. That operation must be replace on active
	/// with false as a boolean or string. {"op":"Replace","path":"active","value":"False"} passes;
	/// a path-less value {"active":false} fails.
	/// </summary>
	private static bool IsDisablePatch(JsonElement root)
	{
		var envelope = ReadMembers(root, "schemas", "Operations");
		if (envelope == null || envelope["schemas"].ValueKind != JsonValueKind.Array
			|| envelope["schemas"].GetArrayLength() != 1 || !IsString(envelope["schemas"][0], PatchOp, StringComparison.Ordinal)
			|| envelope["Operations"].ValueKind != JsonValueKind.Array || envelope["Operations"].GetArrayLength() != 1)
			return false;
		var operation = ReadMembers(envelope["Operations"][0], "op", "path", "value");
		return operation != null && IsString(operation["op"], "replace", StringComparison.OrdinalIgnoreCase)
			&& IsString(operation["path"], "active", StringComparison.OrdinalIgnoreCase)
			&& (operation["value"].ValueKind == JsonValueKind.False
				|| IsString(operation["value"], "false", StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Returns null for a non-object, any unlisted member, a case-insensitive duplicate or a
	/// missing name. The count check proves all names are present: for schemas and Operations, a
	/// body with only schemas gives 1 ≠ 2. Keys are case-insensitive, so lookups like
	/// ["Operations"] also find "operations".
	/// </summary>
	private static Dictionary<string, JsonElement>? ReadMembers(JsonElement element, params string[] names)
	{
		if (element.ValueKind != JsonValueKind.Object) return null;
		Dictionary<string, JsonElement> result = new(StringComparer.OrdinalIgnoreCase);
		foreach (var property in element.EnumerateObject())
			if (!names.Contains(property.Name, StringComparer.OrdinalIgnoreCase) || !result.TryAdd(property.Name, property.Value))
				return null;
		return result.Count == names.Length ? result : null;
	}

	/// <summary>
	/// Non-string kinds, including null, never match.
	/// </summary>
	private static bool IsString(JsonElement element, string value, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
		=> element.ValueKind == JsonValueKind.String && string.Equals(element.GetString(), value, comparison);

	/// <summary>
	/// Mirrors List, but requires the group gates and passes the configured user ids to ReadGroup
	/// with each mapping.
	/// </summary>
	[HttpGet("/scim/v2/Groups")]
	public IActionResult ListGroups()
	{
		if (AuthorizeGroups() is { } denied) return denied;
		if (!TryGroupQuery(out var matches, out var startIndex, out var count)) return Failure(400,
			"Use an exact displayName or externalId equality filter and valid pagination.", "invalidFilter");
		using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
		if (project == null) return Failure(404, "SCIM group mapping is unavailable.");
		// Computed once per request instead of once per group.
		var users = ConfiguredGroupUsers();
		var resources = options.Value.Groups.Where(matches)
			.Select(binding => GroupResource(binding, project.ReadGroup(binding.Mapping, users))).OfType<object>()
			.ToArray();
		var page = resources.Skip(startIndex - 1).Take(count).ToArray();
		return ResponseBody(new
		{
			schemas = new[] { ListResponse },
			totalResults = resources.Length,
			startIndex,
			itemsPerPage = page.Length,
			Resources = page
		});
	}

	/// <summary>
	/// Unknown group ids are answered before the directory is opened, and a null project gives
	/// "Group not found".
	/// </summary>
	[HttpGet("/scim/v2/Groups/{id:guid}")]
	public IActionResult GetGroup(Guid id)
	{
		if (AuthorizeGroups() is { } denied) return denied;
		if (Request.Query.Count != 0) return Failure(400, "This resource does not accept query parameters.", "invalidValue");
		var binding = options.Value.Groups.SingleOrDefault(group => group.GroupId == id);
		if (binding == null) return Failure(404, "Group not found.");
		using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
		var body = GroupResource(binding, project?.ReadGroup(binding.Mapping, ConfiguredGroupUsers()));
		return body == null ? Failure(404, "Group not found.") : ResponseBody(body);
	}

	/// <summary>
	/// The larger 32 KiB cap leaves room for up to 100 member entries.
	/// </summary>
	[HttpPatch("/scim/v2/Groups/{id:guid}")]
	[RequestSizeLimit(32 * 1024)]
	public async Task<IActionResult> PatchGroup(Guid id, CancellationToken cancellationToken)
	{
		if (AuthorizeGroups() is { } denied) return denied;
		if (Request.Query.Count != 0) return Failure(400, "This resource does not accept query parameters.", "invalidValue");
		var binding = options.Value.Groups.SingleOrDefault(group => group.GroupId == id);
		if (binding == null) return Failure(404, "Group not found.");
		if (!MediaTypeHeaderValue.TryParse(Request.ContentType, out var contentType)
			|| contentType.MediaType?.ToLowerInvariant() is not (ScimMediaType or "application/json")
			|| contentType.CharSet is { } charSet && !charSet.Equals("utf-8", StringComparison.OrdinalIgnoreCase))
			return Failure(415, "Send a UTF-8 SCIM JSON patch.");
		// Declared outside the try so the parsed change and ids outlive the disposed document.
		ProjectScimGroupChange change;
		Guid[] members;
		try
		{
			using var document = await JsonDocument.ParseAsync(Request.Body,
				new JsonDocumentOptions { MaxDepth = 8 }, cancellationToken);
			if (!TryGroupPatch(document.RootElement, out change, out members))
				return Failure(400, "Send one supported members operation.", "invalidValue");
		}
		catch (JsonException exception)
		{
			logger.LogDebug("Rejected malformed SCIM group JSON at line {Line}, byte {Column}.",
				exception.LineNumber, exception.BytePositionInLine);
			return Failure(400, "Invalid SCIM JSON.", "invalidSyntax");
		}
		// The endpoint can only select configured/provisioned users; it can
		// never name arbitrary UUIDs that were absent from the SCIM mapping.
		var users = ConfiguredGroupUsers();
		// The check runs before any database open. An empty members array, as produced by removing
		// all members, passes trivially.
		if (members.Any(member => !users.Contains(member))) return Failure(400, "Members must be explicitly configured users.", "invalidValue");
		cancellationToken.ThrowIfCancellationRequested();
		try
		{
			using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
			// The group state returned after the change becomes the response body; a null project
			// or result gives 404.
			var body = GroupResource(binding, project?.ChangeGroup(options.Value.Authority,
				binding.Mapping, users, change, members));
			return body == null ? Failure(404, "Group or member is unavailable.") : ResponseBody(body);
		}
		catch (Exception exception) when (ProjectScimOffboarding.IsDatabaseBusy(exception))
		{
			logger.LogDebug(exception, "SCIM group mapping could not acquire the project database.");
			Response.Headers.RetryAfter = "2";
			return Failure(503, "The project database is busy. Retry the same request.");
		}
	}

	/// <summary>
	/// The shared gates run first; a deployment with users but no group mapping answers 404 for
	/// group routes.
	/// </summary>
	private IActionResult? AuthorizeGroups()
		=> AuthorizeRequest() is { } denied ? denied : options.Value.GroupsConfigured ? null
			: Failure(404, "SCIM group mapping is unavailable.");

	/// <summary>
	/// Includes every configured user, whether or not provisioning is allowed for it.
	/// </summary>
	private Guid[] ConfiguredGroupUsers()
		=> options.Value.Users.Select(binding => binding.UserId).ToArray();

	/// <summary>
	/// A null group compares unequal through the lifted comparison, so missing and mismatched
	/// groups both give null. Members are written as lowercase D-format ids typed User.
	/// </summary>
	private static object? GroupResource(ScimGroupBinding binding, ProjectScimGroup? group)
		=> group?.GroupId == binding.GroupId
			? new { schemas = new[] { CoreGroup}, id = binding.GroupId.ToString("D"),
				externalId = binding.ExternalId, displayName = binding.DisplayName,
				members = group.Members.Select(member => new { value = member.ToString("D"), type = "User" }).ToArray(),
				meta = new { resourceType = "Group" } } : null;

	/// <summary>
	/// Same parameter rules and limits as TryQuery, with displayName in place of userName.
	/// </summary>
	private bool TryGroupQuery(out Func<ScimGroupBinding, bool> matches, out int startIndex, out int count)
	{
		matches = _ => true;
		startIndex = 1;
		count = 100;
		foreach (var (name, values) in Request.Query)
		{
			if (values.Count != 1 || values[0] is not { } value) return false;
			switch (name.ToLowerInvariant())
			{
			case "filter":
				if (!TryGroupFilter(value, out matches)) return false;
				break;
			case "startindex":
				if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out startIndex) || startIndex < 1)
					return false;
				break;
			case "count":
				if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out count)) return false;
				count = Math.Min(count, 100);
				break;
			default:
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// displayName values compare case-insensitively and externalId values ordinally; the length
	/// cap and JSON decoding work as in TryFilter.
	/// </summary>
	private bool TryGroupFilter(string input, out Func<ScimGroupBinding, bool> matches)
	{
		matches = _ => true;
		if (input.Length > 1024) return false;
		var match = GroupEqualityFilter().Match(input);
		if (!match.Success) return false;
		try
		{
			var value = JsonSerializer.Deserialize<string>(match.Groups[2].Value);
			if (!ScimOffboardingOptions.IsIdentifier(value)) return false;
			matches = match.Groups[1].Value.Equals("displayName", StringComparison.OrdinalIgnoreCase)
				? binding => binding.DisplayName.Equals(value, StringComparison.OrdinalIgnoreCase)
				: binding => binding.ExternalId.Equals(value, StringComparison.Ordinal);
			return true;
		}
		catch (JsonException exception)
		{
			logger.LogDebug("Rejected malformed SCIM group filter at byte {Column}.", exception.BytePositionInLine);
			return false;
		}
	}

	/// <summary>
	/// Two shapes are accepted under the same envelope rules as IsDisablePatch. The first is a
	/// remove with exactly op and path. The second is add or replace on members with a value array
	/// of at most 100 entries.
	/// </summary>
	private static bool TryGroupPatch(JsonElement root, out ProjectScimGroupChange change, out Guid[] members)
	{
		change = default;
		members = [];
		var envelope = ReadMembers(root, "schemas", "Operations");
		if (envelope == null || envelope["schemas"].ValueKind != JsonValueKind.Array
			|| envelope["schemas"].GetArrayLength() != 1 || !IsString(envelope["schemas"][0], PatchOp, StringComparison.Ordinal)
			|| envelope["Operations"].ValueKind != JsonValueKind.Array || envelope["Operations"].GetArrayLength() != 1)
			return false;
		var operation = envelope["Operations"][0];
		var remove = ReadMembers(operation, "op", "path");
		// The 100-character bound on path runs before any regex work.
		if (remove != null && IsString(remove["op"], "remove", StringComparison.OrdinalIgnoreCase)
			&& remove["path"].ValueKind == JsonValueKind.String
			&& remove["path"].GetString() is { } path && path.Length <= 100)
		{
			// Removing all members is expressed as Replace with the empty members array set above.
			if (path.Equals("members", StringComparison.OrdinalIgnoreCase))
			{
				change = ProjectScimGroupChange.Replace;
				return true;
			}
			var selector = MemberPath().Match(path);
			// The regex admits any run of hex digits and dashes, so the exact D-format parse
			// enforces the 36-character shape, and Guid.Empty is refused. A path like
			// members[value eq "1b4e28ba-2fa1-11d2-883f-a4c2c7f2a0f0"] gives a one-id Remove.
			if (!selector.Success || !Guid.TryParseExact(selector.Groups[1].Value, "D", out var removure)
				|| removure == Guid.Empty) return false;
			change = ProjectScimGroupChange.Remove;
			members = [removure];
			return true;
		}

		// A remove that also carries value fails the two-member read above and lands here, where
		// only add or replace pass. && binds tighter than ||, so the op test is one clause.
		var values = ReadMembers(operation, "op", "path", "value");
		if (values == null || !IsString(values["path"], "members", StringComparison.OrdinalIgnoreCase)
			|| !IsString(values["op"], "add", StringComparison.OrdinalIgnoreCase)
			&& !IsString(values["op"], "replace", StringComparison.OrdinalIgnoreCase)
			|| values["value"].ValueKind != JsonValueKind.Array || values["value"].GetArrayLength() > 100) return false;
		// Anything other than add must be replace, because the check above admitted only those
		// two.
		change = IsString(values["op"], "add", StringComparison.OrdinalIgnoreCase)
			? ProjectScimGroupChange.Add : ProjectScimGroupChange.Replace;
		// A duplicate id makes Add return false, which rejects the whole patch instead of
		// deduplicating.
		HashSet<Guid> result = [];
		foreach (var item in values["value"].EnumerateArray())
			if (!TryGroupMember(item, out var member) || !result.Add(member)) return false;
		members = result.ToArray();
		return true;
	}

	/// <summary>
	/// An entry may hold only value, type, display and $ref, each a string of at most 1024
	/// characters and none repeated case-insensitively. type, if present, must be User, and value
	/// must be a non-empty D-format id. {"value":"…","display":"x"} passes; {"value":123} fails.
	/// </summary>
	private static bool TryGroupMember(JsonElement item, out Guid member)
	{
		member = Guid.Empty;
		if (item.ValueKind != JsonValueKind.Object) return false;
		Dictionary<string, string> members = new(StringComparer.OrdinalIgnoreCase);
		foreach (var property in item.EnumerateObject())
			if (!property.Name.Equals("value", StringComparison.OrdinalIgnoreCase)
				&& !property.Name.Equals("type", StringComparison.OrdinalIgnoreCase)
				&& !property.Name.Equals("display", StringComparison.OrdinalIgnoreCase)
				&& !property.Name.Equals("$ref", StringComparison.OrdinalIgnoreCase)
				|| property.Value.ValueKind != JsonValueKind.String
				|| property.Value.GetString() is not { } text || text.Length > 1024
				|| !members.TryAdd(property.Name, text)) return false;
		return (!members.TryGetValue("type", out var kind) || kind.Equals("User", StringComparison.OrdinalIgnoreCase))
			&& members.TryGetValue("value", out var raw) && Guid.TryParseExact(raw, "D", out member)
			&& member != Guid.Empty;
	}

	[GeneratedRegex(@"\A(displayName|externalId)[ ]+eq[ ]+(""(?:[^""\\\x00-\x1F]|\\.)*"")\z",
		RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.NonBacktracking)]
	private static partial Regex GroupEqualityFilter();

	/// <summary>
	/// Needs at least one space before eq and allows none after, for example members[value eq"…"];
	/// IgnoreCase lets the hex be uppercase.
	/// </summary>
	[GeneratedRegex(@"\Amembers\[value[ ]+eq[ ]*""([0-9a-f-]+)""\]\z",
		RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.NonBacktracking)]
	private static partial Regex MemberPath();

	[HttpPost]
	[RequestSizeLimit(8 * 1024)]
	public async Task<IActionResult> Provision(CancellationToken cancellationToken)
	{
		if (AuthorizeRequest() is { } denied) return denied;
		// Provisioning is hidden with a 404 before the body is read when no binding allows it.
		if (!options.Value.Users.Any(binding => binding.AllowProvisioning)) return Failure(404, "SCIM provisioning is unavailable.");
		if (Request.Query.Count != 0) return Failure(400, "This resource does not accept query parameters.", "invalidValue");
		if (!MediaTypeHeaderValue.TryParse(Request.ContentType, out var contentType)
			|| contentType.MediaType?.ToLowerInvariant() is not (ScimMediaType or "application/json")
			|| contentType.CharSet is { } charSet && !charSet.Equals("utf-8", StringComparison.OrdinalIgnoreCase))
			return Failure(415, "Send a UTF-8 SCIM user resource.");
		ScimOffboardingBinding? binding;
		try
		{
			using var document = await JsonDocument.ParseAsync(Request.Body,
				new JsonDocumentOptions { MaxDepth = 8 }, cancellationToken);
			var root = document.RootElement;
			// Two shapes are allowed: the three required members, or those plus active. A body
			// with active fails the first read and is retried with four names, and active must
			// then be true.
			Dictionary<string, JsonElement>? input = ReadMembers(root, "schemas", "externalId", "userName")
				?? ReadMembers(root, "schemas", "externalId", "userName", "active");
			if (input == null || input["schemas"].ValueKind != JsonValueKind.Array || input["schemas"].GetArrayLength() != 1
				|| !IsString(input["schemas"][0], CoreUser, StringComparison.Ordinal)
				|| input.TryGetValue("active", out var active) && active.ValueKind != JsonValueKind.True
				|| input["externalId"].ValueKind != JsonValueKind.String
				|| input["userName"].ValueKind != JsonValueKind.String
				|| !ScimOffboardingOptions.IsIdentifier(input["externalId"].GetString())
				|| !ScimOffboardingOptions.IsIdentifier(input["userName"].GetString()))
				return Failure(400, "Send a preapproved identity with externalId and userName.", "invalidValue");
			// The body only selects a preapproved binding: externalId matches ordinally, userName
			// case-insensitively, and the binding's own UserId is used. SingleOrDefault throws if
			// two provisioning bindings both match.
			binding = options.Value.Users.SingleOrDefault(candidate => candidate.AllowProvisioning
				&& IsString(input["externalId"], candidate.ExternalId, StringComparison.Ordinal)
				&& IsString(input["userName"], candidate.UserName, StringComparison.OrdinalIgnoreCase));
		}
		catch (JsonException exception)
		{
			logger.LogDebug("Rejected malformed SCIM user JSON at line {Line}, byte {Column}.",
				exception.LineNumber, exception.BytePositionInLine);
			return Failure(400, "Invalid SCIM JSON.", "invalidSyntax");
		}
		if (binding == null) return Failure(404, "SCIM identity is not approved for provisioning.");
		cancellationToken.ThrowIfCancellationRequested();
		try
		{
			using var project = directory.Open(options.Value.ProjectId, options.Value.Authority);
			if (project == null) return Failure(404, "SCIM provisioning is unavailable.");
			var reservation = project.Provision(binding);
			// A missing reservation, or an account UserResource refuses as protected or bound to
			// another UUID, is reported as a uniqueness conflict.
			if (reservation == null || UserResource(binding, reservation.Account) is not { } resource)
				return Failure(409, "SCIM provisioning could not reserve the approved identity.", "uniqueness");
			// Only a new reservation gets a Location pointing at Get and status 201; a repeated
			// POST for an existing account returns 200 with the same resource.
			if (reservation.Created) Response.Headers.Location = Url.Action(nameof(Get), new { id = binding.UserId });
			return ResponseBody(resource, reservation.Created ? 201 : 200);
		}
		catch (Exception exception) when (ProjectScimOffboarding.IsDatabaseBusy(exception))
		{
			logger.LogDebug(exception, "SCIM provisioning could not acquire the project database.");
			Response.Headers.RetryAfter = "2";
			return Failure(503, "The project database is busy. Retry the same request.");
		}
	}
}
