/*
 * Stores what a background vendor migration import needs, as a record whose internal init
 * properties the JsonProperty attributes let Newtonsoft.Json serialize. Confirm builds it from a
 * package and its preview and refuses a preview that cannot apply. RestorePackage later rebuilds
 * the package from the stored pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

internal sealed record VendorImportJobInput(
	VendorMigrationPackage Package,
	string[] FieldNames,
	Dictionary<string, VendorMigrationFieldDecision> FieldDecisions,
	string ConfirmedFingerprint,
	string[][] Batches)
{
	[JsonProperty] internal Dictionary<string, VendorMigrationFieldDecision> BatchFieldDecisions { get; init; }
	[JsonProperty] internal VendorMigrationResultImport ResultImport { get; init; }
	[JsonProperty] internal string TargetContextFingerprint { get; init; }
	[JsonProperty] internal Dictionary<string, int> ExistingTargets { get; init; } =
		new(StringComparer.Ordinal);

	internal static VendorImportJobInput Confirm(
		VendorMigrationPackage package,
		VendorMigrationPreview preview)
	{
		if (!preview.CanApply) {
			throw new VendorMigrationException("Conflict");
		}
		// Maps each candidate name to its suggested type, ignoring case; names that differ only in
		// case make ToDictionary throw.
		var candidates = preview.Candidates.ToDictionary(
			field => field.Name, field => field.SuggestedType, StringComparer.OrdinalIgnoreCase);
		// A create decision with no field type takes the candidate's suggested type, and a
		// decision name missing from the candidates makes that lookup throw. ExistingTargets keeps
		// only preview items that have a test case id.
		return new VendorImportJobInput(
				package,
				package.FieldNames,
				package.FieldDecisions,
				preview.Fingerprint,
				VendorMigrationService.PlanBackgroundBatches(package)) {
					ResultImport = package.ResultImport,
					TargetContextFingerprint = preview.TargetContextFingerprint,
					ExistingTargets = preview.Items
						.Where(item => item.TestCaseId.HasValue)
						.ToDictionary(
							item => item.ExternalId,
							item => item.TestCaseId.Value,
							StringComparer.Ordinal),
					BatchFieldDecisions = package.FieldDecisions?.ToDictionary(
						pair => pair.Key,
						pair => pair.Value is { Action: "create", FieldType: null }
							? pair.Value with { FieldType = candidates[pair.Key] }
							: pair.Value,
						StringComparer.OrdinalIgnoreCase)
				};
	}

	/// <summary>
	/// Returns a copy of the stored package with its field names, decisions and result import taken
	/// from this record.
	/// </summary>
	internal VendorMigrationPackage RestorePackage() =>
		Package with {
			FieldNames = FieldNames,
			FieldDecisions = FieldDecisions,
			ResultImport = ResultImport
		};
}
