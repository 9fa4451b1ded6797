/*
 * A set of distinct UI category names built from a sequence, skipping null or empty entries, with
 * a default name from the resources always included.
 */
using System.Collections.Generic;

using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.Sys {
    public class UICategoryNameCollection : HashSet<string> { // non-sorted
        public UICategoryNameCollection(IEnumerable<string> collection) {
            if (null != collection) {
                foreach (string s in collection) {
                    if (string.IsNullOrEmpty(s)) {
                        continue;
                    }

                    this.Add(s);
                }
            }
            // This runs even when collection is null; if the input already held an equal name, the
            // set keeps one copy.
            this.Add(DefaultUICategoryName);
        }


        public static string DefaultUICategoryName {
            get { return Resources.SR_UICategoryNameCollection_DefaultUICategoryName_Standard; }
        }
    }
}
