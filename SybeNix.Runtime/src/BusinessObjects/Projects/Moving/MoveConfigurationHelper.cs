using System.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Common.IO;
using VistaDB.Provider;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.Moving
	{
	/// <summary>
	/// Utility methods for the <see cref="IMoveConfiguration"/> object
	/// </summary>
	public static class MoveConfigurationHelper
		{
		/// <summary>
		/// Creates a new <see cref="IMoveConfiguration"/> object from a project. The alternative connection string or the file name is used.
		/// </summary>
		public static IMoveConfiguration Create(Project project)
			{
			if (project == null)
				{
				return null;
				}

			// VistaDB projects use the fixed database file in the project folder; any other
			// project uses the alternative connection string.
			if (project.Settings.IsVistaDBDatabase)
				{
				var building = new VistaDBConnectionStringBuilder
					{
					DataSource = PathHelper.Combine(project.BaseFolderPath.FullName, Project.FixVistaDBFileName),
					OpenMode = VistaDB.VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
					Pooling = true
					};

				var result = new VistaDBMoveConfiguration();
				result.Initialize( building );
				return result;
				}
			else
				{
				// Throws if AlternativeConnectionString is null or malformed.
				var building = new SqlConnectionStringBuilder( project.Settings.ConfigurationSettings.AlternativeConnectionString.ConnectionString );

				var result = new SqlServerMoveConfiguration();
				result.Initialize( building );
				return result;
				}
			}
		}
	}
