/*
 * Typed collection of attribute styles. The constructor that takes a sequence passes it to the
 * base class along with true, then sorts the styles by ascending ID.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public class AttributeStyleCollection : DBObjectCollectionBase<AttributeStyle>
    {
        public AttributeStyleCollection()
        {
        }

        public AttributeStyleCollection(IEnumerable<AttributeStyle> collection)
            : base(collection, true)
        {
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }
    }
}
