/*
 * Keeps a most-recently-used list of project file and folder paths as one delimited string in a
 * key-value store. Every operation reloads the list from storage, edits it and writes the whole
 * string back, so no list is held in memory between calls. When no storage object is given, the
 * key-only PersistanceHelper overloads are used instead.
 */
using System;
using System.Collections.Generic;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

using ZetaShortPaths;

namespace SybeNix.Main.AppHost {
    public class MruController {
        private IPersistentPairStorage _storage;
        private string _storageKey;
        /// <summary>
        /// The cap is applied only when loading, so an add can save 17 entries; the 17th is dropped
        /// the next time the list is read.
        /// </summary>
        private const int MruMaxMruItems = 16;

        // MRU LIST -----------------------------------------
        public MruController(IPersistentPairStorage storage, string storageKey) {
            _storage = storage;
            _storageKey = storageKey;
        }

        /// <summary>
        /// Returns the stored paths in saved order, which is newest first when written by
        /// addMruProjectFile. A missing value restores as an empty string, and RemoveEmptyEntries
        /// turns that, and any doubled delimiters, into an empty list.
        /// </summary>
        internal string[] coreLoadMruProjectFiles() {
            List<string> retVal = new List<string>(ConvertHelper.ToString(
                (_storage == null
                    ? PersistanceHelper.RestoreValue(_storageKey, string.Empty)
                    : PersistanceHelper.RestoreValue(_storage, _storageKey, string.Empty)),
                string.Empty).Split(new string[] { "###~~~###" }, StringSplitOptions.RemoveEmptyEntries));

            // Trims from the end, so the oldest entries go first; for example, 20 stored paths
            // come back as 16.
            while (retVal.Count > MruMaxMruItems) {
                retVal.RemoveAt(retVal.Count - 1);
            }

            return retVal.ToArray();
        }

        private void coreStoreMruProjectFiles(string[] paths) {
            // A null array is stored as an empty string, which loads back as an empty list.
            string s = paths == null || paths.Length < 0
                ? string.Empty
                : string.Join("###~~~###", paths);

            if (_storage == null) {
                PersistanceHelper.SaveValue(_storageKey, s);
            } else {
                PersistanceHelper.SaveValue(_storage, _storageKey, s);
            }
        }

        internal void addMruProjectFile(ZspFileOrDirectoryInfo fileOrFolder) {
            string file = fileOrFolder?.FullName;
            if (!string.IsNullOrEmpty(file)) {
                List<string> files = new List<string>(coreLoadMruProjectFiles());
                for (int i = 0; i < files.Count; i++) {
                    // Matching ignores case, and only the first match is removed, so an existing
                    // entry moves to the front instead of being duplicated.
                    if (string.Compare(files[i], file, StringComparison.OrdinalIgnoreCase) == 0) {
                        files.RemoveAt(i);
                        break;
                    }
                }

                // A path that no longer exists on disk is only removed here, never re-added.
                if (System.IO.File.Exists(file) || System.IO.Directory.Exists(file)) {
                    files.Insert(0, file);
                }

                coreStoreMruProjectFiles(files.ToArray());
            }
        }

        internal void RemoveMruProjectFile(ZspFileOrDirectoryInfo fileOrFolder) {
            string file = fileOrFolder?.FullName;
            if (!string.IsNullOrEmpty(file)) {
                List<string> files = new List<string>(coreLoadMruProjectFiles());
                for (int i = 0; i < files.Count; i++) {
                    if (string.Compare(files[i], file, StringComparison.OrdinalIgnoreCase) == 0) {
                        files.RemoveAt(i);
                        break;
                    }
                }

                coreStoreMruProjectFiles(files.ToArray());
            }
        }

        internal void Clear() {
            coreStoreMruProjectFiles([]);
        }

        private string[] GetFiles() {
            List<string> files = new List<string>(coreLoadMruProjectFiles());
            return files.ToArray();
        }

        /// <summary>
        /// Counts entries after the 16-item cap, not the raw stored string.
        /// </summary>
        public int GetCount() {
            return GetFiles().Length;
        }
    }
}
