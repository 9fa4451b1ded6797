namespace SybeNix.Runtime.Code.BusinessObjects.Sys
{
	/// <summary>
	/// Interface for objects that have a description.
	/// </summary>
	public interface IDescriptionAware
	{
		#region Properties (5)

		/// <summary>
		/// Description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Whether or not the description is empty.
		/// </summary>
		bool IsDescriptionEmpty { get; }

		/// <summary>
		/// Description as plain text.
		/// </summary>
		string PlainTextDescription { get; }

		/// <summary>
		/// Effective, possibly inherited description.
		/// </summary>
		string EffectiveInheritedDescription { get; }

		/// <summary>
		/// Whether or not the effective inherited description is empty.
		/// </summary>
		bool IsEffectiveInheritedDescriptionEmpty { get; }
		#endregion Properties

		#region Methods (3)

		/// <summary>
		/// Returns the description.
		/// </summary>
		/// <param name="expandImagePaths">If true, expand image paths.</param>
		string GetDescription(bool expandImagePaths);

		/// <summary>
		/// Returns the description as plain text.
		/// </summary>
		/// <param name="expandImagePaths">If true, expand image paths.</param>
		string GetPlainTextDescription(bool expandImagePaths);

		/// <summary>
		/// Returns the effective, possibly inherited description.
		/// </summary>
		/// <param name="expandImagePaths">If true, expand image paths.</param>
		string GetEffectiveInheritedDescription(bool expandImagePaths);
		#endregion Methods
	}
}
