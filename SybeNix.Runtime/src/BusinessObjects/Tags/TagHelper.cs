/*
 * Reads and writes the tags of an ITaggable in the Tags table, keyed by the owner's ID and Type
 * and run through the owner's project DataQuerier. Writing always deletes all existing rows for
 * the owner and then inserts the new set, so each write replaces the tags and never merges them. A
 * raw tag string is split, trimmed, deduplicated and sorted before it is stored. CopyTags reads
 * the tags of one object and writes them to another by the same path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Tags
{
    public static class TagHelper
    {
        public static TagCollection GetAllTags(ITaggable taggable)
        {
            // The rows come back ordered by tag, so the returned collection is sorted.
            string query = @"SELECT [Tag]
							FROM [Tags]
							WHERE [OwningID]=@ID AND [OwningType]=@Type
							ORDER BY [Tag]";

            var parameters
                = taggable.Project.DataQuerier.CreateParameterCollection(
                    taggable.Project.DataQuerier.CreateParameter("@ID", taggable.ID),
                    taggable.Project.DataQuerier.CreateParameter("@Type", taggable.Type)
                );

            return new TagCollection(
                DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                    taggable.Project.DataQuerier.ExecuteTable(
                        query,
                        parameters,
                        new DataCacheInformation("Tags")
                    )
                )
            );
        }

        /// <summary>
        /// Replaces whatever tags copyTo had, and the source tags are written as read, without
        /// splitting them again.
        /// </summary>
        public static void CopyTags(ITaggable copyFrom, ITaggable copyTo)
        {
            TagCollection tags = GetAllTags(copyFrom);
            SetTags(tags, copyTo);
        }

        private static IEnumerable<string> splitTags(string rawTags)
        {
            // Null, empty or whitespace-only input gives no tags, which SetTags then treats as
            // clearing them.
            if (string.IsNullOrEmpty(rawTags) || rawTags.Trim().Length <= 0)
            {
                return new string[0];
            }

            // Commas, semicolons and spaces all separate tags, so a tag cannot contain a space.
            // For example "beta, alpha;beta" splits into "beta", "alpha", "beta".
            string[] temp = rawTags.Split(new[] { ',', ';', ' ' },
                StringSplitOptions.RemoveEmptyEntries);

            // Deduplication uses the default case-sensitive comparer, so "Tag" and "tag" are both
            // kept. The example above becomes {beta, alpha}.
            var hs = new HashSet<string>();
            foreach (string s in temp)
            {
                string currentTag = s.Trim();
                if (currentTag.Length > 0)
                {
                    hs.Add(currentTag);
                }
            }

            List<string> l = hs.ToList();
            // The set has no order, so sorting gives a stable result: the example ends up as
            // alpha, beta.
            l.Sort();

            return l.ToArray();
        }

        private static void DeleteTags(ITaggable taggable)
        {
            string query = @"DELETE
				FROM [Tags]
				WHERE [OwningID]=@ID AND [OwningType]=@Type";

            var parameters
                = taggable.Project.DataQuerier.CreateParameterCollection(
                    taggable.Project.DataQuerier.CreateParameter("@ID", taggable.ID),
                    taggable.Project.DataQuerier.CreateParameter("@Type", taggable.Type)
                );

            taggable.Project.DataQuerier.ExecuteNonQuery(
                query,
                parameters,
                new DataCacheInformation("Tags")
            );
        }

        public static void SetTags(string rawTags, ITaggable taggable)
        {
            SetTags(new TagCollection(splitTags(rawTags)), taggable);
        }

        /// <summary>
        /// Deletes first, so an empty collection just removes every tag of the owner.
        /// </summary>
        private static void SetTags(TagCollection tags, ITaggable taggable)
        {
            DeleteTags(taggable);

            if (tags.Count <= 0)
            {
                return;
            }

            using (var updater = taggable.Project.DataQuerier.CreateUpdater())
            {
                // Opens the table with at most one row, which gives the updater the table layout
                // for the new rows it adds.
                updater.Open(new DataCacheInformation("Tags"), "SELECT TOP 1 * FROM [Tags]");
                foreach (string s in tags)
                {
                    DataRow r = updater.AddNewRow();
                    r["OwningID"] = DBHelper.WriteField(taggable.ID);
                    r["OwningType"] = DBHelper.WriteField(taggable.Type);
                    r["Tag"] = DBHelper.WriteField(s);
                }

                // Writes every row added in the loop in one update; rows are added only when there
                // is at least one tag.
                updater.Update(Ralvenor.VoyagerLibrary.Data.Common.IdentityControl.IdentityInsertOff);
            }
        }
    }
}
