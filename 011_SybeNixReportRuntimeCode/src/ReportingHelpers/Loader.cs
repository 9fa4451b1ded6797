using System;
using System.Linq;
using System.Reflection;
using DevExpress.XtraReports.UI;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportingHelpers
{
    /// <summary>
    /// Called once at a program's start: loads the report runtime and the report object model, and lets a report
    /// layout that names one of their assemblies with another version find the loaded one.
    /// </summary>
    public static class Loader
    {
        private static bool _isLoaded;

        public static void Load()
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
            var loaded = new[] { typeof(ReportFileProcessor).Assembly, typeof(XtraReport).Assembly };
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                return loaded.FirstOrDefault(assembly => string.Equals(assembly.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            };
        }
    }
}
