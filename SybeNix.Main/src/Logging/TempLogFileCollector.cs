/*
 * Gathers diagnostic material into one compression package for error reports. Each instance
 * creates its own uniquely named folder under the temp directory when it is constructed. Collect
 * copies the current log and profiling files into that folder, adds exported event viewer entries
 * and crash dumps, and bundles all these files with an environment text and, if an exception is
 * given, its trace. Disposing or finalizing deletes the folder, and only the first call does so.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.RuntimeBase.Code.Collections;


namespace SybeNix.Main.Logging;


public sealed class TempLogFileCollector : IDisposable
{
	public CompressHeterogeneousInfos Collect(Exception exception)
	{
		// DistinctBy on the full path stops a file listed twice from being copied twice. Copies
		// are stored under their bare file name and overwrite any existing copy of the same name.
		foreach (FileInfo logFilePath  in _logFilePaths.DistinctBy(l => l.FullName))
		{
			FileInfo tempLogFileInfo = _tempFolderPath.CombineFile(logFilePath.Name);
			logFilePath.CopyTo(tempLogFileInfo, true);
			_tempLogFilePaths.Add(tempLogFileInfo.FullName);
		}

		IEnumerable<string> eventViewerFiles  = EventViewerExporter.ExportToFolder(_tempFolderPath);
		_tempLogFilePaths.AddRange(eventViewerFiles);

		IEnumerable<string> crashDumpFiles = CrashDumpExporter.ExportToFolder(_tempFolderPath);
		_tempLogFilePaths.AddRange(crashDumpFiles);

		CompressHeterogeneousInfos compressHeterogeneousInfos = new();
		compressHeterogeneousInfos.AddFiles(_tempLogFilePaths.ToArray());
		// The environment summary is added as in-memory text under a fixed entry name rather than
		// as a copied file.
		compressHeterogeneousInfos.AddString((LoggingInformation.All + Environment.NewLine + additionalEnvironmentInfos).Trim(), "system-environment.txt");
		if (exception != null)
		{
			compressHeterogeneousInfos.AddString(Logger.MakeTraceMessage(exception), "error-message.txt");
		}

		return compressHeterogeneousInfos;
	}

	public string additionalEnvironmentInfos
	{
		get
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine($"Logging active: {LogFileManager.IsLoggingActivated}");
			sb.Append($"Profiling active: {LogFileManager.IsProfilingActivated}");

			return sb.ToString();
		}
	}

	/// <summary>
	/// A new GUID in "n" format (32 hex digits, no hyphens) gives every collector its own folder,
	/// so collectors running at the same time never share files.
	/// </summary>
	private readonly DirectoryInfo _tempFolderPath
		= new DirectoryInfo(ZetaShortPaths.ZspPathHelper.GetTempDirectoryPath()).CombineDirectory($"zp-temp-logfiles-{Guid.NewGuid():n}").CheckCreate();

	private readonly StringCollection _tempLogFilePaths = new();

	private readonly FileInfo[] _logFilePaths = LogFileManager.GetLogAndProfilingFilesPaths();

	private bool _disposedValue;

	private void Dispose()
	{
		if (!_disposedValue)
		{
			_tempFolderPath.SafeDelete();
			_disposedValue = true;
		}
	}

	/// <summary>
	/// The finalizer cleans up collectors that were never disposed; the _disposedValue flag turns
	/// any later call into a no-op.
	/// </summary>
	~TempLogFileCollector()
	{
		Dispose();
	}

	/// <summary>
	/// Because this is an explicit implementation, callers must cast to IDisposable or use a using
	/// statement to release the temp folder.
	/// </summary>
	void IDisposable.Dispose()
	{
		Dispose();
		GC.SuppressFinalize(this);
	}
}
