using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Tags;

public class TagCloneController
{
	#region Public static functions

	/// <summary>
	/// Copies all tags from a tag aware DB object into another tag aware DB object
	/// </summary>
	/// <param name="dbObjectBase">The object we want to copy the tags to</param>
	/// <param name="source">Original object</param>
	public static void CopyTagsFrom(DBObjectBase dbObjectBase, ITaggable source)
	{
		var taggable = dbObjectBase as ITaggable;

		// The target must implement ITaggable. Otherwise this throws before anything is stored or
		// copied.
		if( taggable == null )
			throw new InvalidCastException(Resources.GeneralCopyHelper_CopyTagsFrom_Object_cannot_be_casted_to_tag_aware_interface_);

		// Runs before the copy, which writes tag rows keyed on the target's ID.
		dbObjectBase.StoreIfEmpty(null);

		TagHelper.CopyTags(source, taggable);
	}

	#endregion
}
