namespace SybeNix.Runtime.Code.BusinessObjects.PersistentCaching
{
	/// <summary>
	/// Known keys for persistent cache items.
	/// </summary>
	public static class KnownPersistentCacheKeys
	{
		/// <summary>
		/// Key for the cumulated test result ID.
		/// </summary>
		public const string CumulatedTestResultID = "CumulatedTestResultID";
	}
}
