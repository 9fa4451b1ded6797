/*
 * Totals the byte length of every file under a folder by walking its subfolders depth-first. The
 * Cancelable is checked on entry to each folder and before every 50th file, so a cancel request
 * ends the walk by throwing.
 */
using System.IO;
using System.Linq;

using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.Sys {
    public static class FolderSizeCalculator {

        public static long CalculateSizeOfFolder(string folderPath, Cancelable c) {
            DirectoryInfo d = new DirectoryInfo(folderPath);
            long bytes = DirSize(d, c);
            return bytes;
        }

        static long DirSize(DirectoryInfo d, Cancelable c) {
            ThreadPooling.CancelHelper.CheckThrowCancel(c);
            long bytes = 0;
            int nn = 0;
            foreach (var fi in d.GetFiles()) {
                if (nn % 50 == 0) {
                    ThreadPooling.CancelHelper.CheckThrowCancel(c);
                }
                bytes = bytes + fi.Length;
                nn = nn + 1;
            }
            // Each subfolder's recursive total is added onto this folder's file total.
            bytes = d.GetDirectories().Aggregate(bytes, (current, di) => current + DirSize(di, c));
            return bytes;
        }
    }
}
