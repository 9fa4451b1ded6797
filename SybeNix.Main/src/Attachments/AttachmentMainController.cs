/*
 * Opens, imports and pastes attachments for the project that MainHost currently holds. Opening
 * either shell-executes the attachment at its own path or downloads its content into a GUID-named
 * temporary file, registers that file with the temporary file manager and opens the copy. File and
 * clipboard imports both go through ImportFileFromByteArray, which runs the attachment limit check
 * for non-linked content and uploads through the "UploadFullAttachment" server backend call.
 * Clipboard images are first written to a temporary file, read back as bytes and then deleted.
 */
using ZetaShortPaths;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.ServerBackend;
using Ralvenor.VoyagerLibrary.Core.Tools.Imaging;
using SybeNix.Main.TemporaryFiles;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.Attachments;

// The program's own SybeNix.Main.Project, Main and Clipboard namespaces would hide these here.
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using Main = global::SybeNix.Main;
using Clipboard = System.Windows.Forms.Clipboard;

public static class AttachmentMainController
{
	/// <summary>
	/// Read anew on every access, so the limit check uses whatever project is current when it runs.
	/// </summary>
	private static Project project => MainHost.Current.CurrentProject;

	public static void OpenAttachmentLocally(Attachment attachment)
	{
		// Dynamic links always open in place; others do so only when the project setting asks for
		// it and the file still exists.
		if (attachment.IsDynamicallyLinked || (attachment.Project.Settings.ShellExecuteAllAttachments && attachment.FilePath.Exists))
		{
			MainHost.Current.ShellExecute(attachment.FilePath.FullName);
		}
		else
		{
			var directoryInfo = new DirectoryInfo(ZspPathHelper.GetTempDirectoryPath());
			// The GUID in "N" format gives 32 hex digits with no hyphens. Repeated opens therefore
			// never collide, and keeping the extension lets the shell pick the handler.
			var targetFile = directoryInfo.CombineFile($"{Guid.NewGuid():N}{attachment.FileExtension}");
			ServerBackendDirectAttachmentCommunicationHelper.DownloadAttachment(attachment.UniqueID, targetFile);
			TemporaryFileManager.Instance.Remember(targetFile.FullName, true);
			MainHost.Current.ShellExecute(targetFile.FullName);
		}
	}

	public static void ImportFile(string sourceFilePath, bool linkDynamically, IAttachmentAware owner)
	{
		// The whole file is loaded even for a dynamic link, and the source path is also sent as
		// the link target.
		var content = File.ReadAllBytes(sourceFilePath);
		ImportFileFromByteArray(owner, content, Path.GetFileName(sourceFilePath), linkDynamically: linkDynamically, dynamicallyLinkedFilePath: sourceFilePath);
		LogCentral.Current.Info("File '" + sourceFilePath + "' successfully imported.");
	}

	public static void ImportFileFromByteArray(IAttachmentAware owner, byte[] fileContent, string fileName, bool linkDynamically = false, string? dynamicallyLinkedFilePath = null)
	{
		if (!linkDynamically)
		{
			// Linked imports skip this check.
			new AttachmentLimitController(project).CheckAllowed(fileName, fileContent);
		}

		ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiBsonInformation<UploadFullAttachmentInfoModel, UploadFullAttachmentResultModel>()
		{
			CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
			MethodName = "UploadFullAttachment",
			InputModel = new UploadFullAttachmentInfoModel()
			{
				Content = fileContent,
				FileName = fileName,
				LinkDynamically = linkDynamically,
				DynamicallyLinkedFilePath = dynamicallyLinkedFilePath,
				OwnerID = owner.ID,
				OwnerType = owner.Type,
			},
		});
	}

	public static bool ImportImageFromClipboard(IAttachmentAware owner)
	{
		if (ClipboardExtensions.SafeContainsImage())
		{
			using var image = Clipboard.GetImage();
			// The clipboard can still yield no image after the check, and the method then reports
			// false without importing.
			if (image is null)
				return false;
			var baseImportedFileName = makeUniqueImportedFileName(owner);
			var importedFilePath = ZspPathHelper.Combine(Path.GetTempPath(), baseImportedFileName + ImageHelper.SuggestFileExtension(image));
			ImageHelper.SaveImage(image, importedFilePath, 0);
			try
			{
				var importedFile = new FileInfo(importedFilePath);
				// The attachment name is the base name plus the image extension.
				ImportFileFromByteArray(owner, importedFile.ReadAllBytes(), Path.GetFileName(importedFilePath));
			}
			finally
			{
				// This runs in finally, so the temporary image is removed even when the limit
				// check or the upload throws.
				ZspSafeFileOperations.SafeDeleteFile(importedFilePath);
			}
			return true;
		}
		return false;
	}

	private static string makeUniqueImportedFileName(IAttachmentAware owner)
	{
		var baseName = getImportFileName();
		// Matching is a case-insensitive prefix test. For example, with "B" and "B 2" already
		// attached, count is 2 and the name becomes "B 3". If Attachments is null, count is null,
		// the comparison is false, and the plain base name is used.
		var count = owner.Attachments?.Count(a => a.UserReadableName.StartsWithNoCase(baseName));
		return count > 0 ? $"{baseName} {count.GetValueOrDefault() + 1}" : baseName;
	}

	private static string getImportFileName() => Main.Properties.Resources.SR_ClipboardImage;
}
