using System;
using System.IO;
using System.Text;

namespace SybeNixSetupHelperLibrary.Helper
{
    /// <summary>
    /// A Windows shortcut (.lnk), written in the shell link binary format: the header, the link
    /// information with the target's local path (or, for a "\\server\share\…" target, its network
    /// share and the rest of the path), the working folder and the arguments.
    /// </summary>
    public sealed class ShellLink
    {
        private const uint HasLinkInfo = 0x02, HasWorkingDir = 0x10, HasArguments = 0x20, IsUnicode = 0x80;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        public string Target { get; set; }

        public string WorkingDirectory { get; set; }

        public string Arguments { get; set; }

        public void Save(string filePath)
        {
            if (string.IsNullOrEmpty(Target)) throw new InvalidOperationException("The shortcut has no target.");

            var flags = HasLinkInfo | IsUnicode;
            if (!string.IsNullOrEmpty(WorkingDirectory)) flags |= HasWorkingDir;
            if (!string.IsNullOrEmpty(Arguments)) flags |= HasArguments;

            using (var writer = new BinaryWriter(File.Create(filePath)))
            {
                // Header: size, class id, flags, attributes, three file times, file size, icon index,
                // show command (normal window), hot key and three reserved fields.
                writer.Write(0x4C);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(0);
                writer.Write(new byte[24]);
                writer.Write(0);
                writer.Write(0);
                writer.Write(1);
                writer.Write((ushort)0);
                writer.Write(new byte[10]);

                writer.Write(linkInfo(Target));

                if ((flags & HasWorkingDir) != 0) writeString(writer, WorkingDirectory);
                if ((flags & HasArguments) != 0) writeString(writer, Arguments);

                // The terminal block of the (empty) extra data.
                writer.Write(0);
            }
        }

        private static byte[] linkInfo(string target)
        {
            var ansi = Encoding.Default;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            const int headerSize = 0x1C;

            if (target.StartsWith(@"\\"))
            {
                // \\server\share\rest: the share goes into the network link, "rest" is the suffix.
                var shareEnd = target.IndexOf('\\', target.IndexOf('\\', 2) + 1);
                var netName = shareEnd < 0 ? target : target.Substring(0, shareEnd);
                var suffix = zeroTerminated(ansi.GetBytes(shareEnd < 0 ? string.Empty : target.Substring(shareEnd + 1)));
                var netNameBytes = zeroTerminated(ansi.GetBytes(netName));
                var networkLinkSize = 0x14 + netNameBytes.Length;

                writeLinkInfoHeader(writer, headerSize + networkLinkSize + suffix.Length, 0x2, 0, 0, headerSize, headerSize + networkLinkSize);
                // Network link: size, flags, net name offset, device name offset, provider type.
                writer.Write(networkLinkSize);
                writer.Write(0);
                writer.Write(0x14);
                writer.Write(0);
                writer.Write(0);
                writer.Write(netNameBytes);
                writer.Write(suffix);
            }
            else
            {
                var basePath = zeroTerminated(ansi.GetBytes(target));
                const int volumeIdSize = 0x11;

                writeLinkInfoHeader(writer, headerSize + volumeIdSize + basePath.Length + 1, 0x1, headerSize, headerSize + volumeIdSize, 0, headerSize + volumeIdSize + basePath.Length);
                // Volume: size, drive type (fixed), serial number, label offset, empty label.
                writer.Write(volumeIdSize);
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(basePath);
                writer.Write((byte)0);
            }

            writer.Flush();
            return stream.ToArray();
        }

        private static void writeLinkInfoHeader(BinaryWriter writer, int size, int flags, int volumeIdOffset, int localBasePathOffset, int networkLinkOffset, int commonPathSuffixOffset)
        {
            writer.Write(size);
            writer.Write(0x1C);
            writer.Write(flags);
            writer.Write(volumeIdOffset);
            writer.Write(localBasePathOffset);
            writer.Write(networkLinkOffset);
            writer.Write(commonPathSuffixOffset);
        }

        private static byte[] zeroTerminated(byte[] bytes)
        {
            var result = new byte[bytes.Length + 1];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            return result;
        }

        private static void writeString(BinaryWriter writer, string value)
        {
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
