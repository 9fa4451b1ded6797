/*
 * Validates an uploaded Word file and an import request, previews what importing it into a
 * requirements root, folder, document or chapter would change, and then runs the import with
 * compensation if it fails. Prepare normalizes the request and checks the project, user, file and
 * permissions. It then parses the file's heading tree, resolves the chosen items, and returns a
 * preview plus a SHA-256 fingerprint over the file, the request and the modification stamps of the
 * affected records. Execute locks the project, repeats Prepare, and proceeds only when the caller
 * passes back the same fingerprint. ExecutePrepared snapshots the chapters that will be
 * overwritten and records the objects the import controller reports. On an exception it deletes
 * those objects newest first and restores the snapshots.
 */
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Holds no instance state: every member works only on its arguments.
/// </summary>
public sealed class RequirementWordImportService
{
	/// <summary>
	/// The four kind values are the only ones NormalizeKind keeps. IsValidRequest and
	/// ResolveDestination compare against the same literals, so those literals and these constants
	/// have to stay equal.
	/// </summary>
	public const string RootKind = "root";

	public const string FolderKind = "folder";

	public const string DocumentKind = "document";

	public const string ChapterKind = "chapter";

	/// <summary>
	/// Key given to source items whose unique is blank. When it is among the selected uniques,
	/// CreateImportInformation passes no chapter filter to the controller.
	/// </summary>
	public const string WholeDocumentUnique = "__document__";

	/// <summary>
	/// Bounds the number of requested uniques in IsValidRequest and the number of resolved items in
	/// Prepare, which tests the literal 500.
	/// </summary>
	public const int MaximumSelectionCount = 500;

	/// <summary>
	/// Upper length of ChapterNamePrefix and ChapterNameSuffix after normalization.
	/// </summary>
	public const int MaximumAffixLength = 500;

	/// <summary>
	/// 26214400 bytes is 25 × 1024 × 1024. CreateSource and IsValidSource test the same literal.
	/// </summary>
	public const long MaximumUploadBytes = 26214400L;

	public const long MaximumFileBytes = MaximumUploadBytes;

	/// <summary>
	/// The request is normalized before validation, so even failures return the normalized request.
	/// The destination is resolved before the file is parsed, so a caller without rights never
	/// triggers parsing.
	/// </summary>
	public RequirementWordImportPreparation Prepare(Project project, User user, RequirementWordImportSource source,
		RequirementWordImportRequest request)
	{
		ArgumentNullException.ThrowIfNull(project);
		ArgumentNullException.ThrowIfNull(user);
		ArgumentNullException.ThrowIfNull(source);
		ArgumentNullException.ThrowIfNull(request);
		var requirementWordImportRequest = Normalize(project, request);
		// Any check failing here reports InvalidRequest. That includes a disabled requirements
		// module, an inactive user, or a file whose hash no longer matches the one CreateSource
		// recorded.
		if (!project.Settings.RequirementsEnabled || !user.IsActive || !IsValidSource(source) ||
		    !IsValidRequest(requirementWordImportRequest))
		{
			return Failed(RequirementWordImportCode.InvalidRequest, requirementWordImportRequest);
		}

		var requirementWordImportDestination =
			ResolveDestination(project, user, requirementWordImportRequest.DestinationKind,
				requirementWordImportRequest.DestinationId);
		// Null covers both a missing record and missing view or import rights, and both give the
		// same code.
		if (requirementWordImportDestination == null)
		{
			return Failed(RequirementWordImportCode.NotFoundOrDenied, requirementWordImportRequest);
		}

		// Where the destination offers no existing-chapter handling, the mode becomes
		// RequestedNumbering, so the preview, the fingerprint and the import all use that same
		// mode.
		if (!requirementWordImportDestination.ExistingChapterHandlingAvailable)
		{
			// The empty with-expression followed by a second with produces a new record; the
			// record returned by Normalize is not mutated.
			var requirementWordImportRequest2 = requirementWordImportRequest with { };

			ExistingChapterHandling existingChapterHandling = ExistingChapterHandling.RequestedNumbering;
			requirementWordImportRequest2 = requirementWordImportRequest2 with { ExistingChapterHandling = existingChapterHandling.ToString() };
			requirementWordImportRequest = requirementWordImportRequest2;
		}

		WordStructureParserResult wordStructureParserResult;
		try
		{
			// The cancel delegate always answers NoCancel, so the parse always runs to completion.
			wordStructureParserResult = WordStructureParser.Parse(new Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable((object _) =>
				Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.NoCancel), source.FilePath);
		}
		catch (Exception ex)
		{
			// Any parser exception is logged and turned into InvalidSource, with the exception
			// kept in the preparation for diagnostics.
			Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
				"Rejected an unreadable requirements Word-import source.", ex);
			return Failed(RequirementWordImportCode.InvalidSource, requirementWordImportRequest, ex);
		}

		var requirementWordImportSelection =
			ResolveSelection(
				wordStructureParserResult.ItemsTree,
				requirementWordImportRequest.SelectedUniques);
		// Rejects a selection that names any unique absent from the file, or that resolves to zero
		// items or more than 500. An empty request resolves to every item, so a file with more
		// than 500 headings needs an explicit selection.
		if (!requirementWordImportSelection.AllRequestedItemsFound ||
		    requirementWordImportSelection.Items.Count is < 1 or > 500)
		{
			return Failed(RequirementWordImportCode.InvalidSelection, requirementWordImportRequest);
		}

		var requirementWordImportPreview =
			CreatePreview(project, requirementWordImportDestination, requirementWordImportSelection.Items,
				requirementWordImportRequest);
		// SourceItems covers the whole parsed tree with Selected flags, while the preview and the
		// fingerprint use only the selected items.
		return new RequirementWordImportPreparation(RequirementWordImportCode.Succeeded,
			requirementWordImportRequest, requirementWordImportDestination,
			CreateSourceItems(wordStructureParserResult.ItemsTree,
				requirementWordImportSelection.SelectedUniqueSet), requirementWordImportPreview,
			CreateFingerprint(project, source, requirementWordImportDestination,
				requirementWordImportSelection.Items, requirementWordImportRequest));
	}

	/// <summary>
	/// expectedFingerprint must be the Fingerprint from an earlier Prepare with the same arguments.
	/// </summary>
	public RequirementWordImportResult Execute(Project project, User user, RequirementWordImportSource source,
		RequirementWordImportRequest request, string expectedFingerprint)
	{
		// Serializes Execute calls that share this Project instance, so the fingerprint check and
		// the import run without another Execute on the same object in between.
		lock (project)
		{
			// Prepare runs again inside the lock instead of reusing an earlier result, because the
			// file, the destination or the matching chapters may have changed since the preview.
			var requirementWordImportPreparation = Prepare(project, user, source, request);
			if (requirementWordImportPreparation.Code != RequirementWordImportCode.Succeeded)
			{
				return new RequirementWordImportResult(requirementWordImportPreparation.Code, 0, 0, 0, 0, false, 0,
					requirementWordImportPreparation.Fingerprint,
					requirementWordImportPreparation.DiagnosticException);
			}

			// A blank or different fingerprint yields TargetChanged. The current fingerprint is
			// returned so the caller can preview again. The comparison is ordinal, matching the
			// uppercase hex that CreateFingerprint produces.
			if (string.IsNullOrWhiteSpace(expectedFingerprint) || !string.Equals(expectedFingerprint,
				    requirementWordImportPreparation.Fingerprint, StringComparison.Ordinal))
			{
				return new RequirementWordImportResult(RequirementWordImportCode.TargetChanged, 0, 0, 0, 0, false, 0,
					requirementWordImportPreparation.Fingerprint);
			}

			return ExecutePrepared(project, user, source, requirementWordImportPreparation);
		}
	}

	/// <summary>
	/// Returns null rather than throwing for every rejected input. The extension test and the
	/// signature test follow originalFileName, not the extension of filePath.
	/// </summary>
	public static RequirementWordImportSource? CreateSource(string filePath, string? originalFileName)
	{
		if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
		{
			return null;
		}

		// Path.GetFileName drops any directory part of the supplied name. A null name becomes
		// empty and then fails the extension check.
		var fileName = Path.GetFileName(originalFileName ?? string.Empty);
		if (!IsSupportedFileName(fileName))
		{
			return null;
		}

		var length = new FileInfo(filePath).Length;
		// Empty files and files over MaximumUploadBytes are rejected before the signature is read.
		if (length is < 1 or > 26214400L ||
		    !HasSupportedSignature(filePath, fileName))
		{
			return null;
		}

		// The hash is taken over a fresh stream after the signature check has closed its own.
		// Convert.ToHexString gives 64 uppercase hex characters, which IsValidSource checks for.
		using var fileStream = File.OpenRead(filePath);
		return new RequirementWordImportSource(
			filePath,
			fileName,
			length,
			Convert.ToHexString(SHA256.HashData(fileStream)));
	}

	/// <summary>
	/// The extension test ignores case through ToLowerInvariant, so report.DOCX passes while
	/// report.docm does not.
	/// </summary>
	public static bool IsSupportedFileName(string? fileName)
	{
		var extension = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
		return extension == ".doc" || extension == ".docx";
	}

	/// <summary>
	/// In-memory counterpart of the file-based overload. Content shorter than 8 bytes is always
	/// rejected. A .doc name requires a fixed eight-byte header. Any other name is opened as a ZIP
	/// archive that must contain the two entries HasRequiredDocxEntries checks.
	/// </summary>
	internal static bool HasSupportedSignature(ReadOnlyMemory<byte> content, string fileName)
	{
		if (content.Length < 8)
		{
			return false;
		}

		if (Path.GetExtension(fileName).Equals(".doc", StringComparison.OrdinalIgnoreCase))
		{
			return content.Span[..8].SequenceEqual(new byte[8] { 208, 207, 17, 224, 161, 177, 26, 225 });
		}

		try
		{
			// ToArray copies the bytes so that a read-only MemoryStream can be handed to
			// ZipArchive.
			using var stream = new MemoryStream(content.ToArray(), false);
			return HasRequiredDocxEntries(stream);
		}
		catch (InvalidDataException exception)
		{
			// Content that is not a ZIP archive raises InvalidDataException, which is logged and
			// reported as unsupported; other exceptions propagate.
			Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
				"Rejected a requirements Word-import source with an invalid DOCX archive.", exception);
			return false;
		}
	}

	/// <summary>
	/// Produces the canonical request used for validation and fingerprinting. Requests that differ
	/// only in case, surrounding whitespace, order or duplicate uniques therefore give the same
	/// fingerprint. Example: uniques [" b", "a", "b", ""] become ["a", "b"].
	/// </summary>
	public static RequirementWordImportRequest Normalize(Project project, RequirementWordImportRequest request)
	{
		var destinationKind = NormalizeKind(request.DestinationKind);
		// Root destinations get id 0 whatever id was sent. An unknown kind becomes the empty
		// string, which IsValidRequest rejects. The prefix loses only leading whitespace and the
		// suffix only trailing whitespace, so whitespace next to the chapter name is kept. An
		// unparseable handling mode falls back to RequestedNumbering. The review change is
		// dropped, with an empty state, unless review is enabled in the project and the state
		// parses.
		return new RequirementWordImportRequest(
			destinationKind,
			destinationKind == "root" ? 0 : request.DestinationId,
			(request.SelectedUniques ?? Array.Empty<string>()).Where(value => !string.IsNullOrWhiteSpace(value))
			.Select(value => value.Trim()).Distinct(StringComparer.Ordinal)
			.OrderBy(value => value, StringComparer.Ordinal).ToArray(),
			(request.ChapterNamePrefix ?? string.Empty).TrimStart(),
			(request.ChapterNameSuffix ?? string.Empty).TrimEnd(),
			Enum.TryParse<ExistingChapterHandling>(request.ExistingChapterHandling, true, out var parsedHandling)
				? parsedHandling.ToString()
				: ExistingChapterHandling.RequestedNumbering.ToString(),
			request.ChangeReviewState && project.Settings.ReviewSettings.EnableReview &&
			Enum.TryParse<ReviewItemState>(request.InitialReviewState, true, out var _),
			request.ChangeReviewState && project.Settings.ReviewSettings.EnableReview &&
			Enum.TryParse<ReviewItemState>(request.InitialReviewState, true, out _)
				? request.InitialReviewState?.Trim() ?? string.Empty
				: string.Empty);
	}

	/// <summary>
	/// Failed preparations carry the normalized request, no destination or preview, no source items
	/// and an empty fingerprint.
	/// </summary>
	private static RequirementWordImportPreparation Failed(RequirementWordImportCode code,
		RequirementWordImportRequest request, Exception? exception = null)
	{
		return new RequirementWordImportPreparation(code, request, null, Array.Empty<RequirementWordImportSourceItem>(),
			null, string.Empty, exception);
	}

	/// <summary>
	/// Expects a request from Normalize, whose collection and strings are non-null. The handling
	/// mode and review state are parsed case-insensitively, as Normalize does.
	/// </summary>
	private static bool IsValidRequest(RequirementWordImportRequest request)
	{
		switch (request.DestinationKind)
		{
			case "root":
			case "folder":
			case "document":
			case "chapter":
				// Root must use id 0 and every other kind a positive id.
				if (((request.DestinationKind == "root")
					    ? (request.DestinationId == 0)
					    : (request.DestinationId > 0)) &&
				    request.SelectedUniques.Count <= 500 &&
				    request.ChapterNamePrefix.Length <= 500 &&
				    request.ChapterNameSuffix.Length <= 500 &&
				    Enum.TryParse<ExistingChapterHandling>(
					    request.ExistingChapterHandling, true, out var _))
				{
					// The review state is only checked when a change is requested.
					return !request.ChangeReviewState ||
					       Enum.TryParse<ReviewItemState>(request.InitialReviewState, true, out var _);
				}

				break;
		}

		return false;
	}

	/// <summary>
	/// Rechecks a source created earlier. The file must still exist with the recorded length, and
	/// running CreateSource again must give the same hash, so a file replaced between requests
	/// fails.
	/// </summary>
	private static bool IsValidSource(RequirementWordImportSource source)
	{
		if (File.Exists(source.FilePath) && IsSupportedFileName(source.OriginalFileName) &&
		    source.Length > 0L && source.Length <= 26214400L && source.Sha256.Length == 64 &&
		    new FileInfo(source.FilePath).Length == source.Length)
		{
			var requirementWordImportSource = CreateSource(source.FilePath, source.OriginalFileName);
			return string.Equals(requirementWordImportSource?.Sha256, source.Sha256, StringComparison.Ordinal);
		}

		return false;
	}

	/// <summary>
	/// Unknown, blank or null kinds map to the empty string, never to a default destination.
	/// </summary>
	private static string NormalizeKind(string? value)
	{
		return value?.Trim().ToLowerInvariant() switch
		{
			"root" => "root",
			"folder" => "folder",
			"document" => "document",
			"chapter" => "chapter",
			_ => string.Empty
		};
	}

	/// <summary>
	/// For a .doc name, reads only the first 8 bytes, and a short read fails the check. Any other
	/// name is opened as a ZIP archive over the same stream.
	/// </summary>
	private static bool HasSupportedSignature(string filePath, string fileName)
	{
		using var fileStream = File.OpenRead(filePath);
		if (Path.GetExtension(fileName).Equals(".doc", StringComparison.OrdinalIgnoreCase))
		{
			Span<byte> span = stackalloc byte[8];
			return fileStream.Read(span) == span.Length &&
			       span.SequenceEqual(new byte[8] { 208, 207, 17, 224, 161, 177, 26, 225 });
		}

		try
		{
			return HasRequiredDocxEntries(fileStream);
		}
		catch (InvalidDataException exception)
		{
			Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
				"Rejected a requirements Word-import file with an invalid DOCX archive.", exception);
			return false;
		}
	}

	private static bool HasRequiredDocxEntries(Stream stream)
	{
		// leaveOpen is true, so the caller's using block closes the stream rather than the
		// archive.
		using var zipArchive =
			new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Read, true);
		// An archive lacking either entry returns false without throwing.
		return zipArchive.GetEntry("[Content_Types].xml") != null && zipArchive.GetEntry("word/document.xml") != null;
	}

	/// <summary>
	/// Only reached from Execute, inside its lock, with a preparation whose fingerprint matched.
	/// </summary>
	private RequirementWordImportResult ExecutePrepared(Project project, User user,
		RequirementWordImportSource source, RequirementWordImportPreparation preparation)
	{
		// Snapshots are taken before any write and disposed on every exit, which deletes their
		// temporary image backups.
		using var importSnapshot = CaptureSnapshot(project, preparation);
		// Receives every object the controller passes to its callback, in call order, so
		// RollbackCreatedItems can undo them newest first.
		var list = new List<Runtime.Code.BusinessLogic.Base.DBObjectBase>();
		try
		{
			var wordImportInformation = CreateImportInformation(source, preparation);
			var result = new RequirementsWordImportController(project, user,
				new Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable(_ => Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.NoCancel),
				list.Add).Import(wordImportInformation);
			// Prepare runs again after the import, so the returned fingerprint describes the state
			// after the import rather than the state that was previewed.
			var requirementWordImportPreparation = Prepare(project, user, source, preparation.Request);
			return new RequirementWordImportResult(RequirementWordImportCode.Succeeded, result.ReqDocumentID,
				result.ImportSuccessCount, result.ImportErrorCount, result.ReplacedCount,
				result.AreReplacedChaptersInUse, result.SkippedCount, requirementWordImportPreparation.Fingerprint);
		}
		catch (Exception ex)
		{
			// Created records are removed and overwritten chapters restored before the original
			// exception is rethrown. If compensation itself fails, both exceptions are wrapped
			// together in an InvalidOperationException.
			try
			{
				RestoreSnapshot(project, importSnapshot, list);
			}
			catch (Exception ex2)
			{
				throw new InvalidOperationException("Requirements Word import failed and compensation was incomplete.",
					new AggregateException(ex, ex2));
			}

			// A bare throw keeps the original stack trace.
			throw;
		}
	}

	private static WordImportInformation CreateImportInformation(RequirementWordImportSource source,
		RequirementWordImportPreparation preparation)
	{
		var request = preparation.Request;
		var destination = preparation.Destination;
		// Ids default to 0 when the destination lacks that object; a chapter destination sets both
		// the document id and the chapter id. Enum.Parse succeeds because Normalize stored the
		// canonical enum name.
		var wordImportInformation = new WordImportInformation
		{
			ReqFolderID = destination.Folder?.ID ?? 0,
			ReqDocumentID = destination.Document?.ID ?? 0,
			ReqChapterID = destination.Chapter?.ID ?? 0,
			WordDocumentFilePath = source.FilePath,
			ChapterNamePrefix = request.ChapterNamePrefix,
			ChapterNameSuffix = request.ChapterNameSuffix,
			ExistingChapterHandling = Enum.Parse<ExistingChapterHandling>(request.ExistingChapterHandling)
		};
		// No chapter filter is passed when no uniques were requested or when the whole-document
		// key is among them; otherwise exactly the requested uniques are passed.
		if (request.SelectedUniques.Count > 0 &&
		    !request.SelectedUniques.Contains("__document__", StringComparer.Ordinal))
		{
			wordImportInformation.ChapterHeadlineUniquesToImport.AddRange(request.SelectedUniques);
		}

		if (request.ChangeReviewState)
		{
			// Parse succeeds because Normalize keeps ChangeReviewState true only when the state
			// parsed.
			wordImportInformation.InitialReviewState =
				Enum.Parse<ReviewItemState>(request.InitialReviewState);
		}

		return wordImportInformation;
	}

	/// <summary>
	/// Captures only when the preview counts overwrites and the destination has a document. Each
	/// selected source item with an origin unique is matched to the first chapter of that document
	/// with the same origin unique, and duplicates by chapter ID are dropped.
	/// </summary>
	private static ImportSnapshot CaptureSnapshot(Project project, RequirementWordImportPreparation preparation)
	{
		ReqChapter[] array = !(preparation.Preview?.ChapterOverwriteCount > 0) ||
		                     preparation.Destination?.Document == null
			? Array.Empty<ReqChapter>()
			: (from item in preparation.SourceItems
					where item.Selected && !string.IsNullOrWhiteSpace(item.OriginUnique)
					select project.RequirementsManager.GetChaptersByParentDocumentAndOriginUnique(
						preparation.Destination.Document.ID, item.OriginUnique)
					into items
					where items.Count > 0
					select items[0]).DistinctBy(chapter => chapter.ID)
				.ToArray();
		var list = new List<ChapterSnapshot>();
		// If capturing fails partway, the snapshots already taken are disposed, so their backup
		// folders are deleted before the exception propagates.
		try
		{
			foreach (var reqChapter in array)
			{
				list.Add(ChapterSnapshot.Capture(reqChapter));
			}
		}
		catch
		{
			foreach (var item2 in list)
			{
				item2.Dispose();
			}

			throw;
		}

		return new ImportSnapshot(list);
	}

	/// <summary>
	/// Deletes the created records first, then writes back each overwritten chapter. Every step is
	/// attempted even after an earlier one fails, and all failures are logged and thrown together
	/// as one AggregateException.
	/// </summary>
	private static void RestoreSnapshot(Project project, ImportSnapshot snapshot,
		IReadOnlyList<Runtime.Code.BusinessLogic.Base.DBObjectBase> createdItems)
	{
		var list = new List<Exception>();
		try
		{
			RollbackCreatedItems(createdItems);
		}
		catch (Exception ex)
		{
			Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
				"Could not roll back created requirement-import records.", ex);
			list.Add(ex);
		}

		foreach (var item in snapshot.OverwrittenChapters)
		{
			try
			{
				item.Restore(project);
			}
			catch (Exception ex2)
			{
				Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
					"Could not restore an overwritten requirement-import chapter.", ex2);
				list.Add(ex2);
			}
		}

		if (list.Count > 0)
		{
			throw new AggregateException("Import recovery was incomplete.", list);
		}
	}

	/// <summary>
	/// Walks the created objects in reverse order of creation and skips empty ones. Documents and
	/// chapters are removed only through TryDeleteImportedLeaf; when it returns false, the record
	/// is kept and listed as table name, colon and ID. Other types are deleted directly.
	/// </summary>
	internal static void RollbackCreatedItems(IReadOnlyList<Runtime.Code.BusinessLogic.Base.DBObjectBase> createdItems)
	{
		List<string> list =
		[
		];
		foreach (var item in createdItems.Reverse())
		{
			if (!item.IsEmpty &&
			    !(item is ReqDocument reqDocument ? reqDocument.TryDeleteImportedLeaf() :
				    item is ReqChapter { } reqChapter2 ? reqChapter2.TryDeleteImportedLeaf() : DeleteCreatedItem(item)))
			{
				list.Add(item.TableName + ":" + item.ID);
			}
		}

		if (list.Count > 0)
		{
			throw new InvalidOperationException("Import recovery retained occupied records: " + string.Join(", ", list) +
			                                    ".");
		}
	}

	/// <summary>
	/// Adapts Delete to the boolean expression above; a failure surfaces as an exception, never as
	/// false.
	/// </summary>
	private static bool DeleteCreatedItem(Runtime.Code.BusinessLogic.Base.DBObjectBase item)
	{
		item.Delete();
		return true;
	}

	/// <summary>
	/// Returns null both when the record is missing and when the user lacks view or import/export
	/// rights. Root is accepted only with id 0, and any other kind needs a positive id. A chapter
	/// destination also carries its parent document, so chapter matching and the preview work
	/// against that document.
	/// </summary>
	public static RequirementWordImportDestination? ResolveDestination(Project project, User user,
		string? destinationKind, int destinationId)
	{
		var text = NormalizeKind(destinationKind);
		if (text == "root" && destinationId == 0)
		{
			return !new ReqRootUserActionsController(project, user).CanImportExport()
				? null
				: new RequirementWordImportDestination("root", 0, null, null, null);
		}

		if (destinationId <= 0)
		{
			return null;
		}

		switch (text)
		{
			case "folder":
			{
				var folderByID = project.RequirementsManager.GetFolderByID(destinationId);
				return folderByID == null ||
				       !new ReqFolderTreeController(project, user).CanViewFolder(folderByID) ||
				       !new ReqFolderUserActionsController(project, user).CanImportExport(folderByID)
					? null
					: new RequirementWordImportDestination("folder", folderByID.ID, folderByID, null, null);
			}
			case "document":
			{
				var documentByID = project.RequirementsManager.GetDocumentByID(destinationId);
				return documentByID == null ||
				       !new ReqDocumentTreeController(project, user).CanViewDocument(
					       documentByID) ||
				       !new ReqDocumentUserActionsController(project, user).CanImportExport(
					       documentByID)
					? null
					: new RequirementWordImportDestination("document", documentByID.ID, null, documentByID, null);
			}
			case "chapter":
			{
				var chapterByID = project.RequirementsManager.GetChapterByID(destinationId);
				return chapterByID == null ||
				       !new ReqChapterTreeController(project, user).CanViewChapter(
					       chapterByID) ||
				       !new ReqChapterUserActionsController(project, user).CanImportExport(
					       chapterByID)
					? null
					: new RequirementWordImportDestination("chapter", chapterByID.ID, null, chapterByID.Document,
						chapterByID);
			}
			default:
				return null;
		}
	}

	/// <summary>
	/// Items come back in pre-order of the parsed tree, not in request order. Blank uniques on
	/// either side compare as the whole-document key. An empty request selects every item. The
	/// found flag is false when any requested key is missing from the file. Example: file keys {A,
	/// B} and request {B, C} give items [B] with the flag false.
	/// </summary>
	private static RequirementWordImportSelection ResolveSelection(
		IReadOnlyCollection<WordStructureItem> roots, IReadOnlyCollection<string> requestedUniques)
	{
		var array = Flatten(roots).ToArray();
		var set = array
			.Select(item => NormalizeSourceUnique(item.Unique))
			.ToHashSet(StringComparer.Ordinal);
		var requested = requestedUniques.Count == 0
			? set
			: requestedUniques.Select(NormalizeSourceUnique).ToHashSet(StringComparer.Ordinal);
		return new RequirementWordImportSelection((from item in array
				where requested.Contains(NormalizeSourceUnique(item.Unique))
				select item).ToArray(),
			requested, requested.All(set.Contains));
	}

	/// <summary>
	/// Lists the whole tree in pre-order. Each entry carries its parent's normalized unique, which
	/// is null at the roots, and whether it is in the selected set.
	/// </summary>
	private static IReadOnlyList<RequirementWordImportSourceItem> CreateSourceItems(
		IReadOnlyCollection<WordStructureItem> roots, IReadOnlySet<string> selected)
	{
		var list = new List<RequirementWordImportSourceItem>();
		foreach (var root in roots)
		{
			AddSourceItem(list, root, null, selected);
		}

		return list;
	}

	private static void AddSourceItem(ICollection<RequirementWordImportSourceItem> result, WordStructureItem item,
		string? parentUnique, IReadOnlySet<string> selected)
	{
		var text = NormalizeSourceUnique(item.Unique);
		result.Add(new RequirementWordImportSourceItem(text, item.XEUnique?.Trim() ?? string.Empty, parentUnique,
			item.Name?.Trim() ?? string.Empty, item.Level, selected.Contains(text)));
		foreach (var childItem in item.ChildItems)
		{
			AddSourceItem(result, childItem, text, selected);
		}
	}

	/// <summary>
	/// Lazy pre-order traversal: each item is yielded before its descendants, and the recursion
	/// depth equals the tree depth.
	/// </summary>
	private static IEnumerable<WordStructureItem> Flatten(IEnumerable<WordStructureItem> items)
	{
		foreach (var item in items)
		{
			yield return item;
			foreach (var childItem in Flatten(item.ChildItems))
			{
				yield return childItem;
			}
		}
	}

	/// <summary>
	/// Blank values become the whole-document key and others are trimmed, so " A " and "A" match.
	/// </summary>
	private static string NormalizeSourceUnique(string? value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return "__document__";
		}

		return value.Trim();
	}

	/// <summary>
	/// Existing chapters are matched only in the destination document. The in-use flag is computed
	/// only when chapters would be overwritten, and it is true if any matched chapter has chained
	/// test cases.
	/// </summary>
	private static RequirementWordImportPreview CreatePreview(Project project,
		RequirementWordImportDestination destination, IReadOnlyCollection<WordStructureItem> selected,
		RequirementWordImportRequest request)
	{
		var parsedHandling = Enum.Parse<ExistingChapterHandling>(request.ExistingChapterHandling);
		var array = (destination.Document == null
			? Array.Empty<ReqChapter>()
			: (from item in selected
				select FindExistingChapter(project, destination.Document, item)).Where(
				chapter => chapter != null).Cast<ReqChapter>().ToArray());
		// Matching chapters count as overwritten or skipped depending on the handling mode; with
		// RequestedNumbering they count as new. Example: 10 selected items, 3 matches, Overwrite
		// gives 7 new and 3 overwritten.
		var num = parsedHandling == ExistingChapterHandling.Overwrite ? array.Length : 0;
		var num2 = parsedHandling == ExistingChapterHandling.Skip ? array.Length : 0;
		var num3 = selected.Count - num2 - num;
		// One new document is counted only when the destination has no document; review changes
		// apply to new and overwritten chapters, not skipped ones.
		return new RequirementWordImportPreview(destination.Document == null ? 1 : 0, num3,
			num, num2, 1, request.ChangeReviewState ? (num3 + num) : 0,
			num > 0 && array.Any(chapter => IsChapterInUse(project, chapter)));
	}

	/// <summary>
	/// Matches a parsed item to a chapter of the document whose origin unique equals the item's
	/// XEUnique. Items without an XEUnique never match, and among several matches the first one
	/// returned wins.
	/// </summary>
	private static ReqChapter? FindExistingChapter(Project project, ReqDocument document, WordStructureItem item)
	{
		if (string.IsNullOrWhiteSpace(item.XEUnique))
		{
			return null;
		}

		var chaptersByParentDocumentAndOriginUnique =
			project.RequirementsManager.GetChaptersByParentDocumentAndOriginUnique(document.ID, item.XEUnique);
		if (chaptersByParentDocumentAndOriginUnique.Count != 0)
		{
			return chaptersByParentDocumentAndOriginUnique[0];
		}

		return null;
	}

	/// <summary>
	/// A chapter counts as in use when the chaining manager finds any chained item in the test-case
	/// chain table. The new TestCase is created only to read that table name.
	/// </summary>
	private static bool IsChapterInUse(Project project, Runtime.Code.BusinessLogic.Chaining.IChainElement chapter)
	{
		return new Runtime.Code.BusinessLogic.Chaining.ChainingManager(project)
				.GetChainedItems(chapter.ChainUniqueIDs, ((Runtime.Code.BusinessLogic.Chaining.IChainElement)new Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase())
					.ChainItemTableName, includeRollbackItems: true, isFirstCall: true).Length != 0;
	}

	/// <summary>
	/// Hashes everything a preview depends on: the project, the file hash and length, the
	/// normalized request, the project review setting, and the stamps of the destination objects.
	/// Each selected item, in ordinal order of its normalized unique, adds its unique, XEUnique and
	/// level. When there is a destination document, it also adds the stamp of the matching existing
	/// chapter, or "-" if there is none.
	/// </summary>
	private static string CreateFingerprint(Project project, RequirementWordImportSource source,
		RequirementWordImportDestination destination, IReadOnlyCollection<WordStructureItem> selected,
		RequirementWordImportRequest request)
	{
		var list = new List<string>
		{
			project.UniqueIDAsString,
			source.Sha256,
			source.Length.ToString(System.Globalization.CultureInfo.InvariantCulture),
			request.DestinationKind,
			request.DestinationId.ToString(System.Globalization.CultureInfo.InvariantCulture),
			request.ExistingChapterHandling,
			request.ChapterNamePrefix,
			request.ChapterNameSuffix,
			request.ChangeReviewState.ToString(System.Globalization.CultureInfo.InvariantCulture),
			request.InitialReviewState,
			project.Settings.ReviewSettings.EnableReview.ToString(System.Globalization.CultureInfo.InvariantCulture),
			ObjectStamp(destination.Folder),
			ObjectStamp(destination.Document),
			ObjectStamp(destination.Chapter)
		};
		foreach (var item in selected.OrderBy(item => NormalizeSourceUnique(item.Unique), StringComparer.Ordinal))
		{
			list.Add(string.Join(':',
				NormalizeSourceUnique(item.Unique),
				item.XEUnique ?? string.Empty,
				item.Level.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if (destination.Document != null)
			{
				list.Add(ObjectStamp(FindExistingChapter(project, destination.Document, item)));
			}
		}

		// Parts are joined with '|', encoded as UTF-8 and hashed, giving 64 uppercase hex
		// characters.
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('|', list))));
	}

	/// <summary>
	/// A stamp is the table name, ID and UTC ticks of DateModified, joined by ':', so any edit that
	/// updates DateModified changes it. Null or empty objects give "-".
	/// </summary>
	private static string ObjectStamp(Runtime.Code.BusinessLogic.Base.DBObjectBase? item)
	{
		if (!Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(item))
		{
			return string.Join(':',
				item!.TableName, item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
				item.DateModified.ToUniversalTime().Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		return "-";
	}

	/// <summary>
	/// Owns the chapter snapshots; disposing it removes every temporary image backup they hold.
	/// </summary>
	private sealed class ImportSnapshot : IDisposable
	{
		public IReadOnlyList<ChapterSnapshot> OverwrittenChapters { get; }

		public ImportSnapshot(IReadOnlyList<ChapterSnapshot> overwrittenChapters)
		{
			OverwrittenChapters = overwrittenChapters;
		}

		public void Dispose()
		{
			foreach (var item in OverwrittenChapters)
			{
				item.Dispose();
			}
		}
	}

	/// <summary>
	/// Holds a chapter's title, description, origin unique and review state, plus a temporary copy
	/// of its inline image folder, so that Restore can write them back.
	/// </summary>
	private sealed class ChapterSnapshot : IDisposable
	{
		private readonly int _id;

		private readonly string _title;

		private readonly string _description;

		private readonly string _originUnique;

		private readonly ReviewItemState _reviewState;

		/// <summary>
		/// Null when the chapter had no image folder at capture time; Restore then leaves the
		/// chapter without one.
		/// </summary>
		private readonly string? _imageBackupFolder;

		public ChapterSnapshot(int id, string title, string description, string originUnique,
			ReviewItemState reviewState, string? imageBackupFolder)
		{
			_id = id;
			_title = title;
			_description = description;
			_originUnique = originUnique;
			_reviewState = reviewState;
			_imageBackupFolder = imageBackupFolder;
		}

		public static ChapterSnapshot Capture(ReqChapter chapter)
		{
			var path = chapter.HtmlEditorInlineImagesFolderPath.FullName;
			string? imageBackupFolder = null;
			if (Directory.Exists(path))
			{
				// Each snapshot gets its own GUID-named folder under the system temp path, so
				// snapshots do not share a backup.
				imageBackupFolder = Path.Combine(Path.GetTempPath(), "SybeNixRequirementWordImportRecovery",
					Guid.NewGuid().ToString("N"));
				CopyDirectory(path, imageBackupFolder);
			}

			return new ChapterSnapshot(chapter.ID, ((Runtime.Code.BusinessLogic.ITitle)chapter).Title ?? string.Empty,
				chapter.Description, chapter.OriginUnique,
				((IReviewable)chapter).ReviewState, imageBackupFolder);
		}

		/// <summary>
		/// Throws when the chapter no longer exists. The fields are stored before the image folder
		/// is replaced. The current folder is deleted first, so images written during the import do
		/// not remain beside the restored ones.
		/// </summary>
		public void Restore(Project project)
		{
			var reqChapter = project.RequirementsManager.GetChapterByID(_id) ??
			                 throw new InvalidOperationException(
				                 "An overwritten requirements chapter disappeared during import recovery.");
			((Runtime.Code.BusinessLogic.ITitle)reqChapter).Title = _title;
			reqChapter.Description = _description;
			reqChapter.OriginUnique = _originUnique;
			((IReviewable)reqChapter).ReviewState = _reviewState;
			reqChapter.Store();
			var path = reqChapter.HtmlEditorInlineImagesFolderPath.FullName;
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}

			if (_imageBackupFolder != null && Directory.Exists(_imageBackupFolder))
			{
				CopyDirectory(_imageBackupFolder, path);
			}
		}

		/// <summary>
		/// Deletion failures are logged and swallowed, so disposing never throws.
		/// </summary>
		public void Dispose()
		{
			if (_imageBackupFolder != null && Directory.Exists(_imageBackupFolder))
			{
				try
				{
					Directory.Delete(_imageBackupFolder, true);
				}
				catch (Exception ex)
				{
					Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn(
						"Could not remove a requirements Word-import recovery folder.", ex);
				}
			}
		}

		/// <summary>
		/// Recursive copy that overwrites existing files and creates the destination folder when it
		/// is missing.
		/// </summary>
		private static void CopyDirectory(string source, string destination)
		{
			Directory.CreateDirectory(destination);
			foreach (var file in Directory.EnumerateFiles(source))
			{
				File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
			}

			foreach (var directory in Directory.EnumerateDirectories(source))
			{
				CopyDirectory(directory, Path.Combine(destination, Path.GetFileName(directory)));
			}
		}
	}

	/// <summary>
	/// Items in tree order, the set of requested keys after normalization, and whether every one of
	/// them was found in the file.
	/// </summary>
	private sealed record RequirementWordImportSelection(
		IReadOnlyList<WordStructureItem> Items,
		IReadOnlySet<string> SelectedUniqueSet,
		bool AllRequestedItemsFound);
}
