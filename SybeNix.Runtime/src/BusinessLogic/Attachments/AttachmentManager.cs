using System;
using System.Data;
using System.IO;
using System.Linq;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments
{
    using Path = System.IO.Path;
	/// <summary>
	/// Manager for attachment objects.
	/// </summary>
	public class AttachmentManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
		private Project _project;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="project">The project for which to manage objects.</param>
		public AttachmentManager(Project project)
			: base(project)
		{
			_project = project;
		}

		/// <summary>
		/// Resolves an attachment by ID for generic lookups; any table other than the attachments
		/// table yields null so other discoverers can answer.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			if (tableName.EqualsNoCase(new Attachment().TableName))
			{
				return GetAttachmentByID(id);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Creates and initializes a new attachment object.
		/// </summary>
		/// <returns></returns>
		public Attachment CreateNewAttachment()
		{
			return new Attachment() { OwningManager = this };
		}

		/// <summary>
		/// Retrieves the attachment with the specified ID.
		/// </summary>
		/// <param name="id">The ID of the attachment.</param>
		/// <returns></returns>
		public Attachment GetAttachmentByID(int id)
		{
			// IDs of zero or below mean "not stored yet", so they return null without querying the
			// database.
			if (id > 0)
			{
				return this.LoadObjectFromRow<Attachment>(this.GetAttachmentByIDCore(id));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Retrieves the attachment with the specified unique ID.
		/// </summary>
		/// <param name="uniqueID">The unique ID of the attachment.</param>
		/// <returns></returns>
		public Attachment GetAttachmentByUniqueID(Guid uniqueID)
		{
			return this.LoadObjectFromRow<Attachment>(this.GetAttachmentByUniqueIDCore(uniqueID));
		}

		internal DataRow GetAttachmentByIDCore(int id)
		{
			return this.Project.DataQuerier.ExecuteRow(
				@"SELECT *
						FROM [Attachments]
						WHERE [ID]=@ID",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("Attachments"));
		}

		internal DataRow GetAttachmentByUniqueIDCore(Guid uniqueID)
		{
			return this.Project.DataQuerier.ExecuteRow(
				@"SELECT *
						FROM [Attachments]
						WHERE [UniqueID]=@UniqueID",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@UniqueID", uniqueID)),
				new DataCacheInformation("Attachments"));
		}

		/// <summary>
		/// Gets the file path for the attachment files for the specified object type.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns></returns>
		public DirectoryInfo GetAttachmentFolderPath(IAttachmentAware obj)
		{
			// The folder is keyed only by the object's type, so all objects of one type share a
			// folder and file names must stay unique, hence the GUID names below.
			DirectoryInfo di = new DirectoryInfo(ZspPathHelper.Combine(Project.AttachmentsBaseFolderPath.FullName, makePlural(obj.Type)));
			if (!di.Exists)
			{
				di.Create();
			}
			return di;
		}

		/// <summary>
		/// Returns its input unchanged; folder names therefore equal the type string as is.
		/// </summary>
		private static string makePlural(string singular)
		{
			return singular;
		}

		/// <summary>
		/// Gets a collection of all attachments for the specified object.
		/// </summary>
		/// <param name="obj">The object for which to query attachment objects.</param>
		/// <returns></returns>
		public AttachmentCollection GetAttachmentsForObject(IAttachmentAware obj)
		{
			return new AttachmentCollection(
				this.LoadArrayFromTable<Attachment>(
					Project.DataQuerier.ExecuteTable(@"SELECT *
FROM [Attachments] 
WHERE [ObjectID]=@ObjectID
   AND [ObjectType]=@ObjectType
ORDER BY [UserReadableName]"
						, Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ObjectID", obj.ID),
							Project.DataQuerier.CreateParameter("@ObjectType", obj.Type))
						, new DataCacheInformation("Attachments"))));
		}

		/// <summary>
		/// Imports the specified file as a new attachment for an object.
		/// </summary>
		/// <param name="fileContent">The file content to store in an attachment object.</param>
		/// <param name="fileName">The file name of the file to import.</param>
		/// <param name="obj">The object for which to import the file as attachment.</param>
		/// <param name="user">The user which is actual logged in.</param>
		public Attachment ImportFile(byte[] fileContent, string fileName, IAttachmentAware obj, User user)
		{
			// Throws before any file is written if the owning item may not be changed, so a
			// refused import leaves no orphan file.
			TestRun.EnsureMetadataOwnerWritable(Project, obj.ID, obj.Type);
			var attach = CreateNewAttachment();
			attach.Parent = obj;
			// The stored name is a fresh GUID plus the original extension, so two uploads named
			// alike never collide on disk; the user-facing name keeps the original.
			attach.FileName = $"{Guid.NewGuid()}{Path.GetExtension(fileName)}";
			attach.ImportedFromFilePath = fileName;
			attach.UserReadableName = fileName;
			attach.Remarks = string.Format(Resources.SR_AttachmentManager_ImportFile_ImportedAtByUser, DateTime.Now, user);
			FileInfo destPath = attach.FilePath;
			// Inside a release review transaction the written file is deleted on rollback; outside
			// one there is no transaction and nothing is undone.
			var cancel = ReleaseReviewTransaction.Current(_project);

			// Registered before writing, so a partly written file is also removed if the
			// transaction rolls back.
			cancel?.OnRollback(() => File.Delete(destPath.FullName));
			using (var stream = destPath.OpenWrite())
			{
				stream.Write(fileContent, 0, fileContent.Length);
			}
			attach.Store();
			return attach;
		}

		/// <summary>
		/// Imports the specified file as a new attachment for an object.
		/// </summary>
		/// <param name="sourceFilePath">The file path of the file to import.</param>
		/// <param name="linkDynamically">
		/// if set to <c>true</c> [link dynamically].
		/// </param>
		/// <param name="obj">The object for which to import the file as attachment.</param>
		/// <param name="user">The user which is actual logged in.</param>
		public Attachment ImportFile(FileInfo sourceFilePath, bool linkDynamically, IAttachmentAware obj, User user, Action<Attachment> createdAttachment = null)
		{
			TestRun.EnsureMetadataOwnerWritable(Project, obj.ID, obj.Type);
			var attach = this.CreateNewAttachment();
			attach.Parent = obj;
			// Runs before the remaining properties are set, so the callback sees a parented but
			// otherwise unfilled attachment and its changes to those properties get overwritten.
			createdAttachment?.Invoke(attach);
			attach.ImportedFromFilePath = sourceFilePath.FullName;
			attach.UserReadableName = sourceFilePath.Name;
			attach.Remarks = string.Format(
				linkDynamically ? Resources.SR_AttachmentManager_ImportFile_LinkedAtByUser : Resources.SR_AttachmentManager_ImportFile_ImportedAtByUser,
				DateTime.Now,
				user);
			// A dynamic link stores only the source path and copies nothing; the attachment then
			// depends on that external file staying in place.
			if (linkDynamically)
			{
				attach.IsDynamicallyLinked = true;
				attach.LinkedToFilePath = sourceFilePath.FullName;
			}
			else
			{
				attach.FileName = $"{Guid.NewGuid()}{sourceFilePath.Extension}";
				FileInfo destPath = attach.FilePath;
				// Copies without overwrite; the GUID name makes an existing target unlikely.
				ZspSafeFileOperations.SafeCopyFile(sourceFilePath.FullName, destPath.FullName, false);
			}
			attach.Store();
			return attach;
		}

		/// <summary>Copies the attachments from source file path to destination file path.</summary>
		/// <param name="destinationProject">The destination project.</param>
		/// <param name="source">The source.</param>
		/// <param name="destination">The destination.</param>
		/// <exception cref="ArgumentException">
		///     The <paramref name="source" /> does not exist (ID is 0) or
		///     <paramref name="destination" /> does not exist (ID is 0).
		/// </exception>
		public void CopyAttachmentsFromTo(Project destinationProject, IAttachmentAware source,
			IAttachmentAware destination)
		{
			// Both sides must already be stored, because the copies are keyed by the destination's
			// ID.
			if (source.ID <= 0)
			{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, nameof(source));
			}
			if (destination.ID <= 0)
			{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, nameof(destination));
			}
			var attachments = GetAttachmentsForObject(source);
			if (attachments.Count > 0)
			{
				// Checked only when there is something to copy, so copying an empty set succeeds
				// even for a read-only destination.
				TestRun.EnsureMetadataOwnerWritable(destinationProject, destination.ID, destination.Type);
				using (var adapter = destinationProject.DataQuerier.CreateUpdater())
				{
					// The query matches no rows; it only gives the updater the table schema so new
					// rows can be added and written in one update.
					adapter.Open(new DataCacheInformation("Attachments"), "SELECT * FROM [Attachments] WHERE [ID]=0");
					foreach (var attach in attachments)
					{
						var newAttach = destinationProject.AttachmentManager.CreateNewAttachment();
						newAttach.CopyFrom(attach, AttributeMaterialization.Leave);
						// Clearing ID and unique ID makes each copy a new row instead of
						// overwriting the source row.
						newAttach.ResetID();
						newAttach.ResetUniqueID();
						newAttach.ObjectID = destination.ID;
						newAttach.ObjectType = destination.Type;
						if (!newAttach.IsDynamicallyLinked)
						{
							// A fresh base name keeps the copied file apart from the source's
							// file, which may live in the same type folder.
							newAttach.FileNameWithoutExtension = Guid.NewGuid().ToString();
							var destPath = newAttach.FilePath;
							string createdPath = destPath.FullName;
							// Only a file this call creates is registered for rollback deletion,
							// so a file that already existed is never deleted.
							if (!File.Exists(createdPath))
							{
								var cancel = ReleaseReviewTransaction.Current(destinationProject);

								cancel?.OnRollback(() => ZspSafeFileOperations.SafeDeleteFile(createdPath));
							}
							ZspSafeFileOperations.SafeCopyFile(attach.FilePath.FullName, destPath.FullName, false);
						}

						var newRow = adapter.AddNewRow();
						newAttach.Store(newRow);
					}
					// All new rows are written together after every file copy, so a failed copy
					// leaves no database rows, though earlier copied files stay unless rolled
					// back.
					adapter.Update();
				}
			}
		}

		/// <summary>Deletes all attachments for the specified object.</summary>
		/// <param name="attachmentAware">The object.</param>
		[Obsolete("Use Attachments.Clear()")]
		public static void DeleteAllAttachments(IAttachmentAware attachmentAware)
		{
			// Each attachment is deleted one by one before the collection is cleared.
			foreach (Attachment attach in attachmentAware.Attachments)
			{
				attach.Delete();
			}
			attachmentAware.Attachments.Clear();
		}
	}
}
