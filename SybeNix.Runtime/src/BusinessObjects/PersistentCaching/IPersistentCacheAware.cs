using System;

namespace SybeNix.Runtime.Code.BusinessObjects.PersistentCaching
{
	/// <summary>
	/// Defines interface for objects that have likely costly to
	/// calculate items, and that may want to persistently cache 
	/// their results, for example in the database.
	/// </summary>
	/// <remarks>
	/// This may achieve huge performance gains for commonly used objects
	/// when very lengthy calculations are involved.
	/// </remarks>
	public interface IPersistentCacheAware
	{
		#region Properties (4)


		/// <summary>
		/// ID.
		/// </summary>
		int ID { get; }


		/// <summary>
		/// Type (i.e. Database-Entity).
		/// </summary>
		string Type { get; }

		/// <summary>
		/// Items.
		/// </summary>
		PersistentCacheItemCollection PersistentCacheItems { get; }


		/// <summary>
		/// Returns whether or not the persistence-provider can store the data.
		/// </summary>
		bool CanStore { get; }
		#endregion Properties


		#region Methods (18)


		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		string GetCacheValueString(string key);
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		int GetCacheValueInteger(string key);
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		long GetCacheValueLong(string key);
		
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		bool GetCacheValueBoolean(string key);
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		decimal GetCacheValueDecimal(string key);
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		DateTime GetCacheValueDateTime(string key);
		
		
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueString(string key, string value);
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueInteger(string key, int value);
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueLong(string key, long value);
		
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueBoolean(string key, bool value);
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueDecimal(string key, decimal value);
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueDateTime(string key, DateTime value);



		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		string[] GetCacheValueStringArray(string key);
		
		/// <summary>
		/// Retrieves a value for the specified key from the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Value.</returns>
		int[] GetCacheValueIntegerArray(string key);
		
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueStringArray(string key, string[] value);
		
		/// <summary>
		/// Sets a value for the specified key in the local cached data.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetCacheValueIntegerArray(string key, int[] value);
	

		
		/// <summary>
		/// Clears the cache for this instance.
		/// </summary>
		void ClearCache();


		/// <summary>
		/// Stores the cached data elements in the persistence medium, only if the elements do not already exist.
		/// </summary>
		void StoreIfEmpty();
		#endregion Methods
	}
}
