/*
 * Lets an object add its own entries to an extended property table.
 */
using SybeNix.Runtime.Code.Sys.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic
{
    public interface IPropertyGridInformationProvider
    {
        void AddToPropertyGrid(ExtendedPropertyTable grid);
    }
}
