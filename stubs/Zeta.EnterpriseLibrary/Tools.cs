// Stand-in for Zeta.EnterpriseLibrary.Tools, written from the callers in this repository.
using Newtonsoft.Json;

namespace Zeta.EnterpriseLibrary.Tools;

public static class StringHelper
{
    /// <summary>
    /// The object as JSON text (an exception with its type, message, stack trace and inner
    /// exceptions); null stays null.
    /// </summary>
    public static string SerializeToString(object value) => value == null ? null : JsonConvert.SerializeObject(value);
}
