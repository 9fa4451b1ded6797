/*
 * Describes a link between a parent and a child query, named by the queries and by paired lists of
 * column names. CopyFrom makes this instance match another one field by field.
 */
using System.Collections.Generic;

namespace SybeNix.ReportRuntime.Code {
    public class EvtaLioDesignerRelationDefinition {
        
        // Methods
        public void CopyFrom(EvtaLioDesignerRelationDefinition source) {
            this.Name = source.Name;
            this.ParentQueryName = source.ParentQueryName;
            this.ChildQueryName = source.ChildQueryName;
            // The column lists are get-only, so they are cleared and refilled rather than
            // replaced. This instance keeps its own list objects, so later edits to one instance's
            // lists leave the other's alone.
            this.ParentColumnNames.Clear();
            this.ParentColumnNames.AddRange(source.ParentColumnNames);
            this.ChildColumnNames.Clear();
            this.ChildColumnNames.AddRange(source.ChildColumnNames);
        }


        // Properties
        public string Name { get; set; }

        public string ParentQueryName { get; set; }

        public string ChildQueryName { get; set; }

        public List<string> ParentColumnNames { get; } = new List<string>();

        public List<string> ChildColumnNames { get; } = new List<string>();

    }
}
