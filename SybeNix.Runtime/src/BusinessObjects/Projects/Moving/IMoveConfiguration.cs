using System;
using Ralvenor.VoyagerLibrary.Common;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.Moving
{
	/// <summary>
	/// Defines a moving configuration.
	/// A moving configuration is an object that is composed of source and
	/// target connections to database, project and path information, plus - most
	/// important - source corrections.
	/// </summary>
	public interface IMoveConfiguration : IDisposable
	{
		#region Methods (1) 

		/// <summary>
		/// Will be called after creating the move configuration. Use
		/// for initialization.
		/// </summary>
		/// <param name="connectionStringBuilder">Builder for the connection string.</param>
		void Initialize(DbConnectionStringBuilder connectionStringBuilder);

		#endregion Methods
	
		#region Properties (2) 


		/// <summary>
		/// Descriptor of the data medium.
		/// </summary>
		IAdoNetQuerier DataQuerier { get; } 


		/// <summary>
		/// Datenbeschreiber.
		/// </summary>
		AdoNetUpdaterInformation DataUpdaterInfo { get; }
		#endregion Properties
	}
}
