/*
 * Defines reusable step blocks owned by a test unit, their numbered revisions, and step sections
 * placed in test case variants that may point at a block revision. Foreign keys are declared
 * inline, so the statements must run in array order, after TestSuits, TestCaseVariants and
 * RunnableTestCaseVariants exist.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System.Data.Common;
    using Microsoft.Data.SqlClient;
    using Microsoft.Data.SqlTypes;
    using VistaDB;
    using VistaDB.Provider;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using Ralvenor.VoyagerLibrary.Core.Data.Base;
    using SybeNix.Runtime.Code.Data.VistaDB;

    internal static class ReusableTestStepsSchema
    {
        /// <summary>
        /// CK_ReusableStepOwner demands exactly one owner: TestCaseVariantID 7 with
        /// RunnableTestCaseVariantID NULL passes, while both set or both NULL is rejected.
        /// UX_ReusableStepPosition keeps one section per Position within an OwnerKey. Sections
        /// carry their own title and step text, so they hold content even when BlockID is NULL.
        /// </summary>
        internal static readonly string[] Tables =
        [
            "CREATE TABLE [ReusableTestStepBlocks] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[TestUnitID] INTEGER NOT NULL,[Title] NVARCHAR(200) NOT NULL,[Archived] INTEGER NOT NULL,[CurrentRevision] INTEGER NOT NULL,CONSTRAINT [FK_ReusableStepOwner] FOREIGN KEY ([TestUnitID]) REFERENCES [TestSuits] ([ID]))",
            "CREATE TABLE [ReusableTestStepRevisions] ([BlockID] NVARCHAR(36) NOT NULL,[Revision] INTEGER NOT NULL,[StepsRaw] NTEXT NOT NULL,[ExpectedRaw] NTEXT NOT NULL,[StepsHtml] NTEXT NOT NULL,[ExpectedHtml] NTEXT NOT NULL,[Note] NTEXT NOT NULL,[CreatedByUserID] INTEGER NOT NULL,[CreatedUtc] DATETIME NOT NULL,CONSTRAINT [PK_ReusableTestStepRevisions] PRIMARY KEY ([BlockID],[Revision]),CONSTRAINT [FK_ReusableStepRevisionBlock] FOREIGN KEY ([BlockID]) REFERENCES [ReusableTestStepBlocks] ([ID]))",
            "CREATE TABLE [ReusableTestStepSections] ([ID] NVARCHAR(36) NOT NULL PRIMARY KEY,[TestCaseVariantID] INTEGER NULL,[RunnableTestCaseVariantID] INTEGER NULL,[OwnerKey] NVARCHAR(64) NOT NULL,[Position] INTEGER NOT NULL,[BlockID] NVARCHAR(36) NULL,[Revision] INTEGER NOT NULL,[Title] NVARCHAR(200) NOT NULL,[StepsRaw] NTEXT NOT NULL,[ExpectedRaw] NTEXT NOT NULL,[StepsHtml] NTEXT NOT NULL,[ExpectedHtml] NTEXT NOT NULL,CONSTRAINT [UX_ReusableStepPosition] UNIQUE ([OwnerKey],[Position]),CONSTRAINT [CK_ReusableStepOwner] CHECK (([TestCaseVariantID] IS NULL AND [RunnableTestCaseVariantID] IS NOT NULL) OR ([TestCaseVariantID] IS NOT NULL AND [RunnableTestCaseVariantID] IS NULL)),CONSTRAINT [FK_ReusableStepLibraryOwner] FOREIGN KEY ([TestCaseVariantID]) REFERENCES [TestCaseVariants] ([ID]),CONSTRAINT [FK_ReusableStepPlannedOwner] FOREIGN KEY ([RunnableTestCaseVariantID]) REFERENCES [RunnableTestCaseVariants] ([ID]),CONSTRAINT [FK_ReusableStepSectionRevision] FOREIGN KEY ([BlockID],[Revision]) REFERENCES [ReusableTestStepRevisions] ([BlockID],[Revision]))",
        ];
    }
}
