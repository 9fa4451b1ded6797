using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Attachments
{
	// The program's own SybeNix.Main.Clipboard namespace would hide the WinForms clipboard here.
	using Clipboard = System.Windows.Forms.Clipboard;

	/// <summary>
	/// Some extension methods for the Clipboard class.
	/// Not defined as Clipboard extensions to make using them more logical.
	/// </summary>
	internal static class ClipboardExtensions
	{
		/// <summary>
		/// Only an ExternalException with this code counts as a temporarily locked clipboard; any
		/// other ExternalException still propagates.
		/// </summary>
		private const int ClipboardCantOpenErrorCode = unchecked((int)0x800401D0);

		/// <summary>
		/// Safely checks whether the clipboard currently contains an image.
		/// </summary>
		/// <returns><c>true</c> if an image could be read; otherwise, <c>false</c>.</returns>
		public static bool SafeContainsImage()
		{
			return SafeContainsImage(Clipboard.ContainsImage);
		}

		/// <summary>
		/// Safely checks whether the clipboard currently contains an image.
		/// </summary>
		/// <param name="containsImage">Delegate used to query clipboard image availability.</param>
		/// <returns><c>true</c> if an image could be read; otherwise, <c>false</c>.</returns>
		internal static bool SafeContainsImage(Func<bool> containsImage)
		{
			try
			{
				return containsImage();
			}
			catch (SEHException ex)
			{
				// A native fault during the query is logged and reported as no image instead of
				// being thrown.
				LogCentral.Current.Warn(ex, "Unable to inspect clipboard image availability.");
				return false;
			}
			catch (ExternalException ex) when (ex.ErrorCode == ClipboardCantOpenErrorCode)
			{
				LogCentral.Current.Warn(ex, "Clipboard is temporarily unavailable while checking image availability.");
				return false;
			}
		}
	}
}
