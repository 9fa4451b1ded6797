namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
	/// <summary>
	/// Defines interface for a provider of dynamic settings.
	/// </summary>
	public interface IDynamicSettingsProvider
	{
		#region Properties (7)


		/// <summary>
		/// Dynamic Settings.
		/// </summary>
		ISettingsArrayAccess DynamicSettings { get; }

		
		/// <summary>
		/// Dynamic settings for the user.
		/// </summary>
		ISettingsArrayAccess DynamicSettingsUser { get; }



		/// <summary>
		/// Dynamic settings for the user per machine.
		/// </summary>
		ISettingsArrayAccess DynamicSettingsUserMachine { get; }



		/// <summary>
		/// Parent Provider.
		/// </summary>
		IDynamicSettingsProvider ParentDynamicSettingsProvider { get; }

		
		/// <summary>
		/// Root Provider.
		/// </summary>
		IDynamicSettingsProvider RootSettingsProvider { get;}



		/// <summary>
		/// ID of the owner of the settings object.
		/// </summary>
		int OwnerID { get; }
		
		
		/// <summary>
		/// Typname of the owner.
		/// </summary>
		string OwnerTypeName { get; }
		#endregion Properties
	}
}
