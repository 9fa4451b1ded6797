using System;
using System.Text.RegularExpressions;

using Ralvenor.VoyagerLibrary.Common;

using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
	/// <summary>
	/// AttributeRenderer is used to transform text containing a special notation that involved
	/// attributes and expands attributes into their values
	/// </summary>
	public class AttributeRenderer
	{
		/// <summary>
		/// Maximum number of times the expansion of an attribute value might cause more
		/// attributes to be expanded
		/// </summary>
		private const int MaxLevel = 10;
		/// <summary>
		/// Matches #attribute(Name) or #attribute('Name'), with optional spaces. The name cannot
		/// contain ' or ), and group 1 holds it without the quotes.
		/// </summary>
		private const string Searchpattern = @"#attribute\(\s*\'?([^'\)]+?)\'?\s*\)";


		/// <summary>
		/// Expands the attribute references in the text, search parameter is 'name without quotes)'
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="attributeAware">The attribute aware.</param>
		/// <returns></returns>
		public static string ExpandAttributes(string text, IAttributeAware attributeAware)
		{
			return AttributeRenderer.ExpandAttributes(
				text, 
				attributeAware, 
				AttributeMaterialization.Expand);
		}

		public static string ExpandAttributes(
			string text, 
			IAttributeAware attributeAware,
			AttributeMaterialization attributeMaterialization)
		{
			switch (attributeMaterialization)
			{
				case AttributeMaterialization.Expand:
					return AttributeRenderer.doExpandAttributes(text, attributeAware, 0);
				case AttributeMaterialization.Leave:
					return text;
				default:
					throw new ArgumentOutOfRangeException("attributeMaterialization");
			}
		}


		private static string doExpandAttributes(string text, IAttributeAware attributeAware, int level)
		{
			// Each nested expansion adds a level. An attribute whose value refers to itself
			// therefore throws after 11 passes (levels 0 to 10) instead of recursing forever.
			if (level > AttributeRenderer.MaxLevel)
			{
				throw new Exception(
					String.Format(
						SybeNix.Runtime.Properties.Resources.AttributeRenderer_doExpandAttributes_Nesting_level_too_deep_while_expanding_attributes___0__maximum__,
						AttributeRenderer.MaxLevel));
			}

			// A quick substring check skips the regex for text without placeholders. Null or empty
			// text is returned unchanged.
			if (String.IsNullOrEmpty(text) || !text.Contains("#attribute("))
			{
				return text;
			}

			MatchCollection matches = AttributeRenderer.Rx.Matches(text);

			foreach (Match m in matches)
			{
				string attributeName = m.Groups[1].Value;
				Attribute attribute = AttributeRenderer.doGetAttributeByName(attributeName, attributeAware);

				// Replace swaps every occurrence of the matched text, so repeated placeholders are
				// already gone when later matches come up. An unknown attribute expands to an
				// empty string.
				text = text.Replace(
					m.Value,
					(DBObjectBase.IsNullOrEmpty(attribute)) ? String.Empty :
					AttributeRenderer.doExpandAttributes(attribute.Value, attributeAware, level + 1));
			}

			return text;
		}

		private static Attribute doGetAttributeByName(string attributeName, IAttributeAware attributeAware)
		{
			if (String.IsNullOrEmpty(attributeName) || null == attributeAware)
			{
				return null;
			}
			else
			{
				// Passing true resolves the name through the parent chain as well, so entailed
				// ancestor attributes are found.
				return attributeAware.GetAttribute(attributeName, true);
			}
		}

		private static readonly Regex Rx =
			new Regex(AttributeRenderer.Searchpattern, RegexOptions.Compiled);
	}
}
