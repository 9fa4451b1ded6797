using System.Data.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
}
