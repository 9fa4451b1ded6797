/*
 * Holds the DDL for exploratory test sessions, their entries and per-entry evidence, split into
 * table, foreign-key and index statements. ForeignKeys and Indexes name tables that Tables
 * creates, and FK_ExploratoryPlan also needs an existing TestPlans table, so they can only succeed
 * after Tables has run.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

using System.Data.Common;
using Microsoft.Data.SqlClient;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.Data.VistaDB;

internal static class ExploratoryTestingSchema
{
    /// <summary>
    /// The unique RequestID makes a second entry with the same request ID fail on insert, and
    /// EntryID as the evidence key allows at most one evidence row per entry.
    /// </summary>
    internal static readonly string[] Tables =
    [
        "CREATE TABLE [ExploratorySessions] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[TestPlanID] INTEGER NOT NULL,[CreatedUtc] DATETIME NOT NULL,[Document] NTEXT NOT NULL)",
        "CREATE TABLE [ExploratoryEntries] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[SessionID] NVARCHAR(36) NOT NULL,[RequestID] NVARCHAR(36) NOT NULL,[CommandHash] NVARCHAR(64) NOT NULL,[Document] NTEXT NOT NULL,CONSTRAINT [UX_ExploratoryRequest] UNIQUE ([RequestID]))",
        "CREATE TABLE [ExploratoryEvidence] ([EntryID] NVARCHAR(36) NOT NULL PRIMARY KEY,[Bytes] IMAGE NOT NULL)"];

    /// <summary>
    /// Each foreign key cascades, so deleting a test plan removes its sessions, their entries and
    /// those entries' evidence.
    /// </summary>
    internal static readonly string[] ForeignKeys =
    [
        "ALTER TABLE [ExploratorySessions] ADD CONSTRAINT [FK_ExploratoryPlan] FOREIGN KEY ([TestPlanID]) REFERENCES [TestPlans] ([ID]) ON DELETE CASCADE",
        "ALTER TABLE [ExploratoryEntries] ADD CONSTRAINT [FK_ExploratorySession] FOREIGN KEY ([SessionID]) REFERENCES [ExploratorySessions] ([ID]) ON DELETE CASCADE",
        "ALTER TABLE [ExploratoryEvidence] ADD CONSTRAINT [FK_ExploratoryEntry] FOREIGN KEY ([EntryID]) REFERENCES [ExploratoryEntries] ([ID]) ON DELETE CASCADE"];

    /// <summary>
    /// IX_ExploratorySessionPage orders sessions by CreatedUtc, with ID breaking ties between equal
    /// timestamps.
    /// </summary>
    internal static readonly string[] Indexes =
    [
        "CREATE INDEX [IX_ExploratorySessionPage] ON [ExploratorySessions] ([CreatedUtc],[ID])",
        "CREATE INDEX [IX_ExploratoryPlan] ON [ExploratorySessions] ([TestPlanID])",
        "CREATE INDEX [IX_ExploratoryEntries] ON [ExploratoryEntries] ([SessionID])"];
}
