/*
 * Keeps the change-intelligence document as JSON under one key of a project's dynamic settings.
 * Load decodes that key through the codec, and Save writes it back, guarded by a revision number.
 */
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public sealed class ProjectChangeIntelligenceSettingsStore
{
	public const string RawSettingsKey = "Ai.ChangeIntelligence.v1";
	readonly ProjectChangeIntelligenceDocumentCodec codec;
	public ProjectChangeIntelligenceSettingsStore(ProjectChangeIntelligenceDocumentCodec codec = null) =>
		this.codec = codec ?? new();

	public ProjectChangeIntelligenceDecodeResult Load(Project project)
	{
		ArgumentNullException.ThrowIfNull(project);
		var raw = ConvertHelper.ToString(project.Settings.DynamicSettings[RawSettingsKey]);
		return codec.Decode(raw);
	}

	public ProjectChangeIntelligenceSaveResult Save(
		Project project, ProjectChangeIntelligenceDocument document, long expectedRevision)
	{
		ArgumentNullException.ThrowIfNull(project);
		ArgumentNullException.ThrowIfNull(document);
		// Under the lock, the stored document is reloaded and must be valid, and its revision must
		// equal expectedRevision. The candidate is then stamped as version 1 with the next
		// revision. A caller that read revision 4 writes revision 5, and a second caller still
		// expecting 4 gets Conflict.
		lock (project.Settings)
		{
			var current = Load(project);
			if (!current.IsValid || current.Document == null)
				return ProjectChangeIntelligenceSaveResult.InvalidStoredDocument(current.Issues);
			if (expectedRevision < 0 || current.Document.Revision != expectedRevision)
				return ProjectChangeIntelligenceSaveResult.Conflict(current.Document.Revision);
			var next = document with
			{
				Version = 1,
				Revision = checked(expectedRevision + 1)
			};
			var decoded = codec.Validate(next);
			if (!decoded.IsValid || decoded.Document == null)
				return ProjectChangeIntelligenceSaveResult.InvalidCandidate(decoded.Issues);
			project.Settings.DynamicSettings[RawSettingsKey] = codec.Encode(decoded.Document);
			project.Settings.Store();
			return ProjectChangeIntelligenceSaveResult.Success(decoded.Document);
		}
	}
}
