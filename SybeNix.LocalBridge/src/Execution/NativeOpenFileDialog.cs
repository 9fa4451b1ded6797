using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SybeNix.LocalBridge.Execution;

/// <summary>
/// The Windows common open-file dialog (comdlg32), shown by the console host itself because it
/// has no window library. Returns null when the operator cancels.
/// </summary>
internal static class NativeOpenFileDialog
{
    private const int MaximumPathCharacters = 32_768;
    private const int OfnNoChangeDir = 0x00000008;
    private const int OfnPathMustExist = 0x00000800;
    private const int OfnFileMustExist = 0x00001000;
    private const int OfnExplorer = 0x00080000;

    public static string? Show(IEnumerable<string> allowedExtensions)
    {
        // Filter pairs are separated by NUL characters and the list ends with two NULs, e.g.
        // "Allowed files\0*.pdf;*.txt\0\0".
        var patterns = string.Join(";", allowedExtensions.Select(extension => "*" + extension));
        var buffer = Marshal.AllocHGlobal(MaximumPathCharacters * sizeof(char));
        try
        {
            Marshal.WriteInt16(buffer, 0);
            var dialog = new OpenFileName
            {
                StructSize = Marshal.SizeOf<OpenFileName>(),
                Filter = patterns.Length == 0 ? null : $"Allowed files\0{patterns}\0\0",
                File = buffer,
                FilterIndex = 1,
                MaxFile = MaximumPathCharacters,
                Flags = OfnExplorer | OfnFileMustExist | OfnPathMustExist | OfnNoChangeDir
            };
            if (GetOpenFileName(dialog))
            {
                return Marshal.PtrToStringUni(buffer);
            }

            // Error 0 means the operator closed the dialog; any other code is a dialog failure.
            var error = CommDlgExtendedError();
            if (error != 0)
            {
                throw new Win32Exception(error);
            }
            return null;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    [DllImport("comdlg32.dll", EntryPoint = "GetOpenFileNameW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetOpenFileName([In, Out] OpenFileName dialog);

    [DllImport("comdlg32.dll")]
    private static extern int CommDlgExtendedError();

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private sealed class OpenFileName
    {
        public int StructSize;
        public IntPtr Owner;
        public IntPtr Instance;
        public string? Filter;
        public IntPtr CustomFilter;
        public int MaxCustomFilter;
        public int FilterIndex;
        public IntPtr File;
        public int MaxFile;
        public IntPtr FileTitle;
        public int MaxFileTitle;
        public string? InitialDirectory;
        public string? Title;
        public int Flags;
        public short FileOffset;
        public short FileExtension;
        public string? DefaultExtension;
        public IntPtr CustomData;
        public IntPtr Hook;
        public string? TemplateName;
        public IntPtr Reserved;
        public int ReservedFlags;
        public int FlagsEx;
    }
}
