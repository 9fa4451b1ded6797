namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public enum AttributeMaterialization
    {
        Expand,

        Leave,

        All = Expand,
        DatabaseWillAndDoesNotChange = Leave,
        RuntimeInstance = Expand,
        Definitions = Expand,
        WithoutAttributes = Leave,
        CopyValue = Expand,
        CreateObjects = Expand
    }
}
