using System;

namespace SybeNix.RuntimeBase.Code.Sys
{
	/// <summary>
	/// Carries an optional callback that a catcher can run through PerformAction instead of
	/// reporting the error.
	/// </summary>
	[Serializable]
	public sealed class SilentException : Exception
	{
		public delegate void ActionDelegate();
		private readonly ActionDelegate? _action;

		public SilentException()
		{
		}

		public SilentException(string message, Exception? innerException) : base(message, innerException)
		{
		}

		public SilentException(ActionDelegate? action)
		{
			_action = action;
		}

		public void PerformAction()
		{
			// Does nothing when the exception was created without an action.
			_action?.Invoke();
		}
	}
}
