/*
 * Decides whether to announce an offered version by comparing it with the highest version the user
 * declined in the same major.minor release line, and records such refusals. All settings go
 * through caller-supplied restore and save delegates keyed by strings. Each release line has its
 * own key for the declined version, an index key lists the known lines, and one legacy key is also
 * honoured. Regular update checks export the stored refusals as a request value, while accepted
 * downloads send the accepted version instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Main.Updating.Program;

internal static class UpdateNotificationPolicy {
	private const string LegacyKey = "updateNotifyIfGreaterThan";
	private const string LinesKey = "updateNotifyIfGreaterThan.releaseLines";
	private const int MaxLines = 64;
	private const int MaxIndexLength = 4096;

	/// <summary>
	/// An unparseable offer returns false even when forceDialog is set. For example, if 2.3.5 was
	/// declined, offering 2.3.6 notifies and offering 2.3.5 does not.
	/// </summary>
	public static bool ShouldNotify(string offeredVersion, Func<string, string> restore, bool forceDialog = false) {
		var offered = ParseVersion(offeredVersion);
		if (offered == null)
			return false;
		if (forceDialog)
			return true;

		var knownLine = ReadKnownLines(restore).Any(line => SameLine(offered, line));
		var declined = knownLine ? ReadDeclinedVersion(offered, restore) : null;
		return declined == null || offered > declined;
	}

	public static void RememberRefusal(string offeredVersion, Func<string, string> restore, Action<string, string> save) {
		var offered = ParseVersion(offeredVersion);
		if (offered == null)
			return;

		var declined = ReadDeclinedVersion(offered, restore);
		// Stores the higher of the stored and offered versions, so declining 2.3.5 after 2.3.7
		// keeps 2.3.7.
		save(GetLineKey(offered), (declined != null && declined > offered ? declined : offered).ToString());

		var lines = ReadKnownLines(restore);
		// Moving the line to the end lets TakeLast keep the 64 most recently refused lines.
		lines.RemoveAll(line => SameLine(offered, line));
		lines.Add(offered);
		save(LinesKey, string.Join(";", lines.TakeLast(MaxLines).Select(GetReleaseLine)));
	}

	public static KeyValuePair<string, string>[] CreateRequestValues(
		Func<string, string> restore,
		UpdateCheckRequestKind requestKind,
		string acceptedVersion = null
	) {
		switch (requestKind) {
		case UpdateCheckRequestKind.AcceptedDownload: {
			var accepted = ParseVersion(acceptedVersion) ?? throw new ArgumentException(null, nameof(acceptedVersion));
			return [
				new KeyValuePair<string, string>("update-accepted-version", accepted.ToString())
			];
		}

		case UpdateCheckRequestKind.Regular: {
			var declined = ExportDeclinedVersions(restore);
			return declined.Length == 0
				? []
				: [
					new KeyValuePair<string, string>("update-declined-versions", declined)
				];
			}

		default:
			return [];
		}
	}

	public static string ExportDeclinedVersions(Func<string, string> restore) {
		return string.Join(
			";",
			ReadKnownLines(restore)
				.Select(line => ReadDeclinedVersion(line, restore))
				.Where(version => version != null)
				.OrderBy(version => version!.Major)
				.ThenBy(version => version!.Minor)
				.Select(version => version!.ToString()));
	}

	private static List<Version> ReadKnownLines(Func<string, string> restore) {
		var result = new List<Version>();
		var rawLines = restore(LinesKey);
		// An index longer than 4096 characters is ignored. Splitting into at most 65 parts and
		// taking 64 drops the unsplit remainder.
		if (!string.IsNullOrEmpty(rawLines) && rawLines.Length <= MaxIndexLength) {
			foreach (var value in rawLines.Split(';', MaxLines + 1).Take(MaxLines)) {
				var version = ParseVersion(value);
				if (version != null && !result.Any(line => SameLine(version, line)))
					result.Add(version);
			}
		}

		// The legacy single value counts as a known line, so older stored refusals still suppress
		// notices.
		var legacy = ParseVersion(restore(LegacyKey));
		if (legacy != null && !result.Any(line => SameLine(legacy, line)))
			result.Add(legacy);
		return result.TakeLast(MaxLines).ToList();
	}

	private static string GetReleaseLine(Version version) {
		return $"{version.Major}.{version.Minor}";
	}

	private static Version ReadDeclinedVersion(Version offered, Func<string, string> restore) {
		var declined = ParseVersion(restore(GetLineKey(offered)));
		// A stored value from another release line is discarded.
		if (!SameLine(offered, declined))
			declined = null;

		var legacy = ParseVersion(restore(LegacyKey));
		if (SameLine(offered, legacy) && (declined == null || legacy > declined))
			declined = legacy;
		return declined;
	}

	private static bool SameLine(Version offered, Version? declined) {
		return declined != null && offered.Major == declined.Major && offered.Minor == declined.Minor;
	}

	private static string GetLineKey(Version version) {
		return $"{LegacyKey}.{version.Major}.{version.Minor}";
	}

	private static Version? ParseVersion(string? value) {
		// The MaxLines constant doubles as the maximum length of the input text.
		if (string.IsNullOrWhiteSpace(value) || value.Length > MaxLines)
			return null;
		value = value.Trim();
		// Version.TryParse needs at least two parts, so "2" becomes "2.0".
		if (!value.Contains('.'))
			value += ".0";
		return Version.TryParse(value, out var version)
			? new Version(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision))
			: null;
	}
}
