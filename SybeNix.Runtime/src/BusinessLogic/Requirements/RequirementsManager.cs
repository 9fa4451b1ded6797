using System;
using System.Data;
using System.Data.Common;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements
{
    /// <summary>
    /// Represents a requirements manager.
    /// </summary>
    public class RequirementsManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequirementsManager"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public RequirementsManager(Project project)
            : base(project)
        {
        }

        #region ILockable Members

        /// <summary>
        /// Gets the unique ID of the lockable object.
        /// </summary>
        int ILockable.ID => 1;

        /// <summary>
        /// Gets the type identifier of the lockable object.
        /// </summary>
        string ILockable.Type => "RequirementsManager";

        #endregion

        #region Create New Methods

        /// <summary>
        /// Creates new req-folder.
        /// </summary>
        /// <returns>A new req-folder which is not persisted yet.</returns>
        public ReqFolder CreateNewReqFolder()
        {
            // The folder is only attached to this manager here; it gets no ID and no row until it
            // is saved elsewhere.
            ReqFolder reqFolder = new ReqFolder();
            reqFolder.OwningManager = this;

            return reqFolder;
        }

        /// <summary>
        /// Creates new req-document.
        /// </summary>
        /// <returns>A new req-document which is not persisted yet.</returns>
        public ReqDocument CreateNewReqDocument()
        {
            // As with folders, the document is bound to this manager but stays unsaved until
            // persisted by its owner.
            ReqDocument reqDocument = new ReqDocument();
            reqDocument.OwningManager = this;

            return reqDocument;
        }

        /// <summary>
        /// Creates new req-chapter.
        /// </summary>
        /// <returns>A new req-chapter which is not persisted yet.</returns>
        public ReqChapter CreateNewReqChapter()
        {
            // The chapter is bound to this manager and has no database row until it is saved.
            ReqChapter reqChapter = new ReqChapter();
            reqChapter.OwningManager = this;

            return reqChapter;
        }

        #endregion

        #region GetReqFolders Methods

        /// <summary>
        /// Gets all req-root folders.
        /// </summary>
        public ReqFolderCollection GetRootFolders()
        {
            // Root folders are stored with either a NULL or a zero parent, so both cases must be
            // matched. An empty result becomes an empty collection rather than null.
            return new ReqFolderCollection(LoadArrayFromTable<ReqFolder>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                            FROM [ReqFolders]
                            WHERE [ParentFolderID] IS NULL OR [ParentFolderID] = 0",
                new DataCacheInformation("ReqFolders"))) ?? Array.Empty<ReqFolder>());
        }

        /// <summary>
        /// Gets req-folders by parent folder.
        /// </summary>
        /// <param name="parentFolderID">The parent folder ID.</param>
        public ReqFolderCollection GetFoldersByParent(int parentFolderID)
        {
            // Zero and negative IDs never name a real folder; roots must be fetched through
            // GetRootFolders, so this returns an empty collection instead.
            if (parentFolderID > 0)
            {
                return new ReqFolderCollection(LoadArrayFromTable<ReqFolder>(
                    Project.DataQuerier.ExecuteTable(
                        $@"SELECT *
                                    FROM [ReqFolders]
                                    WHERE [ParentFolderID]={parentFolderID}",
new DataCacheInformation("ReqFolders"))) ?? Array.Empty<ReqFolder>());
            }
            else
            {
                return new ReqFolderCollection();
            }
        }

        /// <summary>
        /// Gets all req-root documents.
        /// </summary>
        public ReqDocumentCollection GetRootDocuments()
        {
            // Like root folders, a document with no folder may hold NULL or zero in FolderID.
            return new ReqDocumentCollection(LoadArrayFromTable<ReqDocument>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                            FROM [ReqDocuments]
                            WHERE [FolderID] IS NULL OR [FolderID] = 0",
                new DataCacheInformation("ReqDocuments"))));
        }

        /// <summary>
        /// Gets all req-documents.
        /// </summary>
        public ReqDocumentCollection GetAllReqDocuments()
        {
            return new ReqDocumentCollection(LoadArrayFromTable<ReqDocument>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                            FROM [ReqDocuments]",
new DataCacheInformation("ReqDocuments"))));
        }

        /// <summary>
        /// Gets all req-folders.
        /// </summary>
        public ReqFolderCollection GetAllReqFolders()
        {
            return new ReqFolderCollection(LoadArrayFromTable<ReqFolder>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                            FROM [ReqFolders]",
new DataCacheInformation("ReqFolders"))));
        }

        /// <summary>
        /// Gets req-documents by parent folder.
        /// </summary>
        public ReqDocumentCollection GetDocumentsByParentFolder(int parentFolderID)
        {
            // A non-positive folder ID is treated as the root level here, unlike
            // GetFoldersByParent, which returns nothing for it.
            if (parentFolderID > 0)
            {
                return new ReqDocumentCollection(LoadArrayFromTable<ReqDocument>(Project.DataQuerier.ExecuteTable(
                    $@"SELECT *
                                    FROM [ReqDocuments]
                                    WHERE [FolderID]={parentFolderID}",
                    new DataCacheInformation("ReqDocuments"))));
            }
            else
            {
                return GetRootDocuments();
            }
        }

        #endregion

        #region GetReqChapters Methods

        /// <summary>
        /// Gets all non-assigned req-chapters deep by parent document (not used in chapter-child-chain yet).
        /// It is being ordered by the parent hierarchy order positions and the corresponding order position.
        /// The return is in a flat format.
        /// </summary>
        public ReqChapterCollection GetAllNonAssignedChaptersDeepByParentDocument(int documentID)
        {
            // A non-positive document ID returns an empty collection without querying.
            if (documentID <= 0) return new ReqChapterCollection();

            // A chapter counts as unassigned when none of its chains (the chain elements of its table
            // 'ReqChapters' with its ID) also holds a test case. The cache entry names both tables,
            // so a change to either one invalidates the result. Sorting by the parent positions first and then by the own position keeps
            // siblings grouped under their ancestors in the flat list.
            return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                $@"SELECT *
                        FROM [ReqChapters]
                        WHERE [ReqChapters].[DocumentID]={documentID}
                        AND [ReqChapters].[ID] NOT IN
                        (
                            SELECT [ChainElements].[ObjectID]
                            FROM [ChainElements]
                            INNER JOIN [ChainElements] [TestCaseElements] ON [TestCaseElements].[ChainUniqueID] = [ChainElements].[ChainUniqueID]
                                AND [TestCaseElements].[ObjectType] = @TestCaseObjectType
                            WHERE [ChainElements].[ObjectType] = 'ReqChapters'
                        )
                        ORDER BY [ReqChapters].[ParentHierarchyOrderPositions], [ReqChapters].[OrderPosition]",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@TestCaseObjectType", "TestCases")),
                new DataCacheInformation("ReqChapters", "ChainElements"))));
        }

        /// <summary>
        /// Gets req-chapters by parent document.
        /// </summary>
        /// <param name="documentID">The document ID.</param>
        public ReqChapterCollection GetChaptersByParentDocument(int documentID)
        {
            // Only the top-level chapters of the document are returned; a parent of NULL or zero
            // marks a chapter as top level.
            if (documentID > 0)
            {
                return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                    $@"SELECT *
                                    FROM [ReqChapters]
                                    WHERE [DocumentID]={documentID}
                                    AND ([ParentChapterID] = 0 OR [ParentChapterID] IS NULL)",
                    new DataCacheInformation("ReqChapters"))));
            }
            else
            {
                return new ReqChapterCollection();
            }
        }

        /// <summary>
        /// Gets req-chapters by parent document and unique import origin name.
        /// This is used to make a quasi unique import. Normally using MD-Files the saved ID is the only real unique identified.
        /// Anyway when this is not saved it wouldn't be possible to reimport exact this chapter when changes have been made in the file.
        /// But using this unique key (don't mix it up with UUID or the like), it is re-possible to import it again normaly from a changed
        /// import file. Though, this has to be done within the same document.
        /// </summary>
        /// <param name="documentID">The document ID.</param>
        /// <param name="originUnique">The unique import origin name (not UUID). Normally the name of the imported file.</param>
        public ReqChapterCollection GetChaptersByParentDocumentAndOriginUnique(int documentID, string originUnique)
        {
            // A missing document or a blank origin name returns nothing, so a blank key can never
            // match chapters that lack an origin.
            if (documentID > 0 && !string.IsNullOrWhiteSpace(originUnique))
            {
                // The origin name is passed as a parameter because it is free text, such as a file
                // name, while the document ID is an int and is formatted directly.
                return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                    $@"SELECT *
                                    FROM [ReqChapters]
                                    WHERE [DocumentID]={documentID}
                                    AND [OriginUnique]=@OriginUnique",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@OriginUnique", originUnique)),
                    new DataCacheInformation("ReqChapters"))) ?? Array.Empty<ReqChapter>());
            }
            else
            {
                return new ReqChapterCollection();
            }
        }

        /// <summary>
        /// Gets all req-chapters deep.
        /// The return is in a flat format (no hierarchy available).
        /// </summary>
        public ReqChapterCollection GetAllReqChaptersDeepFlat()
        {
            return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                $@"SELECT *
                            FROM [ReqChapters]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("ReqChapters"))));
        }

        /// <summary>
        /// Gets only the IDs of all req-chapters deep.
        /// The return is in a flat format (no hierarchy available).
        /// The intended purpose is for saving reasons.
        /// </summary>
        public int[] GetAllReqChapterIDsDeepFlat()
        {
            return LoadSimpleArrayFromTable<int>(Project.DataQuerier.ExecuteTable(
                $@"SELECT [ID]
                            FROM [ReqChapters]",
                Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("ReqChapters")));
        }

        /// <summary>
        /// Gets all req-chapters filtered by title.
        /// </summary>
        public ReqChapterCollection GetReqChaptersDeepFlatByFilter(string filterText, int maxItems)
        {
            // A null or empty filter returns every chapter and ignores maxItems.
            if (string.IsNullOrEmpty(filterText))
            {
                return GetAllReqChaptersDeepFlat();
            }

            // Wrapping the filter in wildcards makes LIKE match it anywhere in the title. For
            // example, "login" becomes "%login%". Wildcard characters typed by the user keep their
            // LIKE meaning.
            filterText = "%" + filterText + "%";

            // The 0 and maxItems arguments are passed to the querier together with the query.
            return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(
                Project.DataQuerier.ExecuteTable(
                    @"SELECT *
                            FROM [ReqChapters]
                            WHERE [ReqChapters].[Title] LIKE @Filter",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@Filter", filterText)), 0, maxItems,
                    new DataCacheInformation("ReqChapters"))));
        }

        /// <summary>
        /// Gets req-chapters by parent chapter.
        /// </summary>
        /// <param name="parentChapterID">The parent chapter ID.</param>
        public ReqChapterCollection GetChaptersByParentChapter(int parentChapterID)
        {
            // A non-positive parent ID returns an empty collection; top-level chapters come from
            // GetChaptersByParentDocument.
            if (parentChapterID > 0)
            {
                return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                    $@"SELECT *
                                    FROM [ReqChapters]
                                    WHERE [ParentChapterID]={parentChapterID}",
                    new DataCacheInformation("ReqChapters"))));
            }
            else
            {
                return new ReqChapterCollection();
            }
        }

        /// <summary>
        /// Gets req-folders by its IDs.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public ReqFolderCollection GetReqFoldersByIDs(int[] ids)
        {
            // A null or empty array returns early, because "IN ()" would be invalid SQL.
            if (ids == null || ids.Length <= 0)
            {
                return new ReqFolderCollection();
            }

            // The IDs are ints, so joining them into the IN list inserts only digits and commas.
            return new ReqFolderCollection(LoadArrayFromTable<ReqFolder>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                                    FROM [ReqFolders]
                                    WHERE [ID] IN (" + SybeNixStringHelper.Join(",", ids) + @")",
                new DataCacheInformation("ReqFolders"))));
        }

        /// <summary>
        /// Gets req-documents by its IDs.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public ReqDocumentCollection GetReqDocumentsByIDs(int[] ids)
        {
            // A null or empty array returns early, because "IN ()" would be invalid SQL.
            if (ids == null || ids.Length <= 0)
            {
                return new ReqDocumentCollection();
            }

            return new ReqDocumentCollection(LoadArrayFromTable<ReqDocument>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                                    FROM [ReqDocuments]
                                    WHERE [ID] IN (" + SybeNixStringHelper.Join(",", ids) + @")",
                new DataCacheInformation("ReqDocuments"))));
        }

        /// <summary>
        /// Gets req-chapters by its IDs.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public ReqChapterCollection GetReqChaptersByIDs(int[] ids)
        {
            // A null or empty array returns early, because "IN ()" would be invalid SQL.
            if (ids == null || ids.Length <= 0)
            {
                return new ReqChapterCollection();
            }

            return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                                    FROM [ReqChapters]
                                    WHERE [ID] IN (" + SybeNixStringHelper.Join(",", ids) + @")",
                new DataCacheInformation("ReqChapters"))));
        }

        /// <summary>
        /// Gets all req-chapters.
        /// </summary>
        public ReqChapterCollection GetAllReqChapters()
        {
            return new ReqChapterCollection(LoadArrayFromTable<ReqChapter>(Project.DataQuerier.ExecuteTable(
                @"SELECT *
                                    FROM [ReqChapters]",
                new DataCacheInformation("ReqChapters"))));
        }

        #endregion

        #region ObjectDiscovery Methods

        /// <summary>
        /// Loads a dynamic DB object (that was discovered in another object) with 
        /// the specified arguments. This is used to load dynamically discovered
        /// objects. Do return <c>null</c> if you don't expect to discover objects
        /// of this specific table.
        /// </summary>
        /// <param name="id">The ID of the object to load.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>
        /// The loaded (and created) DB object. Don't store this object anywhere,
        /// it will be stored by the caller. If it is stored here aswell, we
        /// could create self- and cross-references.
        /// </returns>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            // Throwaway instances are created only to read each type's table name, and the
            // comparison ignores case. Tables this manager does not own return null, as the
            // interface contract asks.
            if (tableName.EqualsNoCase(new ReqChapter().TableName)) return GetChapterByID(id);
            else if (tableName.EqualsNoCase(new ReqDocument().TableName)) return GetDocumentByID(id);
            else if (tableName.EqualsNoCase(new ReqFolder().TableName)) return GetFolderByID(id);
            else return null;
        }

        #endregion

        #region GetReq Methods

        /// <summary>
        /// Gets req-folder by ID.
        /// </summary>
        public ReqFolder GetFolderByID(int id, DataCacheUsage cacheUsage = default)
        {
            // Non-positive IDs return null without querying.
            if (id > 0)
            {
                return LoadObjectFromRow<ReqFolder>(GetFolderByIDCore(id, cacheUsage));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets req-document by ID.
        /// </summary>
        public ReqDocument GetDocumentByID(int id, DataCacheUsage cacheUsage = default)
        {
            if (id > 0)
            {
                return LoadObjectFromRow<ReqDocument>(GetDocumentByIDCore(id, cacheUsage));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets req-chapter by ID.
        /// </summary>
        public ReqChapter GetChapterByID(int id, DataCacheUsage cacheUsage = default)
        {
            if (id > 0)
            {
                return LoadObjectFromRow<ReqChapter>(GetChapterByIDCore(id, cacheUsage));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets req-folder by ID.
        /// </summary>
        public DataRow GetFolderByIDCore(int id, DataCacheUsage cacheUsage = default)
        {
            // The cache usage is passed through, so callers can choose how the cache is used for
            // this lookup.
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
                    FROM [ReqFolders]
                    WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation(cacheUsage, "ReqFolders"));
        }

        /// <summary>
        /// Gets req-document by ID.
        /// </summary>
        public DataRow GetDocumentByIDCore(int id, DataCacheUsage cacheUsage = default)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
                    FROM [ReqDocuments]
                    WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation(cacheUsage, "ReqDocuments"));
        }

        /// <summary>
        /// Gets req-chapter by ID.
        /// </summary>
        public DataRow GetChapterByIDCore(int id, DataCacheUsage cacheUsage = default)
        {
            return Project.DataQuerier.ExecuteRow(
                @"SELECT *
                    FROM [ReqChapters]
                    WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation(cacheUsage, "ReqChapters"));
        }

        #endregion
    }
}
