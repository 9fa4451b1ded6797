namespace SybeNix.Runtime.Code.BusinessObjects.Locking
{
	/// <summary>
	/// Possible item lock states.
	/// </summary>
	public enum ItemLockState
	{
		/// <summary>
		/// Unknown result.
		/// </summary>
		Unknown,

		/// <summary>
		/// Lock was established, i.e. it was possible to
		/// obtain a lock exclusively.
		/// </summary>
		LockWasEstablished,

		/// <summary>
		/// Lock cannot be established.
		/// </summary>
		LockCannotBeEstablished,
	}
}
