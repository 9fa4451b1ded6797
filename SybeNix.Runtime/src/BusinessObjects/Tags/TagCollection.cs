/*
 * A list of tag strings that can be joined into one display string.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessObjects.Tags
{
    public class TagCollection : List<string>
    {
        public TagCollection()
        {
        }

        public TagCollection(int capacity) : base(capacity)
        {
        }

        public TagCollection(IEnumerable<string> collection) : base(collection)
        {
        }

        public string GetUserReadable()
        {
            // Joins with a comma and a space, so ["alpha","beta"] gives "alpha, beta"; an empty
            // list gives string.Empty.
            return Count > 0 ? string.Join(", ", ToArray()) : string.Empty;
        }
    }
}
