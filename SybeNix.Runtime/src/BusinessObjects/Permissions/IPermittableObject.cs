using System;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.CustomLists;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
{
	/// <summary>
	/// Defines interface for objects that are permittable.
	/// </summary>
	public interface IPermittableObject
	{
		#region Properties (16)


		/// <summary>
		/// ID of the object.
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Returns whether or not this is a dummy or an empty object.
		/// Dummy means: ID = 0 for DBObjects, for others IDs are not relevant.
		/// </summary>
		bool IsEmpty { get; }


		/// <summary>
		/// Returns a string identifying the type, where
		/// type-strings must match with database tablenames.
		/// </summary>
		string Type { get; }

		/// <summary>
		/// A more user.readable representation of the type.
		/// </summary>
		string UserReadableType { get; }


		/// <summary>
		/// Links to the project in which the element resides.
		/// </summary>
		/// <remarks>
		/// The project might be referred to / be dependent on parent props, thus its use
		/// could degrade performance.
		/// </remarks>
		Project Project { get; }


		/// <summary>
		/// Returns defined permissions, which may be O objects.
		/// </summary>
		ObjectPermissionCollection Permissions { get; }
		
		/// <summary>
		/// Returns collection of all permissions, along the path (i.e. including those of parents).
		/// </summary>
		ObjectPermissionCollection CumulatedEffectivePermissions { get; }
		

		
		/// <summary>
		/// Returns the parent permittable object. Parents are i.e.
		/// - An AOSCheckProtocol has a TestRun as it's parent.
		/// - A TestRun has a Project parent.
		/// - A Project has no parent.
		/// May be null.
		/// </summary>
		IPermittableObject ParentPermittableObject { get; }
		
		
		/// <summary>
		/// Returns a list of all child permittable objects.
		/// </summary>
		IPermittableObject[] ChildPermittableObjects { get; }
		#endregion Properties

		#region Methods (4)


		// Public Methods (3) 

		/// <summary>
		/// Returns whether or not the persistence-provider can store the data.
		/// </summary>
		bool CanStore { get; }

		/// <summary>
		/// Gets a value indicating whether AllowEntail property should be handled.
		/// </summary>
		bool AllowEntail { get; }

		/// <summary>
		/// Stores the elements properties in the data storage, only if it's currently empty.
		/// </summary>
		void StoreIfEmpty();



		// Public Methods (1) 

		/// <summary>
		/// Deletes all permissions for this object.
		/// </summary>
		void DeleteAllPermissions();
		#endregion Methods
	}
}
