/*
 * Tracks files written for test case revision assets and deletes them on Dispose unless Commit
 * came first. Delete failures are logged, and after every path is tried they are thrown together.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using Path = System.IO.Path;

sealed class TestCaseVersionRestoredFiles : IDisposable
{
	readonly List<string> files = new List<string>();

	bool committed;

	internal void Write(string path, byte[] bytes)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path)!);

		// CreateNew fails if the file exists, so no existing file is ever overwritten or later
		// deleted.
		using var stream = new FileStream(
			path,
			FileMode.CreateNew,
			FileAccess.Write,
			FileShare.None
		);

		// The path is recorded before the bytes are written, so a failed write is still rolled
		// back.
		files.Add(path);

		stream.Write(bytes);
	}

	internal void Commit()
	{
		committed = true;
	}

	public void Dispose()
	{
		if (committed)
		{
			return;
		}

		List<Exception>? failures = null;

		foreach (var path in files)
		{
			try
			{
				File.Delete(path);
			}
			catch (Exception exception)
			{
				LogCentral.Current.Warn(exception, "Test case revision asset rollback failed.");

				(failures ??= new List<Exception>()).Add(exception);
			}
		}

		if (failures != null)
		{
			throw new AggregateException("Test case revision asset rollback failed.", failures);
		}
	}
}
