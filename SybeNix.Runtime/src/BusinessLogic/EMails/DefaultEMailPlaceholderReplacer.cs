/*
 * Fills placeholders in mail text from a database object. {ElementID} becomes the object's ID in
 * invariant culture, and {ElementName} becomes its TitleIntelligent when it implements ITitle, or
 * empty otherwise. Both {SybeNixProjectName} and {ProjectName} become the project name. Matching
 * is case-sensitive, and null or whitespace text comes back unchanged.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
	public class DefaultEMailPlaceholderReplacer : IEMailPlaceholderReplacer
	{
		private DBObjectBase _obj;

		public DefaultEMailPlaceholderReplacer(DBObjectBase obj)
		{
			_obj = obj;
		}

		string IEMailPlaceholderReplacer.ReplacePlaceholders(string textWithPlaceholders)
		{
			if (string.IsNullOrWhiteSpace(textWithPlaceholders))
			{
				return textWithPlaceholders;
			}
			string text = textWithPlaceholders;
			ITitle obj = _obj as ITitle;
			return text.Replace("{ElementID}", _obj.ID.ToString(CultureInfo.InvariantCulture)).Replace("{ElementName}", (obj == null) ? string.Empty : obj.TitleIntelligent).Replace("{SybeNixProjectName}", _obj.Project.ProjectName).Replace("{ProjectName}", _obj.Project.ProjectName);
		}
	}
}
