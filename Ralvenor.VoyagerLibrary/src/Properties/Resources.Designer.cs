using System.Globalization;
using System.Resources;

namespace Ralvenor.VoyagerLibrary.Core.Data.Properties
{
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("Ralvenor.VoyagerLibrary.Core.Data.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string Str_RalvenorLib_Core_Data_AdoNetBaseHelper_01 => ResourceManager.GetString(nameof(Str_RalvenorLib_Core_Data_AdoNetBaseHelper_01), Culture);

        internal static string TriedTooOften => ResourceManager.GetString(nameof(TriedTooOften), Culture);
    }
}
