/*
 * Copies the three dynamic settings scopes (general, user, and user plus machine) from a source
 * provider onto a database object, then flushes them. CopySettingsFrom first makes sure the target
 * has been stored, then sets each target scope from all entries of the matching source scope. An
 * object that is not an IDynamicSettingsProvider, null included, makes it throw
 * InvalidCastException.
 */
using System;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed class SettingsCloneController
    {
        public static void CopySettingsFrom(DBObjectBase dbObjectBase, SybeNix.Runtime.Code.BusinessObjects.Projects.Project destinationProject, IDynamicSettingsProvider source)
        {
            IDynamicSettingsProvider dsp = dbObjectBase as IDynamicSettingsProvider;
            if (dsp != null)
            {
                dbObjectBase.StoreIfEmpty(); // settings always need target ID

                dsp.DynamicSettings.SetAll(source.DynamicSettings.GetAll());
                dsp.DynamicSettingsUser.SetAll(source.DynamicSettingsUser.GetAll());
                dsp.DynamicSettingsUserMachine.SetAll(source.DynamicSettingsUserMachine.GetAll());

                dsp.DynamicSettings.Flush();
                dsp.DynamicSettingsUser.Flush();
                dsp.DynamicSettingsUserMachine.Flush();

                return;
            }

            throw new InvalidCastException(Resources.SettingsCloneController_CopyAttachmentsFrom_Object_cannot_be_casted_to_dynamic_settings_provider_aware_interface_);
        }
    }
}
