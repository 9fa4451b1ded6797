using System;

namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId
{
	/// <summary>
	/// Holds data stored in cookie
	/// </summary>
	internal sealed class AnonymousIdData
	{
		/// <summary>
		/// Actual anonymous identity
		/// </summary>
		internal string AnonymousId { get; }

		/// <summary>
		/// Expiration date of the data
		/// </summary>
		internal DateTime ExpireDate { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">unique identification string</param>
		/// <param name="timeStamp">Date for this id to expire</param>
		internal AnonymousIdData(string id, DateTime timeStamp)
		{
			// An already expired timestamp gives a null id, while ExpireDate still keeps the
			// original value. The check uses UTC.
			this.AnonymousId = timeStamp > DateTime.UtcNow ? id : null;
			this.ExpireDate = timeStamp;
		}
	}
}
