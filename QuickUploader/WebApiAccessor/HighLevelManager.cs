/*
 * Uploads a single file, a folder or a mixed set of local paths to the QuickUploader server, and
 * each route ends in UploadFile, which hands the data to UploadManager. The public overloads with
 * loose parameters only bundle them into an information object or forward to another overload. The
 * information-object overloads do the work inside the base class's DoCallExceptionWrappedAsync. A
 * single folder is zipped with SharpZipLib's FastZip, optionally with a password, while several
 * paths are gathered into a CompressHeterogeneousInfos and packed by CompressionHelper. Both
 * archives live in a fresh temp folder that is deleted once the upload has finished or failed, and
 * the private MySubstringFilter applies the exclusion substrings to both.
 */
using ICSharpCode.SharpZipLib.Zip;
using QuickUploader.RuntimeWebApiModels;
using QuickUploader.WebApiAccessor.Base;
using QuickUploader.WebApiAccessor.Internals.Compression;
using QuickUploader.WebApiAccessor.Internals.Helper;
using QuickUploader.WebApiAccessor.Models;
using QuickUploader.WebApiAccessor.Properties;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QuickUploader.WebApiAccessor;

/// <summary>
/// Uebergeordneter Workflow-Manager auf der QuickUploader-Web-Service-Schnittstelle
/// </summary>
public sealed class HighLevelManager(ServerInformation si) : BaseManager(si)
{
	/// <summary>
	/// Laedt eine existenten Datei zum QuickUploader-Server
	/// </summary>
	public async Task<UploadResult> UploadFile(string filePath, string emailSubject, string eMailAdditionalRemarks, string[] receiverEMailAddresses
		, string languageCode, PasswordHandling? passwordHandling = null, bool allowBrowse = true, Func<UploadProgressInformation, Task> progressCallback = null
		, CancellationToken cancellationToken = default, string? finalPublicFileName = null, string? replyToEMailAddress = null, bool? allowShowUploadRemarksOnDownloadPage = null, bool? useRetry = null
		, FurtherUploadOptions? furtherOptions = null, int? validDurationDays = null, bool suppressNotificationEMail = false, string? uploadChannelName = null
		, string? versionLabel = null, string? releaseNotes = null, string? sourceCommitSha = null, string? uploadChannelTitle = null, string? uploadChannelDescription = null, UploadNotificationLinkMode notificationLinkMode = UploadNotificationLinkMode.Automatic)
	{
		// Collects the loose arguments into a HighLevelUploadFileInformation and hands off to the
		// overload below. A new upload option must be added here, in that information object and
		// in the copy to UploadInformation, or it never reaches the server call.
		return await UploadFile(new HighLevelUploadFileInformation
		{
			FilePath = filePath,
			EMailAdditionalRemarks = eMailAdditionalRemarks,
			EMailSubject = emailSubject,
			ReceiverEMailAddresses = receiverEMailAddresses,
			SuppressNotificationEMail = suppressNotificationEMail,
			LanguageCode = languageCode,
			PasswordHandling = passwordHandling,
			AllowBrowse = allowBrowse,
			FinalPublicFileName = finalPublicFileName,
			ReplyToEMailAddress = replyToEMailAddress,
			AllowShowUploadRemarksOnDownloadPage = allowShowUploadRemarksOnDownloadPage,
			ValidDurationDays = validDurationDays,
			UploadChannelName = uploadChannelName,
			UploadChannelTitle = uploadChannelTitle,
			UploadChannelDescription = uploadChannelDescription,
			NotificationLinkMode = notificationLinkMode,
			VersionLabel = versionLabel,
			ReleaseNotes = releaseNotes,
			SourceCommitSha = sourceCommitSha,
			UseRetry = useRetry,
			FurtherOptions = furtherOptions
		}, progressCallback, cancellationToken);
	}

	/// <summary>
	/// Hochladen einer externen Datei
	/// </summary>
	public async Task<UploadResult> UploadFile(HighLevelUploadFileInformation information, Func<UploadProgressInformation, Task> progressCallback = null, CancellationToken cancellationToken = default)
	{
		// The body runs inside DoCallExceptionWrappedAsync under the name
		// HighLevelManager.UploadFile. Folder and multi-path uploads also end here, so they pass
		// through this wrapper once more after their own wrapped call.
		return await DoCallExceptionWrappedAsync<UploadResult>(nameof(HighLevelManager) + "." + nameof(UploadFile)
			, async () =>
			{
				// A new UploadManager is built per call from the same server information, so
				// consecutive uploads on this manager share no upload object.
				var um = new UploadManager(Si);
				// Every field of the high-level information is copied one to one into
				// UploadInformation, and the progress callback and cancellation token are passed
				// straight through.
				return await um.Upload(new UploadInformation
				{
					EMailAdditionalRemarks = information.EMailAdditionalRemarks,
					EMailSubject = information.EMailSubject,
					ReceiverEMailAddresses = information.ReceiverEMailAddresses,
					SuppressNotificationEMail = information.SuppressNotificationEMail,
					FilePath = information.FilePath,
					LanguageCode = information.LanguageCode,
					PasswordHandling = information.PasswordHandling,
					AllowBrowse = information.AllowBrowse,
					AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
					ValidDurationDays = information.ValidDurationDays,
					UploadChannelName = information.UploadChannelName,
					UploadChannelTitle = information.UploadChannelTitle,
					UploadChannelDescription = information.UploadChannelDescription,
					NotificationLinkMode = information.NotificationLinkMode,
					VersionLabel = information.VersionLabel,
					ReleaseNotes = information.ReleaseNotes,
					SourceCommitSha = information.SourceCommitSha,
					FinalPublicFileName = information.FinalPublicFileName,
					ReplyToEMailAddress = information.ReplyToEMailAddress,
					UseRetry = information.UseRetry,
					FurtherOptions = information.FurtherOptions
				}, progressCallback, cancellationToken);
			});
	}

	/// <summary>
	/// Hochladen einer Verzeichnisses
	/// </summary>
	public async Task<UploadResult> UploadFolder(string folderPath, string[]? excludeSubStrings, string emailSubject
		, string emailRemarks, string[]? emailReceiverAddresses, string languageCode
		, PasswordHandling? pwHandling = null, bool allowBrowse = true, Func<UploadProgressInformation, Task> progressCallback = null, CancellationToken cancellationToken = default
		, string? finalPublicFileName = null, string? replyToEMailAddress = null
		, bool? allowShowUploadRemarksOnDownloadPage = null, bool? useRetry = null
		, FurtherUploadOptions? furtherOptions = null, int? validDurationDays = null, bool suppressNotificationEMail = false, string? uploadChannelName = null
		, string? versionLabel = null, string? releaseNotes = null, string? sourceCommitSha = null, string? uploadChannelTitle = null, string? uploadChannelDescription = null, UploadNotificationLinkMode notificationLinkMode = UploadNotificationLinkMode.Automatic)
	{
		// Only bundles the arguments into a HighLevelUploadFolderInformation; the overload below
		// validates, zips and uploads.
		return await UploadFolder(new HighLevelUploadFolderInformation
		{
			FolderPath = folderPath,
			ExcludeSubStrings = excludeSubStrings,
			EMailSubject = emailSubject,
			EMailAdditionalRemarks = emailRemarks,
			ReceiverEMailAddresses = emailReceiverAddresses,
			SuppressNotificationEMail = suppressNotificationEMail,
			LanguageCode = languageCode,
			PasswordHandling = pwHandling,
			AllowBrowse = allowBrowse,
			FinalPublicFileName = finalPublicFileName,
			ReplyToEMailAddress = replyToEMailAddress,
			AllowShowUploadRemarksOnDownloadPage = allowShowUploadRemarksOnDownloadPage,
			ValidDurationDays = validDurationDays,
			UploadChannelName = uploadChannelName,
			UploadChannelTitle = uploadChannelTitle,
			UploadChannelDescription = uploadChannelDescription,
			NotificationLinkMode = notificationLinkMode,
			VersionLabel = versionLabel,
			ReleaseNotes = releaseNotes,
			SourceCommitSha = sourceCommitSha,
			UseRetry = useRetry,
			FurtherOptions = furtherOptions
		}, progressCallback, cancellationToken);
	}

	/// <summary>
	/// Zips one folder into a temp file and uploads that file. Validation, temp-folder creation and
	/// cleanup all happen inside the wrapped call, so argument errors surface through the same
	/// wrapper as upload errors.
	/// </summary>
	public async Task<UploadResult> UploadFolder(HighLevelUploadFolderInformation information, Func<UploadProgressInformation, Task> progressCallback = null, CancellationToken cancellationToken = default)
	{
		return await DoCallExceptionWrappedAsync<UploadResult>(nameof(HighLevelManager) + "." + nameof(UploadFolder)
			, async () =>
			{
				// A null or empty path is rejected before any temp folder exists, so nothing needs
				// cleaning up yet.
				if (String.IsNullOrEmpty(information.FolderPath))
				{
					throw new ArgumentNullException(nameof(information.FolderPath));
				}

				// A GUID-named folder under the system temp path keeps concurrent uploads from
				// writing the same zip. It also lies outside the source folder, so FastZip never
				// packs its own output.
				var tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(tempFolderPath);
				// Trailing separators are trimmed first, because Path.GetFileName returns an empty
				// string for a path ending in a separator, and the zip would then be named just
				// .zip.
				var folderName = Path.GetFileName(information.FolderPath.TrimEnd(Path.DirectorySeparatorChar));
				// A folder named reports becomes reports.zip, while a folder already named
				// backup.zip keeps that name instead of becoming backup.zip.zip.
				var zipFileName = folderName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? folderName : folderName + ".zip";
				var zipFilePath = Path.Combine(tempFolderPath, zipFileName);
				// The upload is awaited inside this try, so the zip survives until UploadFile has
				// finished, and the finally removes it whether the upload returns or throws.
				try
				{
					// Password use without a password fails before compressing. Because this check
					// is already inside the try, the empty temp folder is still removed.
					if ((information.PasswordHandling?.Use ?? false) && String.IsNullOrEmpty(information.PasswordHandling.Password))
					{
						throw new ArgumentNullException(nameof(information.PasswordHandling.Password));
					}

					// Reports the Compressing stage at 0 percent if a callback is given. This
					// method reports nothing more before handing over to UploadFile.
					if (progressCallback != null)
					{
						await progressCallback(new UploadProgressInformation
						{
							Stage="Compressing", ProgressPercentage=0, ProgressText=Resources.ProgressCompressing
						});
					}
					FastZip fz;
					// The != true test covers both a missing PasswordHandling and Use set to
					// false, which gives an unencrypted archive. Otherwise FastZip writes the
					// entries with the given password.
					if (information.PasswordHandling?.Use != true)
					{
						fz = new FastZip();
					}
					else
					{
						fz = new FastZip
						{
							Password = information.PasswordHandling.Password
						};
					}
					// Recursion is on, and the substring filter decides for each file. The null
					// directory filter lets every subfolder be scanned. CreateZip runs
					// synchronously and is not given the cancellation token.
					fz.CreateZip(zipFilePath, information.FolderPath, recurse: true, new MySubstringFilter(information.ExcludeSubStrings), null);

					// The zip then goes through the normal file upload with all options carried
					// over, PasswordHandling included.
					return await UploadFile(new HighLevelUploadFileInformation
					{
						FilePath = zipFilePath,
						EMailSubject = information.EMailSubject,
						EMailAdditionalRemarks = information.EMailAdditionalRemarks,
						ReceiverEMailAddresses = information.ReceiverEMailAddresses,
						SuppressNotificationEMail = information.SuppressNotificationEMail,
						LanguageCode = information.LanguageCode,
						PasswordHandling = information.PasswordHandling,
						AllowBrowse = information.AllowBrowse,
						FinalPublicFileName = information.FinalPublicFileName,
						ReplyToEMailAddress = information.ReplyToEMailAddress,
						AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
						ValidDurationDays = information.ValidDurationDays,
						UploadChannelName = information.UploadChannelName,
						UploadChannelTitle = information.UploadChannelTitle,
						UploadChannelDescription = information.UploadChannelDescription,
						NotificationLinkMode = information.NotificationLinkMode,
						VersionLabel = information.VersionLabel,
						ReleaseNotes = information.ReleaseNotes,
						SourceCommitSha = information.SourceCommitSha,
						UseRetry = information.UseRetry,
						FurtherOptions = information.FurtherOptions
					}, progressCallback, cancellationToken);
				}
				finally
				{
					// The recursive delete removes the zip together with its folder, and the
					// Exists check keeps cleanup from throwing if the folder is already gone.
					if (Directory.Exists(tempFolderPath))
					{
						Directory.Delete(tempFolderPath, recursive: true);
					}
				}
			});
	}

	/// <summary>
	/// Fasst Dateien und Ordner eines bunten Allerleis unter einem
	/// paar Dateien zum Hochladen auf diesem QuickUploader-System zusammen
	/// </summary>
	/// <param name="fileOrFolderPaths">lokale Dateinamen</param>
	/// <param name="excludeSubStrings">auszuschliessende Teilstring ODER-verknuepft</param>
	/// <param name="pwHandling">optionaler Passwortschutz</param>
	/// <param name="validDurationDays">Anzahl der gueltigen Tage ab Upload-Zeitpunkt (Default=Serverkonfiguration holen)</param>
	/// <param name="uploadChannelName">Optionaler Kanalname (Ordner) fuer mehrere Upload-Kanaele</param>
	/// <param name="progressCallback">Methode, die ueber den Fortschritt informiert</param>
	public async Task<UploadResult> UploadFilesOrFolders(string[] fileOrFolderPaths, string[]? excludeSubStrings, string emailSubject
		, string emailRemarks, string[]? emailReceiverAddresses, string languageCode
		, PasswordHandling? pwHandling = null, bool allowBrowse = true, Func<UploadProgressInformation, Task> progressCallback = null, CancellationToken cancellationToken = default
		, string? finalPublicFileName = null, string? replyToEMailAddress = null
		, bool? allowShowUploadRemarksOnDownloadPage = null, bool? useRetry = null
		, FurtherUploadOptions? furtherOptions = null, int? validDurationDays = null, bool suppressNotificationEMail = false, string? uploadChannelName = null
		, string? versionLabel = null, string? releaseNotes = null, string? sourceCommitSha = null, string? uploadChannelTitle = null, string? uploadChannelDescription = null, UploadNotificationLinkMode notificationLinkMode = UploadNotificationLinkMode.Automatic)
	{
		// Only bundles the arguments into a HighLevelUploadFilesOrFoldersInformation for the core
		// overload.
		return await UploadFilesOrFolders(new HighLevelUploadFilesOrFoldersInformation
		{
			FileOrFolderPaths = fileOrFolderPaths,
			ExcludeSubStrings = excludeSubStrings,
			EMailSubject = emailSubject,
			EMailAdditionalRemarks = emailRemarks,
			ReceiverEMailAddresses = emailReceiverAddresses,
			SuppressNotificationEMail = suppressNotificationEMail,
			LanguageCode = languageCode,
			PasswordHandling = pwHandling,
			AllowBrowse = allowBrowse,
			FinalPublicFileName = finalPublicFileName,
			ReplyToEMailAddress = replyToEMailAddress,
			AllowShowUploadRemarksOnDownloadPage = allowShowUploadRemarksOnDownloadPage,
			ValidDurationDays = validDurationDays,
			UploadChannelName = uploadChannelName,
			UploadChannelTitle = uploadChannelTitle,
			UploadChannelDescription = uploadChannelDescription,
			NotificationLinkMode = notificationLinkMode,
			VersionLabel = versionLabel,
			ReleaseNotes = releaseNotes,
			SourceCommitSha = sourceCommitSha,
			UseRetry = useRetry,
			FurtherOptions = furtherOptions
		}, progressCallback, cancellationToken);
	}

	/// <summary>
	/// The web server's calls (backup export, server log files): the public file name is
	/// <paramref name="customFileName"/>, made a valid file name when <paramref name="cleanFileNamesNeeded"/> is set, and
	/// replies go to <paramref name="projectInformationFilesSenderEMail"/>.
	/// </summary>
	public async Task<UploadResult> UploadFilesOrFolders(string[] fileOrFolderPaths, string[]? excludeSubStrings, string emailSubject
		, string emailRemarks, string[]? emailReceiverAddresses, string languageCode
		, PasswordHandling? passwordHandling, bool cleanFileNamesNeeded, Func<UploadProgressInformation, Task> progressDelegate, CancellationToken cancellationToken
		, string? customFileName, string? projectInformationFilesSenderEMail)
	{
		// Splitting on the invalid characters and joining with an underscore replaces each of
		// them. For example, a/b becomes a_b, and a//b becomes a__b, because the empty piece
		// between the slashes is kept.
		if (cleanFileNamesNeeded && customFileName != null)
		{
			customFileName = string.Join("_", customFileName.Split(Path.GetInvalidFileNameChars()));
		}
		// Only the given arguments are forwarded. allowBrowse, the notification link mode, retry
		// and the remaining options fall back to the defaults of the bundling overload.
		return await UploadFilesOrFolders(fileOrFolderPaths, excludeSubStrings, emailSubject, emailRemarks, emailReceiverAddresses, languageCode
			, pwHandling: passwordHandling, progressCallback: progressDelegate, cancellationToken: cancellationToken
			, finalPublicFileName: customFileName, replyToEMailAddress: projectInformationFilesSenderEMail);
	}

	/// <summary>
	/// The report designer's call: files and folders are uploaded together, the notification link
	/// points to the upload itself when <paramref name="uploadNotificationLinkPointsToFileOrFolder"/> is set,
	/// and replies (error reports) go to <paramref name="errorReceiverAddresss"/>.
	/// </summary>
	public async Task<UploadResult> UploadFilesOrFolders(string[] filePaths, string[] folderPaths, string subject, string description
		, string[] emailNotificationReceiverAddresses, string language, PasswordHandling passwordHandling, bool uploadNotificationLinkPointsToFileOrFolder
		, Func<UploadProgressInformation, Task> progressCallback, string renameUploadContainerAfterUploadTo, string errorReceiverAddresss)
	{
		// Null arrays count as empty, and files come before folders in the combined list. No
		// exclusion substrings and the default cancellation token are used. With one path in total
		// the core overload uploads it directly, and with none it throws.
		return await UploadFilesOrFolders([.. filePaths ?? [], .. folderPaths ?? []], null, subject, description, emailNotificationReceiverAddresses, language
			, pwHandling: passwordHandling, progressCallback: progressCallback, finalPublicFileName: renameUploadContainerAfterUploadTo, replyToEMailAddress: errorReceiverAddresss
			, notificationLinkMode: uploadNotificationLinkPointsToFileOrFolder ? UploadNotificationLinkMode.Upload : UploadNotificationLinkMode.Automatic);
	}

	/// <summary>
	/// Core of the multi-path upload: validates the path list and routes a single path to the
	/// folder or file upload. Otherwise it gathers all paths into one temp archive named data.zip
	/// and uploads that.
	/// </summary>
	public async Task<UploadResult> UploadFilesOrFolders(HighLevelUploadFilesOrFoldersInformation information, Func<UploadProgressInformation, Task> progressCallback = null, CancellationToken cancellationToken = default)
	{
		return await DoCallExceptionWrappedAsync<UploadResult>(nameof(HighLevelManager) + "." + nameof(UploadFilesOrFolders)
			, async () =>
			{
				if(information.FileOrFolderPaths == null)
				{
					throw new ArgumentNullException(nameof(information.FileOrFolderPaths));
				}
				if(information.FileOrFolderPaths.Length == 0)
				{
					throw new ArgumentException(Resources.ErrorNoFilesOrFolderSpecified, nameof(information.FileOrFolderPaths));
				}
				// A single path is not wrapped in an extra archive. A directory is zipped by
				// UploadFolder under its own name, and anything else goes to UploadFile as is,
				// with no existence check here.
				if(information.FileOrFolderPaths.Length == 1)
				{
					var fofPath = information.FileOrFolderPaths[0];
					if(Directory.Exists(fofPath))
					{
						return await UploadFolder(new HighLevelUploadFolderInformation
						{
							FolderPath = fofPath,
							ExcludeSubStrings = information.ExcludeSubStrings,
							EMailSubject = information.EMailSubject,
							EMailAdditionalRemarks = information.EMailAdditionalRemarks,
							ReceiverEMailAddresses = information.ReceiverEMailAddresses,
							SuppressNotificationEMail = information.SuppressNotificationEMail,
							LanguageCode = information.LanguageCode,
							PasswordHandling = information.PasswordHandling,
							AllowBrowse = information.AllowBrowse,
							FinalPublicFileName = information.FinalPublicFileName,
							ReplyToEMailAddress = information.ReplyToEMailAddress,
							AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
							ValidDurationDays = information.ValidDurationDays,
							UploadChannelName = information.UploadChannelName,
							UploadChannelTitle = information.UploadChannelTitle,
							UploadChannelDescription = information.UploadChannelDescription,
							NotificationLinkMode = information.NotificationLinkMode,
							VersionLabel = information.VersionLabel,
							ReleaseNotes = information.ReleaseNotes,
							SourceCommitSha = information.SourceCommitSha,
							UseRetry = information.UseRetry,
							FurtherOptions = information.FurtherOptions
						}, progressCallback, cancellationToken);
					}

					return await UploadFile(new HighLevelUploadFileInformation
					{
						FilePath = fofPath,
						EMailSubject = information.EMailSubject,
						EMailAdditionalRemarks = information.EMailAdditionalRemarks,
						ReceiverEMailAddresses = information.ReceiverEMailAddresses,
						SuppressNotificationEMail = information.SuppressNotificationEMail,
						LanguageCode = information.LanguageCode,
						PasswordHandling = information.PasswordHandling,
						AllowBrowse = information.AllowBrowse,
						FinalPublicFileName = information.FinalPublicFileName,
						ReplyToEMailAddress = information.ReplyToEMailAddress,
						AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
						ValidDurationDays = information.ValidDurationDays,
						UploadChannelName = information.UploadChannelName,
						UploadChannelTitle = information.UploadChannelTitle,
						UploadChannelDescription = information.UploadChannelDescription,
						NotificationLinkMode = information.NotificationLinkMode,
						VersionLabel = information.VersionLabel,
						ReleaseNotes = information.ReleaseNotes,
						SourceCommitSha = information.SourceCommitSha,
						UseRetry = information.UseRetry,
						FurtherOptions = information.FurtherOptions
					}, progressCallback, cancellationToken);
				}

				// Same temp-folder pattern as UploadFolder. The fixed name data.zip cannot collide
				// because each call gets its own GUID folder.
				var tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(tempFolderPath);
				var zipFilePath = Path.Combine(tempFolderPath, "data.zip");
				try
				{
					var infos = new CompressHeterogeneousInfos
					{
						Level = 0
					};
					int addIndex = 0;
					foreach(var fileOrFolderPath in information.FileOrFolderPaths)
					{
						// Cancellation is checked before each path is added, so a cancel stops the
						// collection between paths.
						cancellationToken.ThrowIfCancellationRequested();
						addIndex++;
						// The percentage counts added paths and is truncated to an int. With 3
						// paths the first reports 33, the second 66 and the third 100, each before
						// that path is actually added.
						var done = (int)(((double)addIndex)/information.FileOrFolderPaths.Length*100);
						if(progressCallback != null)
						{
							await progressCallback(new UploadProgressInformation
							{
								Stage="Compressing", ProgressPercentage=done, ProgressText=String.Format(Resources.ProgressAddPath, fileOrFolderPath)
							});
						}
						// Anything that is not an existing directory is added as a file. The
						// exclusion filter only applies to folder contents, not to paths listed
						// directly.
						if(Directory.Exists(fileOrFolderPath))
						{
							infos.AddFolder(fileOrFolderPath, new MySubstringFilter(information.ExcludeSubStrings), null, DeepMode.Deep, PathSaveMode.Relative);
						}
						else
						{
							infos.AddFile(fileOrFolderPath);
						}
					}

					// The percentage restarts at 0 for the packing step itself, which reports no
					// intermediate values here.
					if(progressCallback != null)
					{
						await progressCallback(new UploadProgressInformation
						{
							Stage="Compressing", ProgressPercentage=0, ProgressText=Resources.ProgressCompressing
						});
					}
					// Packing writes the archive synchronously and is handed the cancellation
					// token.
					CompressionHelper.CompressHeterogeneousToFile(infos, cancellationToken, zipFilePath);
					if(progressCallback != null)
					{
						await progressCallback(new UploadProgressInformation
						{
							Stage="Compressing", ProgressPercentage=0, ProgressText=Resources.ProgressFinishedCompressing
						});
					}

					// As in UploadFolder, the upload is awaited inside the try, so the temp
					// archive is deleted only afterwards.
					return await UploadFile(new HighLevelUploadFileInformation
					{
						FilePath = zipFilePath,
						EMailSubject = information.EMailSubject,
						EMailAdditionalRemarks = information.EMailAdditionalRemarks,
						ReceiverEMailAddresses = information.ReceiverEMailAddresses,
						SuppressNotificationEMail = information.SuppressNotificationEMail,
						LanguageCode = information.LanguageCode,
						PasswordHandling = information.PasswordHandling,
						AllowBrowse = information.AllowBrowse,
						FinalPublicFileName = information.FinalPublicFileName,
						ReplyToEMailAddress = information.ReplyToEMailAddress,
						AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
						ValidDurationDays = information.ValidDurationDays,
						UploadChannelName = information.UploadChannelName,
						UploadChannelTitle = information.UploadChannelTitle,
						UploadChannelDescription = information.UploadChannelDescription,
						NotificationLinkMode = information.NotificationLinkMode,
						VersionLabel = information.VersionLabel,
						ReleaseNotes = information.ReleaseNotes,
						SourceCommitSha = information.SourceCommitSha,
						UseRetry = information.UseRetry,
						FurtherOptions = information.FurtherOptions
					}, progressCallback, cancellationToken);
				}
				finally
				{
					if(Directory.Exists(tempFolderPath))
					{
						Directory.Delete(tempFolderPath, recursive: true);
					}
				}
			});
	}

	/// <summary>
	/// Scan filter used by both zip routes: IsMatch returning true keeps a file, and false drops
	/// it.
	/// </summary>
	private sealed class MySubstringFilter(string[]? excludeSubStrings) : ICSharpCode.SharpZipLib.Core.IScanFilter
	{
		public bool IsMatch(string name)
		{
			// The pattern is true for both a null and an empty array, so without exclusions every
			// file is kept.
			if(excludeSubStrings is not { Length: > 0 })
			{
				return true;
			}
			// Otherwise a file is kept only when SubstringEtAlMatcher finds no match of its name
			// against the exclusion list.
			return !SubstringEtAlMatcher.IsMatch(name, excludeSubStrings);
		}
	}
}
