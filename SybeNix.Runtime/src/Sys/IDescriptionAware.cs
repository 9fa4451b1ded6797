/*
 * Object tied to a Project whose description text can be read raw, as plain text, or as an
 * effective inherited description. The overloads take an ImageExpandMode for image paths.
 */
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.Sys
{
	public interface IDescriptionAware
	{
		Project Project { get; }

		string Description { get; set; }
		bool IsDescriptionEmpty { get; }
		string PlainTextDescription { get; }

		string EffectiveInheritedDescription { get; }
		bool IsEffectiveInheritedDescriptionEmpty { get; }

		string GetDescription(ImageExpandMode expandImagePaths);
		string GetDescriptionRaw(ImageExpandMode expandImagePaths);
		string GetPlainTextDescription(ImageExpandMode expandImagePaths);

		string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths);
	}
}
