namespace SybeNix.Runtime.Code.Sys
{
	/// <summary>
	/// Signals that an object or a value does not pass validation; the message says why.
	/// </summary>
	[Serializable()]
	public class ValidationException : Exception
	{
		public ValidationException()
		{
		}

		public ValidationException(string message)
			: base(message)
		{
		}
	}
}
