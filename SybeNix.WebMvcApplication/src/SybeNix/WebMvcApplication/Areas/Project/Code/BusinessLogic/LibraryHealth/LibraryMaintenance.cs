/*
 * Declares immutable records describing a maintenance preview, its list items and a run receipt,
 * plus an exception type that carries a string code.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;

public sealed record LibraryMaintenanceItem(string Title, string VariantTitle);

public sealed record LibraryMaintenancePreview(
    string Fingerprint,
    Guid RequestId,
    int Count,
    int RequiredCount,
    int OutdatedCount,
    LibraryMaintenanceSkipped[] Skipped,
    LibraryMaintenanceItem[] Items,
    bool CanExecute,
    string Message
);

public sealed record LibraryMaintenanceReceipt(
    bool Success,
    int RunId,
    string Url,
    int Count,
    LibraryMaintenanceSkipped[] Skipped,
    string Message
);

public sealed class LibraryMaintenanceException : Exception
{
	public LibraryMaintenanceException( string code ) : base( code )
	{
		// Code keeps the same string passed to the base constructor, so Code and Message are
		// equal.
		Code = code;
	}

	public string Code { get; }
}
