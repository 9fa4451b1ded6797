using SybeNix.Runtime.Code.Sys.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects
{
    /// <summary>
    /// Interface für Objekte, die sich in ein PropertyGrid eintragen wollen
    /// </summary>
    public interface IPropertyGridInformationProvider
    {
        /// <summary>
        /// Fügt Eigenschaften ein
        /// </summary>
        /// <param name="grid"></param>
        void AddToPropertyGrid(ExtendedPropertyTable grid);
    }
}
