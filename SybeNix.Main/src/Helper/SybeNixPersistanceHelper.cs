/*
 * Saves and restores the text of skinned combo box, text and memo edits under each control's name
 * through PersistanceHelper, and converts between a plain string dictionary and
 * IPersistentPairStorage in both directions. The dictionary-to-storage direction wraps the
 * dictionary in a private adapter instead of copying it, so writes through the storage change the
 * caller's dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper
{
	public static class SybeNixPersistanceHelper
	{
		public static void SaveState(MyComboBoxEdit control)
		{
			PersistanceHelper.SaveValue(control.Name, control.Text);
		}

		public static void SaveState(MyTextEdit control)
		{
			PersistanceHelper.SaveValue(control.Name, control.Text);
		}

		public static void SaveState(MyMemoEdit control)
		{
			PersistanceHelper.SaveValue(control.Name, control.Text);
		}

		public static void RestoreState(MyComboBoxEdit control)
		{
			// The current text is passed along with the name, and any returned value that is not a
			// string sets the text to null through the as cast.
			control.Text = PersistanceHelper.RestoreValue(control.Name, control.Text) as string;
		}

		public static void RestoreState(MyTextEdit control)
		{
			control.Text = PersistanceHelper.RestoreValue(control.Name, control.Text) as string;
		}

		public static void RestoreState(MyMemoEdit control)
		{
			control.Text = PersistanceHelper.RestoreValue(control.Name, control.Text) as string;
		}

		public static IPersistentPairStorage ToPersistentPairStorage(this Dictionary<string, string> dic)
		{
			return new MyPersistentPairStorageInMemoryWrapper(dic);
		}

		/// <summary>
		/// Copies every name into a new dictionary with its value turned into a string, null
		/// staying null, and a null storage gives an empty dictionary.
		/// </summary>
		public static Dictionary<string, string> ToStringStringDictionary(this IPersistentPairStorage storage)
		{
			var result = new Dictionary<string, string>();
			if (storage != null)
			{
				foreach (string name in storage.GetAllNames())
				{
					result[name] = storage.RetrieveValue(name)?.ToString();
				}
			}
			return result;
		}

		private sealed class MyPersistentPairStorageInMemoryWrapper : IPersistentPairStorage
		{
			private readonly Dictionary<string, string> _dic;

			public MyPersistentPairStorageInMemoryWrapper(Dictionary<string, string> dic)
			{
				// A null dictionary is replaced by a fresh empty one, which the caller then cannot
				// see.
				_dic = dic ?? new Dictionary<string, string>();
			}

			/// <summary>
			/// No external retriever is supported: the getter always returns null and the setter
			/// ignores the value.
			/// </summary>
			RetrieveValueDelegate IPersistentPairStorage.ExternalValueRetriever
			{
				get { return null; }
				set { }
			}

			void IPersistentPairStorage.DeleteValue(string name)
			{
				this._dic.Remove(name);
			}

			void IPersistentPairStorage.Flush()
			{
			}

			string[] IPersistentPairStorage.GetAllNames()
			{
				return this._dic.Keys.Select(k => k).ToArray();
			}

			void IPersistentPairStorage.PersistValue(string name, object value)
			{
				this._dic[name] = value == null ? null : value.ToString();
			}

			object IPersistentPairStorage.RetrieveValue(string name)
			{
				if (!this._dic.TryGetValue(name, out var result))
				{
					return null;
				}

				return result;
			}

			object IPersistentPairStorage.RetrieveValue(string name, object fallBackValue)
			{
				if (!this._dic.TryGetValue(name, out var result))
				{
					return fallBackValue;
				}

				return result;
			}
		}
	}
}
