/*
 * A set of UI category names that always includes the default category from the resources. Null or
 * empty names from the input are skipped.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Sys
{
    public class UICategoryNameCollection : HashSet<string>
    {
        public UICategoryNameCollection(IEnumerable<string> collection)
        {
            if (collection != null)
            {
                foreach (string s in collection)
                {
                    // Duplicates in the input collapse into a single entry because the base type
                    // is a HashSet.
                    if (!string.IsNullOrEmpty(s))
                    {
                        Add(s);
                    }
                }
            }

            // Added last, and the set ignores it if the input already contains the same name.
            Add(DefaultUICategoryName);
        }

        public static string DefaultUICategoryName
        {
            get
            {
                return Resources.SR_UICategoryNameCollection_DefaultUICategoryName_Standard;
            }
        }
    }
}
