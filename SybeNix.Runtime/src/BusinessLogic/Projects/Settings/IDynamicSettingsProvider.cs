/*
 * Declares a settings provider with three layers of ISettingsArrayAccess, linked to a parent
 * provider and a root provider. An extension property joins the owner's type name and ID into one
 * string for messages.
 */
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    public interface IDynamicSettingsProvider
    {
        ISettingsArrayAccess DynamicSettings { get; }
        ISettingsArrayAccess DynamicSettingsUser { get; }
        ISettingsArrayAccess DynamicSettingsUserMachine { get; }
        IDynamicSettingsProvider ParentDynamicSettingsProvider { get; }
        IDynamicSettingsProvider RootSettingsProvider { get; }

        /// <summary>
        /// OwnerID and OwnerTypeName feed ProvidingContextInfo.
        /// </summary>
        int OwnerID { get; }
        string OwnerTypeName { get; }
    }

    public static class DynamicSettingsProviderExtensions
    {
        /// <summary>
        /// Members in this extension block appear on every IDynamicSettingsProvider. A null
        /// provider throws when OwnerTypeName is read, and a null OwnerTypeName yields a string
        /// that starts with a space, such as " 12".
        /// </summary>
        extension(IDynamicSettingsProvider provider)
        {
            /// <summary>Names the owner of the settings for messages, e.g. "TestRun 12".</summary>
            public string ProvidingContextInfo => $"{provider.OwnerTypeName} {provider.OwnerID}";
        }
    }

    public interface ISettingsArrayAccess
    {
        /// <summary>
        /// Keys and values are both object, so callers cast what they read.
        /// </summary>
        object this[object name] { get; set; }
        MyTuple<object, object>[] GetAll();
        /// <summary>
        /// GetAll and SetAll exchange the whole set of entries as object pairs.
        /// </summary>
        void SetAll(MyTuple<object, object>[] all);
        void Flush();
    }
}
