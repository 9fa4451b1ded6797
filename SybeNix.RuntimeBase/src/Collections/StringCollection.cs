/*
 * A list of strings whose constructor and AddRange treat a null source as nothing to add, where
 * List.AddRange would throw.
 */
using System.Collections.Generic;

namespace SybeNix.RuntimeBase.Code.Collections;

public class StringCollection : List<string>
{
    public StringCollection() : base()
    {
    }

    public StringCollection(IEnumerable<string>? collection) : base()
    {
        if (collection != null)
            this.AddRange(collection);
    }

    public new void AddRange(IEnumerable<string>? collection)
    {
        if (collection != null) base.AddRange(collection);
    }
}
