using System;
using SybeNix.RuntimeBase.Properties;

namespace SybeNix.RuntimeBase.Code.Sys
{
	/// <summary>
	/// Thrown by members that a type must implement but that have no meaning for it.
	/// </summary>
	[Serializable]
	public sealed class NotApplicableException : NotSupportedException
	{
		public NotApplicableException() : base(Resources.NotApplicable)
		{
		}
	}
}
