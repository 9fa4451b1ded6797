/*
 * Private flag values nested in the admin controller; they combine with bitwise OR, and the 4096
 * bit is independent of the low two bits.
 */
using System;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
  public sealed partial class AdminController : AdminMvcBaseController
  {
    [Flags]
    private enum EvtExportLogFlags
    {
      ChannelPath = 1,
      LogFilePath = 2,
      TolerateQueryErrors = 4096, // 0x00001000
    }
  }
}
