namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles
{
	/// <summary>
	/// Objects implementing this interface can have a default
	/// QuickStyle (for example TestUnits).
	/// </summary>
	public interface IQuickStyleDefaultAware
	{
		#region Properties (4)

		/// <summary>
		/// Default style for new objects. May be null.
		/// </summary>
		QuickStyle DefaultQuickStyleForNewTestCases { get; set; }

		/// <summary>
		/// Returns the effective style for new objects, i.e. if
		/// it's own style is null, the parent's style.
		/// </summary>
		QuickStyle EffectiveDefaultQuickStyleForNewTestCases { get; }

		/// <summary>
		/// Returns the parent object.
		/// </summary>
		IQuickStyleDefaultAware Parent { get; }

		/// <summary>
		/// Returns all children.
		/// </summary>
		IQuickStyleDefaultAware[] Children { get; }
		#endregion Properties

		#region Methods (1)

		/// <summary>
		/// Should just store the data in the database. 
		/// </summary>
		void StoreDefaultQuickStyleForNewTestCases();
		#endregion Methods
	}
}
