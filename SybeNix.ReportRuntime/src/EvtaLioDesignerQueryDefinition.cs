/*
 * Holds a query name and its text, and CopyFrom overwrites both with another instance's values.
 */
namespace SybeNix.ReportRuntime.Code {
    public class EvtaLioDesignerQueryDefinition {

		
		// Methods
		public void CopyFrom(EvtaLioDesignerQueryDefinition source) {
			Name = source.Name;
			Query = source.Query;
		}


        // Properties
        public string Name { get; set; }

        public string Query { get; set; }

    }
}
