namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// Base class for QuickStyleFieldPropertyGridProviders providing Generic types.
    /// </summary>
    public abstract class QuickStyleFieldPropertyGridProviderGenericBase : QuickStyleFieldPropertyGridProviderBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        protected QuickStyleFieldPropertyGridProviderGenericBase(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }
    }
}
