using System;
using System.Reflection;

namespace Ralvenor.VoyagerLibrary.Core.Common.IO
{
    public static class FileVersionHelper
    {
        /// <summary>The assembly version of a managed assembly file (BadImageFormatException for any other file).</summary>
        public static Version GetAssemblyVersion(string filePath)
        {
            return AssemblyName.GetAssemblyName(filePath).Version ?? new Version();
        }
    }
}
