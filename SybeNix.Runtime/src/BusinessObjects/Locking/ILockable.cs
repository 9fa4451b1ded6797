using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Locking
{
	/// <summary>
	/// Interface for objects that are lockable.
	/// </summary>
	public interface ILockable
	{
		#region Properties (2)

		/// <summary>
		/// ID of the object.
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Type.
		/// </summary>
		string Type { get; }
		#endregion Properties
	}
}
