/*
 * Reads, replaces and searches the tags that the Tags table attaches to an owner, which is
 * identified by its ID and Type. SetTags deletes all of an owner's existing rows before it inserts
 * the new set, so writes replace tags rather than merge them. CopyTags builds on this: it reads
 * the source's tags with GetAllTags and writes them to the target. FindTestCaseIdsWithTags works
 * the other way round, scanning tag rows for batches of test case IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Tags;

public static class TagHelper
{
	/// <summary>
	/// Returns the owner's tags sorted by the database; the ID and Type are passed as parameters,
	/// so only that owner's rows come back.
	/// </summary>
	public static TagCollection GetAllTags(ITaggable taggable)
	{
		var tags =
			taggable.Project.DataQuerier.ExecuteTable(
				@"SELECT [Tag]
							FROM [Tags]
							WHERE [OwningID]=@ID AND [OwningType]=@Type
							ORDER BY [Tag]",
				taggable.Project.DataQuerier.CreateParameterCollection(
					taggable.Project.DataQuerier.CreateParameter("@ID", taggable.ID),
					taggable.Project.DataQuerier.CreateParameter("@Type", taggable.Type)),
				new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("Tags"));

		return new TagCollection(DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(tags));
	}

	public static IReadOnlySet<int> FindTestCaseIdsWithTag(Project project, IEnumerable<int> testCaseIds, string tag)
	{
		return FindTestCaseIdsWithTags(project, testCaseIds, [tag]);
	}

	/// <summary>
	/// Skips IDs of zero or below and duplicate IDs, then queries in batches of at most 500 IDs;
	/// tag names match case-insensitively. With requireAll, an ID is kept only if its rows cover
	/// every wanted tag: for wanted {smoke, UI} and rows smoke and ui, there are two distinct
	/// matches, equal to the wanted count, so the ID is kept.
	/// </summary>
	public static IReadOnlySet<int> FindTestCaseIdsWithTags(Project project, IEnumerable<int> testCaseIds, IReadOnlyCollection<string> tags, bool requireAll = false)
	{
		var wantedTags = tags.ToHashSet(StringComparer.OrdinalIgnoreCase);
		var matches = new HashSet<int>();

		foreach( var chunk in testCaseIds.Where(id => id > 0).Distinct().Chunk(500) )
		{
			var rows =
				project.DataQuerier.ExecuteTable(
					"SELECT [OwningID],[Tag] FROM [Tags] WHERE [OwningType]='TestCases' AND [OwningID] IN ("
					+ string.Join(",", chunk) + ")");

			// A null result for one batch is skipped, and the remaining batches still run.
			if( rows == null )
				continue;

			var matching =
				rows
					.AsEnumerable()
					.Where(row => wantedTags.Contains(row.Field<string>("Tag") ?? ""));

			if( requireAll )
			{
				matches.UnionWith(
					matching
						.GroupBy(row => Convert.ToInt32(row["OwningID"]))
						.Where(group => group.Select(row => row.Field<string>("Tag")).Distinct(StringComparer.OrdinalIgnoreCase).Count() == wantedTags.Count)
						.Select(group => group.Key));
			}
			else
			{
				matches.UnionWith(
					matching
						.Select(row => Convert.ToInt32(row["OwningID"])));
			}
		}

		return matches;
	}

	/// <summary>
	/// The target's previous tags are removed first, so it ends up with exactly the source's tags.
	/// </summary>
	public static void CopyTags(ITaggable copyFrom, ITaggable copyTo)
	{
		var tags = GetAllTags(copyFrom);

		SetTags(tags, copyTo);
	}

	private static IEnumerable<string> splitTags(string rawTags)
	{
		// Example: "b, a;b" splits into b, a, b, is deduplicated case-sensitively and is sorted to
		// a, b; null or blank input gives no tags.
		if( string.IsNullOrEmpty(rawTags) || rawTags.Trim().Length <= 0 )
			return Array.Empty<string>();

		var parts =
			rawTags
				.Split([',', ';', ' '], StringSplitOptions.RemoveEmptyEntries);

		var distinctTags = new HashSet<string>();
		foreach( var part in parts )
		{
			var tag = part.Trim();
			if( tag.Length > 0 )
				distinctTags.Add(tag);
		}

		var ret = distinctTags.ToList();
		ret.Sort();
		return ret.ToArray();
	}

	private static void DeleteTags(ITaggable taggable)
	{
		taggable.Project.DataQuerier.ExecuteNonQuery(
			@"DELETE
				FROM [Tags]
				WHERE [OwningID]=@ID AND [OwningType]=@Type",
			taggable.Project.DataQuerier.CreateParameterCollection(
				taggable.Project.DataQuerier.CreateParameter("@ID", taggable.ID),
				taggable.Project.DataQuerier.CreateParameter("@Type", taggable.Type)),
			new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("Tags"));
	}

	public static void SetTags(string rawTags, ITaggable taggable)
	{
		SetTags(new TagCollection(splitTags(rawTags)), taggable);
	}

	/// <summary>
	/// An empty collection only clears the owner's tags. The scope returned by Track may be null,
	/// and it is completed only after the delete and inserts finish, so an exception skips
	/// Complete.
	/// </summary>
	private static void SetTags(TagCollection tags, ITaggable taggable)
	{
		using( var taggableVersionScope = TestCaseVersionService.Track(taggable.Project, taggable.Type, taggable.ID) )
		{

			// delete the old tags
			DeleteTags(taggable);

			// now re-assign tags
			if( tags.Count > 0 )
			{
				using( var updater = taggable.Project.DataQuerier.CreateUpdater() )
				{
					updater.Open(
						new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("Tags"),
						"SELECT TOP 1 * FROM [Tags]");

					foreach( string tag in tags )
					{
						var newRow = updater.AddNewRow();

						newRow["OwningID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(taggable.ID);
						newRow["OwningType"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(taggable.Type);
						newRow["Tag"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(tag);
					}

					updater.Update(Ralvenor.VoyagerLibrary.Core.Data.Common.IdentityControl.IgnoreRows);
				}
			}

			taggableVersionScope?.Complete();
		}
	}
}
