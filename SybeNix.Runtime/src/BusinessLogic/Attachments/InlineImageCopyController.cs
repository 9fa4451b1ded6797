/*
 * Copies the inline images referenced by an HTML string from the source object's inline-image
 * folder to the destination object's folder. It returns the HTML with image names rewritten for
 * files that got new names. For each image it decides whether to rename and copies the file unless
 * both paths are the same. When a release review transaction is current, it also registers a
 * rollback delete for files the copy newly creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments;

public static class InlineImageCopyController
{
	public enum RenameKind
	{
		Auto,
		Yes,
		No,
	}

	public static string CopyInlineImages(DBObjectBase sourceObject, DBObjectBase destinationObject, string html, InlineImageCopyController.RenameKind renameKind = InlineImageCopyController.RenameKind.Auto)
	{
		if (sourceObject == null)
		{
			throw new ArgumentNullException(nameof(sourceObject));
		}
		if (destinationObject == null)
		{
			throw new ArgumentNullException(nameof(destinationObject));
		}
		// Empty html, or html without the images-folder placeholder, is returned unchanged and
		// nothing is copied.
		if (!(string.IsNullOrEmpty(html)
			|| !html.Contains(HtmlImageHelper.ImagesFolderPathPlaceHolder)))
		{
			string[] containedImageFileNames = HtmlConversionHelper.GetContainedImageFileNames(html);
			var fileNameReplacements = new Dictionary<string, string>();
			foreach (string imageFileName in containedImageFileNames)
			{
				var sourceDir = new DirectoryInfo(sourceObject.HtmlEditorInlineImagesFolderPath.FullName);
				var destinationDir = new DirectoryInfo(destinationObject.HtmlEditorInlineImagesFolderPath.FullName);
				// Auto renames only when both objects share one folder, so the copy gets its own
				// file instead of being skipped by the same-path check below.
				var performRename = renameKind == InlineImageCopyController.RenameKind.Yes || (renameKind == InlineImageCopyController.RenameKind.Auto && sourceDir.EqualsNoCase(destinationDir));
				FileInfo sourceFile = sourceDir.CombineFile(imageFileName);
				// The new name is a GUID in "N" format (32 hex digits, no hyphens) plus the
				// original extension, so photo.png becomes a GUID followed by .png.
				var destinationFilename = performRename ? Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(imageFileName) : imageFileName;
				FileInfo destinationFile = destinationDir.CombineFile(destinationFilename);
				if (!sourceFile.FullName.Equals(destinationFile.FullName, StringComparison.OrdinalIgnoreCase))
				{
					// The rollback delete is registered only for a file that did not exist before,
					// so a rollback never removes a file that was already there.
					if (!File.Exists(destinationFile.FullName))
					{
						string createdPath = destinationFile.FullName;

						ReleaseReviewTransaction.Current(destinationObject.Project)?.OnRollback(() => ZspSafeFileOperations.SafeDeleteFile(createdPath));
					}
					ZspSafeFileOperations.SafeCopyFile(sourceFile, destinationFile, true);
				}
				// Only renamed images are recorded, and those names are then rewritten in the
				// html.
				if (performRename)
				{
					fileNameReplacements[imageFileName] = destinationFilename;
				}
			}
			if (fileNameReplacements.Any())
			{
				html = HtmlConversionHelper.RenameContainedImageFileNames(html, fileNameReplacements);
			}
		}
		return html;
	}
}
