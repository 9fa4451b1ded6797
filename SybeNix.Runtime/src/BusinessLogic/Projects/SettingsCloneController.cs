using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// For all settings objects that draw from the project settings store, copies all dynamic settings values.
    /// This is intended to migrate objects between projects.
    /// </summary>
    public static class SettingsCloneController
    {
        /// <summary>
        /// Copies all dynamic settings from the source to the given object.
        /// </summary>
        public static void CopySettingsFrom(DBObjectBase dbObjectBase, Project destinationProject, IDynamicSettingsProvider source)
        {
            // The target object must implement IDynamicSettingsProvider; otherwise an
            // InvalidCastException is thrown and nothing is copied.
            var dynamicSettingsProvider = dbObjectBase as IDynamicSettingsProvider;
            if (dynamicSettingsProvider != null)
            {
                // The object is stored first when it is still empty, so the settings written below
                // have a persisted owner.
                dbObjectBase.StoreIfEmpty();

                IDynamicSettingsProvider idsp = dynamicSettingsProvider;
                // All three scopes are copied: project-wide, per user and per user and machine.
                idsp.DynamicSettings.SetAll(source.DynamicSettings.GetAll());
                idsp.DynamicSettingsUser.SetAll(source.DynamicSettingsUser.GetAll());
                idsp.DynamicSettingsUserMachine.SetAll(source.DynamicSettingsUserMachine.GetAll());

                // Values are flushed only after every scope has been set.
                idsp.DynamicSettings.Flush();
                idsp.DynamicSettingsUser.Flush();
                idsp.DynamicSettingsUserMachine.Flush();

            }
            else
            {
                throw new InvalidCastException(Properties.Resources.SettingsCloneController_CopyAttachmentsFrom_Object_cannot_be_casted_to_dynamic_settings_provider_aware_interface_);
            }
        }
    }
}
