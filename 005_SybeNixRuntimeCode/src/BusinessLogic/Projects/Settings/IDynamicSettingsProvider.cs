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

        int OwnerID { get; }
        string OwnerTypeName { get; }
    }

    /// <summary>
    /// Settings are indexed by a name object. GetAll and SetAll exchange entries as two-object
    /// tuples, so SetAll takes the shape GetAll returns.
    /// </summary>
    public interface ISettingsArrayAccess
    {
        object this[object name] { get; set; }
        MyTuple<object, object>[] GetAll();
        void SetAll(MyTuple<object, object>[] all);
        void Flush();
    }
}
