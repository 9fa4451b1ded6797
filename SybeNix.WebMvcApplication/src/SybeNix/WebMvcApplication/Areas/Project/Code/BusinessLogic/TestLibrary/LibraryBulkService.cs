/*
 * Checks a bulk action request on library test cases and inspects each requested case. It then
 * hashes the request and the inspected rows into a fingerprint. Preview returns that fingerprint
 * with the public rows. Start repeats the whole inspection and builds a job only when the caller
 * sends back the same fingerprint, so a job runs only against the state the caller previewed. For
 * move and archive, the rows are first reordered by hierarchy position.
 */
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class LibraryBulkService
{
	public const int MaximumCases = 200;

	public static LibraryBulkPreview Preview(Project project, User user, LibraryBulkRequest request)
	{
		var inspectionResult = Inspect(project, user, request);
		var rows = inspectionResult.Rows;
		var fingerprint = inspectionResult.Fingerprint;
		return new LibraryBulkPreview(fingerprint, rows.Select(PublicRow).ToArray());
	}

	public static LibraryBulkJob Start(Project project, User user, LibraryBulkRequest request,
		LibraryBulkUndoHistory? history = null)
	{
		var inspectionResult = Inspect(project, user, request);
		var inspections = inspectionResult.Rows;
		var fingerprint = inspectionResult.Fingerprint;
		// Any change to the request, to the case states or to the row order between preview and
		// start changes the hash, and the start is then rejected.
		if (!string.Equals(fingerprint, request.Fingerprint, StringComparison.Ordinal))
			throw new LibraryBulkException("conflict");
		return new LibraryBulkJob(
			project.UniqueIDAsString,
			user.ID,
			request,
			inspections,
			history ?? new LibraryBulkUndoHistory());
	}

	internal static LibraryBulkRow PublicRow(LibraryBulkInspection row)
		=> new(
			row.CaseId,
			row.Title,
			row.Status == "denied" ? "forbidden" : row.Status);

	private static (LibraryBulkInspection[] Rows, string Fingerprint) Inspect(
		Project project,
		User user,
		LibraryBulkRequest request)
	{
		// The user must belong to this exact project instance, must be active and must have a
		// positive id.
		if (!ReferenceEquals(user.Project, project) ||
			!user.IsActive ||
			user.ID <= 0)
			throw new LibraryBulkException("forbidden");
		// Null or oversized attribute fields and variant lists are rejected here, so later code
		// can use them without null checks.
		if (request is null ||
			request.CaseIds is not { Length: > 0 and <= MaximumCases } ||
			request.CaseIds.Any(id => id <= 0) ||
			request.Action is not ("move" or "archive" or "attribute" or "variant" or "review") ||
			request.AttributeName is not { Length: <= 255 } ||
			request.AttributeValue is not { Length: <= 8192 } ||
			request.VariantValueIds is not { Length: <= MaximumCases } ||
			request.VariantValueIds.Any(id => id <= 0))
			throw new LibraryBulkException("invalid");

		// Duplicate ids are removed and the rest sorted, so the ids [5, 3, 5] inspect as 3 then 5
		// and give the same fingerprint as [3, 5].
		var rows = request.CaseIds
			.Distinct()
			.Order()
			.Select(id => LibraryBulkCaseMutation.Inspect(project, user, id, request))
			.ToArray();
		// An ordinal comparer puts null keys first, so rows that are not ready come first, ordered
		// by id, followed by ready rows in hierarchy order.
		if (request.Action is "move" or "archive")
			rows = rows
				.OrderBy(row =>
				{
					if (row.Status != "ready") return null;
					var target = project.TestCaseManager.GetTestCaseByID(row.CaseId);
					return target is null
						? null
						: target.FullOwnHierarchyOrderPositions;
				}, StringComparer.Ordinal)
			.ThenBy(row => row.CaseId)
			.ToArray();
		var fingerprint = ComputeFingerprint(project.UniqueIDAsString, user.ID, request, rows);
		return (rows, fingerprint);
	}

	internal static string ComputeFingerprint(
		string projectId,
		int userId,
		LibraryBulkRequest request,
		LibraryBulkInspection[] rows)
	{
		// Variant ids are sorted so their order does not change the hash, and the case ids reach
		// the hash only through the rows.
		var canonical = Newtonsoft.Json.JsonConvert.SerializeObject(new
		{
			ProjectId = projectId,
			UserId = userId,
			request.Action,
			request.TargetUnitId,
			request.AttributeName,
			request.AttributeValue,
			request.ReviewGroupId,
			VariantValueIds = request.VariantValueIds.Order(),
			Rows = rows
		});
		var bytes = Encoding.UTF8.GetBytes(canonical);
		// The result is 64 uppercase hex characters, which Start compares ordinally.
		return Convert.ToHexString(SHA256.HashData(bytes));
	}
}

public sealed record LibraryBulkReceipt(Guid JobId, int Completed, int Total,
	bool Done, bool CanUndo, LibraryBulkRow[] Rows);

public sealed class LibraryBulkException(string code) : Exception(code)
{
	public string Code { get; } = code;
}
