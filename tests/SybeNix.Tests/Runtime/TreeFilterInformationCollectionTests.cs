/*
 * Checks that building a TreeFilterInformationCollection from an array of two filters, told apart
 * only by ObjectID, gives a Count of two.
 */
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using Xunit;

namespace SybeNix.Tests.Runtime;

public class TreeFilterInformationCollectionTests
{
    [Fact]
    public void A_collection_is_made_from_two_filters()
    {
        var collection = new TreeFilterInformationCollection([new TreeFilterInformation { ObjectID = "a" }, new TreeFilterInformation { ObjectID = "b" }]);

        Assert.Equal(2, collection.Count);
    }
}
