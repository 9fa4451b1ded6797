using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.Clipboard;
using Clipboard = System.Windows.Forms.Clipboard;

/// <summary>
///     For putting Sybenix-Elements to the clipboard and back again.
/// </summary>
/// <remarks>
///     This class can store reqChapter or collections of them in one
///     generic collection, so it is more extendable.
/// </remarks>
public class SybeNixClipboardBase
{
	/// <summary>
	/// A private registered format name keeps this data apart from text and other applications'
	/// data. Registering the same name returns the same format.
	/// </summary>
	private static readonly DataFormats.Format ClipboardFormat = DataFormats.GetFormat("SybeNix.ClipboardItem");
	private const int ClipboardRetryCount = 5;
	/// <summary>
	/// Five tries with 50 ms sleeps between them add at most about 200 ms of blocking on the
	/// calling thread while another process holds the clipboard.
	/// </summary>
	private const int ClipboardRetryDelayMilliseconds = 50;

	#region Upload to Clipboard

	private static void putOnClipboard<T>(int[] items, Type[] types, bool isCopy) where T : DBObjectBase
	{
		ClipboardContent content = new ClipboardContent
		{
			IDs = items,
			Types = types,
			IsCopy = isCopy
		};

		// Writes rethrow after the last failed attempt, so the caller learns that a cut or copy
		// was not stored. Reads instead fall back quietly.
		TryExecuteClipboardOperation("SetData", () =>
		{
			// The content is stored as a string rather than as an object, so only the serialized
			// IDs, types and copy flag cross the clipboard.
			Clipboard.SetData(ClipboardFormat.Name, Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.SerializeToString(content) ?? string.Empty);
			return true;
		}, out _, false, true);
	}

	/// <summary>
	///     Puts one reqChapter on the clipboard.
	/// </summary>
	/// <param name="item">TestElement to put on the clipboard.</param>
	/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
	public static void PutOnClipboard<T>(T item, bool isCopy) where T : DBObjectBase
	{
		// A null item is stored as ID 0. Readers drop IDs that are not positive, so this comes
		// back as an empty ID list.
		putOnClipboard<T>(
			new[]
			{
				item?.ID ?? 0
			},
			new[] {typeof(T)},
			isCopy);
	}

	/// <summary>
	///     Puts an reqChapter collection to the clipboard.
	/// </summary>
	/// <param name="items">A collection of reqChapters to put on the clipboard.</param>
	/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
	public static void PutOnClipboard<T>(DBObjectCollectionBase<T> items, bool isCopy) where T : DBObjectBase
	{
		// Types are taken per element, so a subclass element is stored under its runtime type and
		// may not match a read for the base type.
		putOnClipboard<T>(items.ToIDArray(), items.ToTypeArray(), isCopy);
	}

	/// <summary>
	///     Puts an reqChapter collection to the clipboard.
	/// </summary>
	/// <param name="items">A collection of reqChapters to put on the clipboard.</param>
	/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
	public static void PutOnClipboard<T>(T[] items, bool isCopy) where T : DBObjectBase
	{
		List<int> idArray = new List<int>();
		List<Type> typeArray = new List<Type>();
		foreach (T item in items)
		{
			idArray.Add(item.ID);
			// This records the runtime type and not T. A read for T only matches elements whose
			// exact type is T.
			typeArray.Add(item.GetType());
		}

		putOnClipboard<T>(idArray.ToArray(), typeArray.ToArray(), isCopy);
	}

	#endregion

	#region Download from Clipboard

	[Serializable]
	private class ClipboardContent
	{
		public int[] IDs;
		public bool IsCopy;
		public Type[] Types;
	}

	/// <summary>
	///     Reads a List<int> of IDs from Clipboard
	/// </summary>
	/// <remarks>
	///     Normaly it is filled with the TestElements the have been loaded from the database before.
	/// </remarks>
	/// <param name="itemIDs">Item IDs</param>
	/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
	/// <returns>True, if clipboard contained an reqChapter Collection, otherwise false.</returns>
	public static bool GetFromClipboard<T>(out List<int> itemIDs, out bool isCopy) where T : DBObjectBase
	{
		if (TryGetClipboardContent<T>(ForWhat.CutOrCopy, out ClipboardContent content))
		{
			// Only positive IDs are kept, so the list can be empty even when the method returns
			// true.
			itemIDs = content.IDs?.Where(id => id > 0).ToList() ?? new List<int>();
			isCopy = content.IsCopy;
			return true;
		}

		itemIDs = new List<int>();
		isCopy = false;
		return false;
	}

	/// <summary>
	///     Reads a List<int> of IDs from Clipboard
	/// </summary>
	/// <remarks>
	///     Normaly it is filled with the TestElements the have been loaded from the database before.
	/// </remarks>
	/// <param name="item">ID</param>
	/// <param name="isCopy">True, if it is a copy operation otherwise false</param>
	/// <returns>True, if clipboard contained an reqChapter Collection, otherwise false.</returns>
	public static bool GetFromClipboard<T>(out int item, out bool isCopy) where T : DBObjectBase
	{
		bool isOk = GetFromClipboard<T>(out List<int> itemIDs, out isCopy);

		// 0 means no usable ID. The result can still be true when the only stored IDs were
		// filtered out.
		item = (itemIDs != null && itemIDs.Count > 0) ? itemIDs[0] : 0;

		return isOk;
	}
	#endregion

	#region Helper

	/// <summary>
	///     Checks if certain item is on the clipboard.
	/// </summary>
	/// <param name="forWhat">Defines, if it is tested, if it is a cut or copy operation.</param>
	/// <returns>True, if it is on the clipboard, otherwise false.</returns>
	public static bool IsOnClipboard<T>(ForWhat forWhat) where T : DBObjectBase
	{
		return TryGetClipboardContent<T>(forWhat, out _);
	}

	/// <summary>
	///     Checks if certain item is on the clipboard for a cut or copy operation.
	/// </summary>
	/// <returns>True, if it is on the clipboard, otherwise false.</returns>
	public static bool IsOnClipboard<T>() where T : DBObjectBase
	{
		return IsOnClipboard<T>(ForWhat.CutOrCopy);
	}

	private static bool TryGetClipboardContent<T>(ForWhat forWhat, out ClipboardContent content) where T : DBObjectBase
	{
		content = null;

		// A failed ContainsData call is treated the same as an empty clipboard, so it is never an
		// error here.
		if (!TryExecuteClipboardOperation("ContainsData", () => Clipboard.ContainsData(ClipboardFormat.Name), out bool containsData) || !containsData)
			return false;

		if (!TryExecuteClipboardOperation("GetData", () => Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(Clipboard.GetData(ClipboardFormat.Name)), out string data, string.Empty))
			return false;

		// Foreign or malformed data that does not deserialize gives null and is rejected below.
		content = Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.DeserializeFromString<ClipboardContent>(data, true);

		// A null Types array passes this check. The loop below then finds no match and returns
		// false.
		if (content == null || content.Types?.Length == 0)
		{
			content = null;
			return false;
		}

		foreach (Type t in content.Types ?? [])
		{
			// The match is on the exact type, so a subclass entry does not satisfy a request for
			// its base type.
			if (t == typeof(T))
			{
				// ForWhat decides whether cut and copy are treated differently. Any other value
				// throws.
				return forWhat switch
				{
					ForWhat.CopyOnly => content.IsCopy,
					ForWhat.CutOnly => !content.IsCopy,
					ForWhat.CutOrCopy => true,
					_ => throw new ArgumentOutOfRangeException(nameof(forWhat))
				};
			}
		}

		content = null;
		return false;
	}

	private static bool TryExecuteClipboardOperation<T>(string operationName, Func<T> operation, out T result, T fallbackValue = default(T), bool rethrowOnFailure = false)
	{
		for (int attempt = 1; attempt <= ClipboardRetryCount; attempt++)
		{
			try
			{
				// The delegate runs again on every attempt, so it must be side-effect free or
				// repeatable.
				result = operation();

				if (attempt > 1)
				{
					LogCentral.Current.LogInfo($"Clipboard operation '{operationName}' succeeded on retry {attempt}/{ClipboardRetryCount}.");
				}

				return true;
			}
			catch (ExternalException ex)
			{
				if (attempt >= ClipboardRetryCount)
				{
					LogCentral.Current.LogWarn($"Clipboard operation '{operationName}' failed after {ClipboardRetryCount} attempts.", ex);
					if (rethrowOnFailure)
						throw;
				}
				else
				{
					// There is no sleep after the last attempt, so a failure returns at once.
					Thread.Sleep(ClipboardRetryDelayMilliseconds);
				}
			}
		}

		// This is reached only after all attempts have failed without a rethrow, and it returns
		// the caller's fallback value.
		result = fallbackValue;
		return false;
	}

	/// <summary>
	///     The <see cref="ForWhat" /> enumeration defines the different forms of the clipboard action.
	/// </summary>
	public enum ForWhat
	{
		/// <summary>
		///     The test element is a copy of another test element.
		/// </summary>
		CopyOnly,

		/// <summary>
		///     The test element has been cut out of the tree structure (ctrl+X, then ctrl+V)
		/// </summary>
		CutOnly,

		/// <summary>
		///     Can be a copy or a cut element....
		/// </summary>
		CutOrCopy
	}

	#endregion
}
