#if NETFRAMEWORK
namespace System
{
    internal static class BuiltInReportsNet48Extensions
    {
        extension(Math)
        {
            public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;
        }
    }
}
#endif
