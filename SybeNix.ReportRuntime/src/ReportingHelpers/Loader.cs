using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using DevExpress.XtraReports.UI;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportingHelpers
{
    /// <summary>
    /// Called once at a program's start, before reports are loaded: loads the reporting assemblies,
    /// so that the types report layouts and data definitions name can be found, also where a layout
    /// names another version of an assembly than the one loaded.
    /// </summary>
    public static class Loader
    {
        private static int _loaded;

        public static void Load()
        {
            if (Interlocked.Exchange(ref _loaded, 1) == 1) return;

            // Naming a type of each assembly loads it.
            GC.KeepAlive(new[] { typeof(XtraReport), typeof(ReportFileProcessor) });
            AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => string.Equals(assembly.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            };
        }
    }
}
