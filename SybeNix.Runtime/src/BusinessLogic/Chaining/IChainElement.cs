/*
 * Lets an object join chains: it keeps its chains' unique IDs, settable as a whole or one by one,
 * and describes itself by table, ID, name, type, parent path and status.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Chaining
{
    public interface IChainElement
    {
        Project Project { get; }
        string[] ChainUniqueIDs { get; set; }
        void AddChainUniqueID(string chainUniqueID);
        void RemoveChainUniqueID(string chainUniqueID);
        string ChainItemTableName { get; }
        int ChainItemID { get; }
        string ChainItemName { get; }
        string ChainItemUserReadableType { get; }
        string ChainItemVisualParentPath { get; }
        string ChainItemCustomStatus { get; }
        bool IsHotLinkable { get; }
        string GetAlternativeOpenUrl(Project project);
    }
}
