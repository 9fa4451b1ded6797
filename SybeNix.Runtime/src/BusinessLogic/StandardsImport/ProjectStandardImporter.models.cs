/*
 * Immutable records describe a project standard import, pairing a preview with a receipt of the
 * applied items and containers, and an exception reports failures by a code string.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public sealed record ProjectStandardImportReceipt(
	Guid OperationId,
	Guid SourceBaselineId,
	string Status,
	ProjectStandardImportTarget[] Items)
{
	public DateTime? AppliedUtc { get; init; }
	public string? AppliedByName { get; init; }
	/// <summary>
	/// Defaults to an empty array, so a receipt built without containers needs no null check.
	/// </summary>
	public ProjectStandardImportContainerTarget[] Containers { get; init; } = Array.Empty<ProjectStandardImportContainerTarget>();
}

public sealed record ProjectStandardImportContainerPreview(
	int SourceTestUnitId,
	string Title,
	string TargetPath,
	string Status,
	int? TargetTestUnitId,
	Guid? TargetUniqueId,
	string[] Blockers);

public sealed record ProjectStandardImportContainerTarget(
	int SourceTestUnitId,
	int? TestUnitId,
	Guid? TestUnitUniqueId,
	string Status)
{
	public string? Title { get; init; }
}

public sealed record ProjectStandardImportReplay(
	ProjectStandardImportPreview Preview,
	ProjectStandardImportReceipt Receipt);

public sealed class ProjectStandardImportException : Exception
{
	/// <summary>
	/// The code is also passed as the message, so Message and Code hold the same text.
	/// </summary>
	public ProjectStandardImportException(string code, Exception? inner = null) : base(code, inner)
	{
		Code = code;
	}

	public string Code { get; }
}
