/*
 * Bundles the options passed to item-retrieval calls: an ad hoc cache, whether test-run cumulation
 * settings are ignored, the retrieval method, a content filter and a cancellation handle.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common
{
    public class ItemGetInformation
    {
        public AdHocBusinessLogicCache AdHocCache { get; set; }

        public bool IgnoreTestRunCumulationSettings { get; set; }

        public ItemGetMethod ItemGetMethod { get; set; }

        public TestRunContentFilter Filter { get; set; }

        public Cancelable Cancelable { get; set; }
    }
}
