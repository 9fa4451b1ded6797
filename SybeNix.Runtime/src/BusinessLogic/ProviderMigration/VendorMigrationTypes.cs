/*
 * Plain data records describe a vendor migration package: its cases with attachments, links
 * between cases and to requirements, and row-level diagnostics, plus an exception that carries a
 * code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration
{
	public sealed record VendorMigrationFieldOption( int Id, string Name, string FieldType );

	/// <summary>
	/// The internal constructor takes Description before FolderPath and swaps them when it calls
	/// this one.
	/// </summary>
	public sealed record VendorMigrationCase(
		string ExternalId,
		string Name,
		string FolderPath,
		string Description,
		string ExpectedResult,
		Dictionary<string, string> Attributes,
		VendorMigrationAttachment[] Attachments,
		string ZephyrIssueKey = null,
		string XrayIssueKey = null
	)
	{
		/// <summary>
		/// A case of a Gherkin scenario, whose text is its description; it brings no attributes or
		/// attachments. Internal, so that JSON reads a package through the record's own constructor.
		/// </summary>
		internal VendorMigrationCase( string ExternalId, string Name, string Description, string FolderPath, string ExpectedResult,
			string ZephyrIssueKey = null, string XrayIssueKey = null )
			: this( ExternalId, Name, FolderPath, Description, ExpectedResult, new Dictionary<string, string>(),
				Array.Empty<VendorMigrationAttachment>(), ZephyrIssueKey, XrayIssueKey )
		{
		}

		/// <summary>
		/// These default to empty strings, not null, when an initializer leaves them unset.
		/// </summary>
		public string Prerequisites { get; init; } = "";

		public string Steps { get; init; } = "";
	}

	public sealed record VendorMigrationAttachment( string Path, byte[] Content )
	{
		/// <summary>
		/// Left out of the JSON when null, so an attachment with no step has no such property.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? SourceStep { get; init; }
	}

	public sealed record VendorMigrationRelationship( string FromExternalId, string ToExternalId, string Type );

	public sealed record VendorMigrationRequirementLink( string CaseExternalId, string JiraIssueKey, int TargetRequirementId );

	/// <summary>
	/// With BlocksImport left at its default, a diagnostic does not mark the import as blocked.
	/// </summary>
	public sealed record VendorMigrationDiagnostic(
		string Code,
		string Sheet,
		int Row,
		string Detail,
		bool BlocksImport = false
	);

	public sealed class VendorMigrationPackageException : Exception
	{
		/// <summary>
		/// The code is also the exception's message, so Message and Code hold the same string.
		/// </summary>
		public VendorMigrationPackageException( string code, Exception inner = null ) : base( code, inner )
			=> Code = code;

		public string Code { get; }
	}
}
