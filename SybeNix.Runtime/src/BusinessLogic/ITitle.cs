/*
 * An object's editable title and a derived, read-only variant.
 */
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.Runtime.Code.BusinessLogic
{
    public interface ITitle
    {
        string Title { get; set; }
        string TitleIntelligent { get; }
    }
}
