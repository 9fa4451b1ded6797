namespace SybeNix.Runtime.Code.BusinessObjects.Sys
{
	#region INull
	/// <summary>
	/// Interface implemented by null-objects.
	/// </summary>
	public interface INull
	{
		#region Properties (1)

		/// <summary>
		/// Returns whether or not this is a null-object.
		/// </summary>
		bool IsNull { get; }
		#endregion Properties
	}
	#endregion
}
