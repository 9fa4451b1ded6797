/*
 * Bundles the options for getting items: an ad hoc cache, a flag to skip test run cumulation
 * settings, the get method and a cancelable.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common
{
  using BusinessLogic;
  using Ralvenor.VoyagerLibrary.Common.IO;

  public class ItemGetInformation
  {
    public ItemGetInformation()
    {
      // Native is the default; the other settings start at their type defaults.
      ItemGetMethod = ItemGetMethod.Native;
    }

    public AdHocBusinessLogicCache AdHocCache { get; set; }

    public bool IgnoreTestRunCumulationSettings { get; set; }

    public ItemGetMethod ItemGetMethod { get; set; }

    public Cancelable Cancelable { get; set; }
  }
}
