// net48 compat of this assembly: members the code calls that .NET Framework lacks.
#if NETFRAMEWORK
namespace System.Threading
{
    internal static class Net48CoreCompatExtensions
    {
        extension(Interlocked)
        {
            /// <summary>The 'in' form of Interlocked.Read that newer .NET has.</summary>
            public static long Read(in long location) => location; // a 64-bit read is atomic in a 64-bit process
        }
    }
}
#endif
