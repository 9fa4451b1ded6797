/*
 * Declares a search hit with a read-only path and name, settable identity, type and image fields,
 * and a Calculate step.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Search
{
    public interface ISearchResultItem
    {
        string Path { get; }
        
        string Name { get; }
	
	    string UserReadableType { get; set; }
	
	    int ID { get; set; }
	    string UniqueID { get; set; }
	    string TableName { get; set; }
        string ImagePath { get; set; }
        string ImageKey { get; set; }

        void Calculate();
    }
}
