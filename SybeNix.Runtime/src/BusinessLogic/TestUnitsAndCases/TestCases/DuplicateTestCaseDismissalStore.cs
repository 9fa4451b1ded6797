/*
 * Keeps a project's set of test case pairs dismissed as duplicate candidates, stored one row per
 * unordered pair. EnsureCreated must have created the table before Read or Dismiss query it.
 * CanonicalPair maps both orders of a pair to one key. Dismiss then inserts that key inside a
 * ReleaseReviewTransaction only when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    public sealed class DuplicateTestCaseDismissalStore
    {
        internal const string Table = "DuplicateTestCaseDismissals";
        private readonly Project project;

        public DuplicateTestCaseDismissalStore(Project project) { this.project = project; }

        /// <summary>
        /// An existing table is left as it is, so schema edits here reach only databases where the
        /// table is created.
        /// </summary>
        internal static void EnsureCreated(IAdoNetQuerier database, bool newDatabase = false)
        {
            if (newDatabase || !database.ContainsTable(Table))
                database.ExecuteNonQuery(
                    """
                    CREATE TABLE [DuplicateTestCaseDismissals] (
                        [FirstCaseID] NVARCHAR(36) NOT NULL,
                        [SecondCaseID] NVARCHAR(36) NOT NULL,
                        CONSTRAINT [PK_DuplicateTestCaseDismissals] PRIMARY KEY ([FirstCaseID], [SecondCaseID])
                    )
                    """);
        }

        public static (Guid First, Guid Second) CanonicalPair(Guid first, Guid second)
        {
            if (first == Guid.Empty || second == Guid.Empty || first == second)
                throw new ArgumentException("A duplicate candidate must contain two distinct test case identities.");
            // Ordering by Guid.CompareTo makes (B, A) and (A, B) give the same tuple, so the
            // composite primary key holds each pair once.
            return first.CompareTo(second) < 0 ? (first, second) : (second, first);
        }

        /// <summary>
        /// A stored value that is not a valid GUID makes Guid.Parse throw. The cache entry is keyed
        /// by the table name.
        /// </summary>
        public IReadOnlySet<(Guid First,Guid Second)> Read() =>
            project.DataQuerier.ExecuteTable(
                    "SELECT [FirstCaseID], [SecondCaseID] FROM [DuplicateTestCaseDismissals]",
                    new DataCacheInformation(DataCacheUsage.Retrieve, Table))
                .AsEnumerable()
                .Select(row => (Guid.Parse(row.Field<string>("FirstCaseID")!), Guid.Parse(row.Field<string>("SecondCaseID")!)))
                .ToHashSet();

        public bool Dismiss(Guid first, Guid second)
        {
            var pair = CanonicalPair(first, second);
            // The "D" format is the 36-character hyphenated form, matching NVARCHAR(36).
            var parameters = new[]
            {
                ("@First", (object)pair.First.ToString("D")),
                ("@Second", (object)pair.Second.ToString("D"))
            };
            using var transaction = new ReleaseReviewTransaction(project);
            var exists = transaction.Value("""
                SELECT [FirstCaseID] FROM [DuplicateTestCaseDismissals]
                WHERE [FirstCaseID]=@First AND [SecondCaseID]=@Second
                """, parameters) is string;
            if (!exists)
                transaction.Execute(
                    "INSERT INTO [DuplicateTestCaseDismissals] ([FirstCaseID], [SecondCaseID]) VALUES (@First, @Second)",
                    parameters);
            transaction.Commit();
            // True only when this call inserted the pair. A repeated dismissal still commits but
            // returns false.
            return !exists;
        }
    }
}
