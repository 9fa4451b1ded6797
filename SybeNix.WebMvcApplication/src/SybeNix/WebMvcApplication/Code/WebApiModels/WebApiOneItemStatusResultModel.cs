/*
 * A counted result entry: a result name, its mode and how many cases had it.
 */
namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiOneItemStatusResultModel
    {
        public string Mode { get; set; }
        public string Name { get; set; }
        public int Count { get; set; } // e.g. 2 passed
    }
}
