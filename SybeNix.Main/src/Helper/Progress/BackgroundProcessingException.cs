/*
 * Sealed, serializable exception with the three usual constructors, each handing its message and
 * inner exception straight to Exception.
 */
using System;

namespace SybeNix.Main.Helper.Progress
{
	[Serializable]
	public sealed class BackgroundProcessingException : Exception
	{
		public BackgroundProcessingException()
		{ }

		public BackgroundProcessingException(String message)
			: base(message)
		{ }

		public BackgroundProcessingException(String message, Exception inner)
			: base(message, inner)
		{ }
	}
}
