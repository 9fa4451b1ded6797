using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
	/// <summary>
	/// Versionierbare Zuordnung eines fachlichen KI-Szenarios.
	/// </summary>
	public sealed class AiScenarioAssignment
	{
		/// <summary>
		/// Property AssignmentId.
		/// </summary>
		public Guid AssignmentId { get; init; }

		/// <summary>
		/// Property ScenarioId.
		/// </summary>
		public string ScenarioId { get; init; } = string.Empty;

		/// <summary>
		/// Property ScopeKind.
		/// </summary>
		public AiAssignmentScopeKind ScopeKind { get; init; }

		/// <summary>
		/// Property ProjectReference.
		/// </summary>
		public string? ProjectReference { get; init; }

		/// <summary>
		/// Property ProfileId.
		/// </summary>
		public string ProfileId { get; init; } = string.Empty;

		/// <summary>
		/// Property IsEnabled.
		/// </summary>
		public bool IsEnabled { get; init; } = true;

		/// <summary>
		/// Property MaximumSensitivity.
		/// </summary>
		public RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity MaximumSensitivity { get; init; } = RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Normal;

		/// <summary>
		/// Property CreatedUtc.
		/// </summary>
		public DateTime CreatedUtc { get; init; }

		/// <summary>
		/// Property ModifiedUtc.
		/// </summary>
		public DateTime ModifiedUtc { get; init; }
	}

	/// <summary>
	/// Prüft persistente KI-Zuordnungen.
	/// </summary>
	public static class AiScenarioAssignmentValidator
	{
		/// <summary>
		/// Method Validate.
		/// </summary>
		public static void Validate(AiScenarioAssignment assignment)
		{
			ArgumentNullException.ThrowIfNull(assignment);
			// Both scenario and profile ids must be identifiers, and the enum values must be
			// defined, so cast integers from outside cannot slip through.
			if (!Enum.IsDefined(assignment.ScopeKind) || !IsIdentifier(assignment.ScenarioId) || !IsIdentifier(assignment.ProfileId) || !Enum.IsDefined(assignment.MaximumSensitivity)) throw new ArgumentException("Die KI-Szenariozuweisung ist ungültig.", nameof(assignment));
			// Project-scoped assignments need a non-blank project reference of at most 300
			// characters.
			if (assignment.ScopeKind == AiAssignmentScopeKind.Project && (string.IsNullOrWhiteSpace(assignment.ProjectReference) || assignment.ProjectReference.Length > 300)) throw new ArgumentException("Eine projektbezogene KI-Zuweisung benötigt eine Projektkennung.", nameof(assignment));
			// Installation-wide assignments must not carry a project reference; the store also
			// writes null for it in this case.
			if (assignment.ScopeKind == AiAssignmentScopeKind.Installation && !string.IsNullOrWhiteSpace(assignment.ProjectReference)) throw new ArgumentException("Eine installationsweite KI-Zuweisung darf keine Projektkennung enthalten.", nameof(assignment));
		}

		/// <summary>
		/// Identifiers are limited to 200 characters made of letters, digits and . / _ - :, which
		/// allows ids such as "review/tests-v1" or versioned names with colons.
		/// </summary>
		private static bool IsIdentifier(string value) => !string.IsNullOrWhiteSpace(value) && value.Length <= 200 && value.All(character => char.IsLetterOrDigit(character) || character is '.' or '/' or '_' or '-' or ':');
	}

	/// <summary>
	/// Stabile Standardbindungen des Produktszenarios an versionierte Modulszenarien.
	/// </summary>
	public static class AiStandardScenarioCatalog
	{
		/// <summary>
		/// Property ProviderScenarioIds.
		/// </summary>
		public static IReadOnlyList<string> ProviderScenarioIds { get; } =
		[
			"project-ai-chat-v1",
			"review/requirements-v1",
			"review/tests-v1",
			"generate/tests-from-requirement-v1",
			"design/test-data-v1",
			"project-ai-test-selection",
			"requirement-maintenance",
			"automation-draft"
		];
	}
}
