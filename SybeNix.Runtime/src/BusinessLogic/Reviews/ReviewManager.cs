/*
 * Reads review history rows for a project and finds the objects a given user has to act on in
 * review. History lookups run parameterised queries against ReviewHistory and turn the rows into
 * ReviewItem objects through the base manager's loaders. The to-review methods loop over
 * reviewable table names, either the one passed in or all names found by ReviewTypeHelper. For
 * each table they build one SQL text with buildSqlForName and then either load each matching row
 * as a reviewable object or only count the rows. When review is turned off in the project
 * settings, both return an empty result without querying.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    public class ReviewManager : DBObjectsManagerBase
    {
        public ReviewManager(Project project) : base(project)
        {

        }

        public ReviewItem GetReviewItemByID(int id)
        {
            return LoadObjectFromRow<ReviewItem>(GetReviewItemByIDCore(id));
        }

        internal System.Data.DataRow GetReviewItemByIDCore(int id)
        {
            // The DataCacheInformation tags the cached result with the ReviewHistory table.
            return Project.DataQuerier.ExecuteRow("SELECT *\r\n" +
                        "\t\t\t\t\t\tFROM [ReviewHistory]\r\n" +
                        "\t\t\t\t\t\tWHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("ReviewHistory"));
        }

        public ReviewItemCollection GetReviewItems(IReviewable reviewable)
        {
            // Rows are ordered by descending ID, so the newest history entry comes first in the
            // collection.
            return new ReviewItemCollection(LoadArrayFromTable<ReviewItem>(Project.DataQuerier.ExecuteTable(
                "SELECT *\r\n" +
                        "\t\t\t\t\t\t\tFROM [ReviewHistory]\r\n" +
                        "\t\t\t\t\t\t\tWHERE [ObjectID] = @ID\r\n" +
                        "\t\t\t\t\t\t\tAND [ObjectType] = @Type\r\n" +
                        "\t\t\t\t\t\t\tORDER BY [ID] DESC",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", reviewable.ReviewItemID),
                    Project.DataQuerier.CreateParameter("@Type", reviewable.ReviewItemTableName)),
                new DataCacheInformation("ReviewHistory"))));
        }

        public IEnumerable<IReviewable> GetItemsToReviewForUser(User user, string tableName = null)
        {
            if (Project.Settings.ReviewSettings.EnableReview == false)
            {
                return new List<IReviewable>();
            }

            var result = new List<IReviewable>();
            var names = new List<string>();
            // A null or empty tableName means every reviewable table; otherwise only that one
            // table is queried.
            if (string.IsNullOrEmpty(tableName))
            {
                names.AddRange(ReviewTypeHelper.ReviewableTableNames);
            }
            else
            {
                names.Add(tableName);
            }

            foreach (var name in names)
            {
                // The cache information lists the three tables the query reads: memberships,
                // history and the object table itself.
                var ownerTable = Project.DataQuerier.ExecuteTable(buildSqlForName(user, name),
                    new DataCacheInformation("UserMemberships", "ReviewHistory", name));
                if (ownerTable != null)
                {
                    foreach (System.Data.DataRow row in ownerTable.Rows)
                    {
                        int id = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ID"]);
                        // LoadDynamicDBObject resolves each row's ID back into an object of that
                        // table's type, with one load per row.
                        var newItem = (IReviewable)Project.LoadDynamicDBObject(id, name, false);
                        result.Add(newItem);
                    }
                }
            }

            return result;
        }
        
        public int CountItemsToReviewForUser(User user, string tableName = null)
        {
            if (Project.Settings.ReviewSettings.EnableReview == false)
            {
                return 0;
            }

            int result = 0;
            var names = new List<string>();
            if (string.IsNullOrEmpty(tableName))
            {
                names.AddRange(ReviewTypeHelper.ReviewableTableNames);
            }
            else
            {
                names.Add(tableName);
            }

            foreach (var name in names)
            {
                var ownerTable = Project.DataQuerier.ExecuteTable(buildSqlForName(user, name),
                    new DataCacheInformation("UserMemberships", "ReviewHistory", name));
                if (ownerTable != null)
                {
                    // Counts the same rows GetItemsToReviewForUser would load, without building
                    // any objects.
                    result += ownerTable.Rows.Count;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a UNION of two selects that return object IDs. The first finds rows with
        /// ReviewEditState 1 whose ReviewUserGroupID group has the user as a member. The second
        /// finds rows with ReviewEditState 0 and PreviousReviewState 1 that the user started. UNION
        /// drops duplicate IDs, which the history join in the second select can produce when an
        /// object has several history rows.
        /// </summary>
        private static string buildSqlForName(User user, string tableName)
        {
            var builder = new System.Text.StringBuilder();
            // Doubling ] keeps the name valid inside brackets, so a table named A]b becomes
            // [A]]b]. Doubling ' does the same for the quoted ObjectType literal, turning O'x into
            // 'O''x'.
            var quotedName = tableName?.Replace("]", "]]");
            var literalName = tableName?.Replace("'", "''");
            var id = "[" + quotedName + "].ID";
            // Placeholder {3} is the ReviewEditState value: 1 here and 0 in the second select. In
            // that select, {4} supplies PreviousReviewState 1 and {5} the escaped table name.
            builder.AppendFormat("SELECT {0}\r\n" +
                                 "\t\t    \tFROM [{1}]\r\n" +
                                 "                LEFT JOIN [UserMemberships] ON [UserMemberships].[UserGroupID] = [{1}].[ReviewUserGroupID]\r\n" +
                                 "    \t\t\tWHERE \r\n" +
                                 "                (\r\n" +
                                 "                    [UserMemberships].[UserID] = {2} AND\r\n" +
                                 "                    [ReviewEditState] = {3} \r\n" +
                                 "                )\r\n                ", id, quotedName, user.ID, 1);
            builder.AppendLine();
            builder.AppendLine("UNION");
            builder.AppendLine();
            builder.AppendFormat("SELECT {0}\r\n" +
                                 "\t\t    \tFROM [{1}]\r\n" +
                                 "                LEFT JOIN [UserMemberships] ON [UserMemberships].[UserGroupID] = [{1}].[ReviewUserGroupID]\r\n" +
                                 "                LEFT JOIN [ReviewHistory] ON \r\n" +
                                 "                (\r\n" +
                                 "                    [ReviewHistory].[ObjectID] = [{1}].[ID] AND\r\n" +
                                 "                    [ReviewHistory].[ObjectType] = '{5}'\r\n" +
                                 "                )\r\n" +
                                 "    \t\t\tWHERE\r\n" +
                                 "                (\r\n" +
                                 "                    [ReviewEditState] = {3} AND [PreviousReviewState] = {4} AND\r\n" +
                                 "                    [{1}].[ReviewStarterUserID] = {2}\r\n" +
                                 "                )\r\n                ", id, quotedName, user.ID, 0, 1, literalName);
            return builder.ToString();
        }
    }
}
