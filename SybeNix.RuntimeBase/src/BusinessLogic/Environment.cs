using System;

namespace SybeNix.RuntimeBase.BusinessLogic
{
	public static class Environment
	{
		/// <summary>
		/// The folder the running program was started from.
		/// </summary>
		public static string AppBaseFolderPath => AppDomain.CurrentDomain.BaseDirectory;
	}
}
