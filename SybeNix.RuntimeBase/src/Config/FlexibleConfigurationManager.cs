/*
 * Builds one shared dictionary of settings by copying the XML app settings and then layering JSON
 * values over them, so a key found in both keeps the JSON value. Null or empty values from either
 * source are skipped, so an empty JSON value never blanks an XML one. Reload rebuilds the
 * dictionary, optionally with extra JSON values, and the indexer reads from it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using MoreLinq;
using SybeNix.RuntimeBase.Properties;
using JetBrains.Annotations;

#nullable enable
namespace SybeNix.RuntimeBase.Code.Config
{
	/// <summary>
	/// Single lazily built instance holding app settings merged from the XML config and JSON
	/// sources.
	/// </summary>
	public sealed class FlexibleConfigurationManager
	{
		/// <summary>
		/// The default Lazy mode builds the instance once, even if the first reads race.
		/// </summary>
		private static readonly Lazy<FlexibleConfigurationManager> PrivateInstance = new Lazy<FlexibleConfigurationManager>(() => new FlexibleConfigurationManager());

		[NotNull]
		public static FlexibleConfigurationManager AppSettings => PrivateInstance.Value;

		public Dictionary<string, string> All { get; } = new Dictionary<string, string>();


		private FlexibleConfigurationManager()
		{
			Reload(null);
		}

		public void Reload(Func<Dictionary<string, string>>? additionalJsonConfigurationValues)
		{
			// Clears first, so during a reload other readers may see a partial or empty
			// dictionary.
			All.Clear();
			Dictionary<string, string> dictionary = FlexibleConfigurationManager.loadXml();
			JsonConfigurationController jsonConfigurationController = new JsonConfigurationController(additionalJsonConfigurationValues);
			Dictionary<string, string> all = jsonConfigurationController.GetAll();
			(from pair in dictionary
				where !string.IsNullOrEmpty(pair.Value)
				select pair).ForEach(delegate(KeyValuePair<string, string> pair)
			{
				All[pair.Key] = pair.Value;
			});
			(from pair in all
				where !string.IsNullOrEmpty(pair.Value)
				select pair).ForEach(delegate(KeyValuePair<string, string> pair)
			{
				// Runs second, so for XML a=1 and JSON a=2 the result is a=2.
				All[pair.Key] = pair.Value;
			});
		}

		[return: System.Diagnostics.CodeAnalysis.NotNull]
		private static Dictionary<string, string> loadXml()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			(from key in ConfigurationManager.AppSettings.AllKeys
				where !string.IsNullOrEmpty(ConfigurationManager.AppSettings[key])
				select key).ForEach(delegate(string? key)
			{
				// A null key would throw when used as a dictionary key, so it is skipped.
				if (key != null)
				{
					result[key] = ConfigurationManager.AppSettings[key];
				}
			});
			return result;
		}

		[return: NotNull]
		public string this[string key] => getValue(key);

		[NotNull]
		private string getValue(string key)
		{
			// Missing keys give null despite the NotNull attribute.
			return All.GetValueOrDefault(key);
		}
	}
}
