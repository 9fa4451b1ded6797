/*
 * Expands placeholders in bug tracker text, first through the host's IPlaceholdersExpander. It
 * then replaces each {CurrentUser.Attribute.Name} token with the current user's cumulated
 * attribute value, or with an empty string when that value is null.
 */
using System;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
	public class ProjectController : BusinessLogicControllerBase
	{
		public ProjectController(Project project)
			: base(project)
		{
		}

		public string ExpandCommonBugTrackerPlaceHolders(string text)
		{
			// Null or empty text is returned unchanged without calling the host.
			if (String.IsNullOrEmpty(text))
			{
				return text;
			}

			// The host must implement IPlaceholdersExpander; the cast throws otherwise.
			text = ((IPlaceholdersExpander)this.Project.Context.Host).ExpandPlaceHolders(text);

			if (text.IndexOf('{') >= 0)
			{
				if (text.IndexOf('}', text.IndexOf('{')) >= 0)
				{
					// Attributes

					var matches = Regex.Matches(text, @"\{CurrentUser\.Attribute\.(.*?)\}");
					if (matches.Count > 0)
					{
						IAttributeAware attributeAwareContext = this.Project.Context.Host.CurrentUser;
						foreach (Match match in matches)
						{
							string attributeName = match.GetEffectiveMatchGroups()[1].Value;
							string attributeValue = this.Project.AttributeManager.GetCumulatedAttributeValue(attributeAwareContext, attributeName) ?? String.Empty;
							// Replace swaps every occurrence of the same token at once.
							text = text.Replace(match.Value, attributeValue);
						}
					}

					return text;
				}

				return text;
			}

			return text;
		}
	}
}
