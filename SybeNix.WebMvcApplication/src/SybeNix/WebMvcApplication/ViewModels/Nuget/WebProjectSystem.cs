/*
 * Adapts a folder on disk into a NuGet project system so packages can be installed straight into
 * it. File operations come from PhysicalFileSystem, and assembly references are stored as plain
 * files in a bin folder under the root. AddReference, ReferenceExists and RemoveReference all map
 * a reference name to bin/<name> through GetReferencePath, so they agree on one location.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using NuGet;

namespace SybeNix.WebMvcApplication.ViewModels.Nuget
{
    public sealed partial class WebProjectSystem : PhysicalFileSystem, IProjectSystem
    {
        public WebProjectSystem(string root)
            : base(root)
        {
        }

        // Physical File System already implements these

        #region Project Members

        public string ProjectName
        {
            // The root path doubles as the project name.
            get { return Root; }
        }

        private const string BinDir = "bin";

        public void AddReference(string referencePath, Stream stream)
        {
            // Only the file name is kept, so "lib/net40/Foo.dll" lands at bin/Foo.dll under the
            // root.
            string name = Path.GetFileName(referencePath);
            // Gets the full path for the reference
            string path = GetFullPath(GetReferencePath(name));
            AddFile(path, stream);
        }

        public bool IsBindingRedirectSupported { get; private set; }

        private string GetReferencePath(string name)
        {
            return Path.Combine(BinDir, name);
        }

        public bool IsSupportedFile(string path)
        {
            // This is a prefix check, so any path starting with "tools" in any case is rejected,
            // as is a file named web.config in any folder.
            bool supported = !path.StartsWith("tools", StringComparison.OrdinalIgnoreCase) &&
                             !Path.GetFileName(path).Equals("web.config", StringComparison.OrdinalIgnoreCase);

            Logger.Log(MessageLevel.Info, String.Format("IsSupportedFile: {0} = {1}", path, supported));

            return supported;
        }

        public string ResolvePath(string path)
        {
            Logger.Log(MessageLevel.Info, "ResolvePath: " + path);

            return path;
        }

        public FrameworkName TargetFramework
        {
            get
            {
                return VersionUtility.DefaultTargetFramework;
            }
        }

        public bool FileExistsInProject(string path)
        {
            // Checks the disk directly against Root through System.IO.File.
            return File.Exists(Path.Combine(Root, path));
        }

        public bool ReferenceExists(string name)
        {
            string referencePath = GetReferencePath(name);
            return FileExists(referencePath);
        }

        public void RemoveReference(string name)
        {
            DeleteFile(GetReferencePath(name));

            // Delete the bin dir if the folder's empty
            if (!GetFiles(BinDir, recursive: true).Any())
            {
                DeleteDirectory(BinDir);
            }
        }

        #endregion
    }
}
