namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
{
	/// <summary>
	/// Child check mode.
	/// </summary>
	public enum ChildCheckMode
	{
		/// <summary>
		/// Deep check mode, i.e. also notices child-permissions.
		/// </summary>
		Deep,
		/// <summary>
		/// Shallow check permission, i.e. only checks permissions on object itself.
		/// </summary>
		Shallow
	}
}
