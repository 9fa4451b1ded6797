/*
 * Callback signature that takes one file-or-directory path and returns nothing.
 */
using ZetaShortPaths;

namespace SybeNix.Main.Backup
{
    public delegate void NeedLoadProjectDelegate(ZspFileOrDirectoryInfo filePath);
}
