/*
 * Turns the loose JSON arguments of an AI project-standards import action into a source project id
 * and a typed import request, and maps import failures to AI action error codes. Read rejects any
 * unknown property, out-of-range id, oversized list or duplicate id by throwing AiActionException
 * with Failed, so a caller never gets a partly valid request. UnitIds, GuidValue and Text each
 * check one argument in the same way. Execute runs the import through the library baseline
 * contract and converts its exceptions.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.WebMvcApplication.Code.Api;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

internal static class ProjectStandardsApiContract
{
	internal static (Guid SourceProjectId, ProjectStandardImportRequest Request) Read(JObject args)
	{
		var allowed = new[] { "sourceProjectId", "operationId", "sourceBaselineId",
			"targetTestUnitId", "items", "namePrefix", "nameSuffix", "sourceTestUnitIds",
			"conflictHandling" };
		var sourceUnitIds = UnitIds(args);
		// A missing conflictHandling defaults to import, while a non-string value becomes null so
		// that the check below rejects it.
		var conflictHandling = args["conflictHandling"] is null
			? "import"
			: args["conflictHandling"] is { Type: JTokenType.String }
				? args.Value<string>("conflictHandling")
				: null;
		// Ids must be JSON integers that parse as long and lie in 1..int.MaxValue, so 3000000000
		// is rejected instead of overflowing; at least one item or source unit must be given.
		if (args.Properties().Any(p => !allowed.Contains(p.Name, StringComparer.Ordinal))
			|| args["targetTestUnitId"] is not { Type: JTokenType.Integer } ||
			!long.TryParse(args["targetTestUnitId"]!.ToString(), out var targetUnitId) || targetUnitId is < 1 or > int.MaxValue
			|| args["items"] is not JArray items || items.Count > 200 || items.Count + sourceUnitIds.Length == 0
			|| conflictHandling is not ("import" or "skip" or "rename"))
			throw new AiActionException(AiActionErrorCode.Failed);
		var selections = items.Select(item =>
		{
			// Each item may hold only these three properties; the target id and replace flag are
			// optional but must have the right type when present.
			if (item is not JObject value || value.Properties().Any(p => p.Name is not
				("sourceTestCaseId" or "replaceLocalChanges" or "targetTestCaseId")) ||
				value["sourceTestCaseId"] is not { Type: JTokenType.Integer } ||
				!long.TryParse(value["sourceTestCaseId"]!.ToString(), out var sourceId) || sourceId is < 1 or > int.MaxValue ||
				(value["targetTestCaseId"] is { } target && (target.Type != JTokenType.Integer ||
					!long.TryParse(target.ToString(), out var targetId) || targetId is < 1 or > int.MaxValue)) ||
				(value["replaceLocalChanges"] is { } replace && replace.Type != JTokenType.Boolean))
				throw new AiActionException(AiActionErrorCode.Failed);
			// A missing replaceLocalChanges means false.
			return new ProjectStandardImportSelection(value.Value<int>("sourceTestCaseId"),
				value.Value<bool?>("replaceLocalChanges") ?? false)
			{
				TargetTestCaseId = value.Value<int?>("targetTestCaseId")
			};
		}).ToArray();
		// The same source test case may be selected only once.
		if (selections.Select(i => i.SourceTestCaseId).Distinct().Count() != selections.Length)
			throw new AiActionException(AiActionErrorCode.Failed);
		return (GuidValue(args, "sourceProjectId"), new ProjectStandardImportRequest(
			GuidValue(args, "operationId"), GuidValue(args, "sourceBaselineId"),
			args.Value<int>("targetTestUnitId"), selections,
			Text(args, "namePrefix"), Text(args, "nameSuffix"))
		{
			SourceTestUnitIds = sourceUnitIds,
			ConflictHandling = conflictHandling
		});
	}

	private static int[] UnitIds(JObject args)
	{
		// Absent unit ids mean an empty list, which is allowed when items are given.
		if (args["sourceTestUnitIds"] is null) return Array.Empty<int>();
		if (args["sourceTestUnitIds"] is not JArray values || values.Count > 200 ||
			values.Any(value => value.Type != JTokenType.Integer || !long.TryParse(value.ToString(), out var id) || id is < 1 or > int.MaxValue))
			throw new AiActionException(AiActionErrorCode.Failed);
		var ids = values.Values<int>().ToArray();
		// Repeated unit ids are rejected; for example, [4, 4] fails.
		if (ids.Distinct().Count() != ids.Length) throw new AiActionException(AiActionErrorCode.Failed);
		return ids;
	}

	internal static Guid GuidValue(JObject args, string name)
	{
		// The value must be a string in the hyphenated D format, and the empty Guid is rejected.
		if (args[name] is not { Type: JTokenType.String } ||
			!Guid.TryParseExact(args.Value<string>(name), "D", out var value) || value == Guid.Empty)
			throw new AiActionException(AiActionErrorCode.Failed);
		return value;
	}

	private static string Text(JObject args, string name)
	{
		// Absent text becomes an empty string; present text must be a string of at most 100
		// characters.
		if (args[name] is null) return "";
		if (args[name]!.Type != JTokenType.String || args.Value<string>(name)!.Length > 100)
			throw new AiActionException(AiActionErrorCode.Failed);
		return args.Value<string>(name)!;
	}

	internal static T Execute<T>(Func<T> action)
	{
		try { return LibraryBaselineApiContract.Execute(action); }
		catch (UnauthorizedAccessException ex)
		{ throw new AiActionException(AiActionErrorCode.Forbidden, ex); }
		catch (ProjectStandardImportException ex)
		{
			// Known import error codes map to action codes; any other code falls back to Failed.
			var code = ex.Code switch
			{
				"Forbidden" => AiActionErrorCode.Forbidden,
				"SourceInvalid" => AiActionErrorCode.NotFound,
				"TargetChanged" or "RequestConflict" => AiActionErrorCode.PreviewChanged,
				"DatabaseTransactionConflict" => AiActionErrorCode.SaveConflict,
				"DatabaseBusy" => AiActionErrorCode.DatabaseBusy,
				_ => AiActionErrorCode.Failed,
			};
			throw new AiActionException(code, ex);
		}
	}
}
