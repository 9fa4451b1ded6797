namespace Ralvenor.VoyagerLibrary.Core.WinForms.Specialized
{
    /// <summary>Casts loosely typed values, such as a tree node's Tag, to the type the caller knows they hold.</summary>
    public static class ObjectCastExtensions
    {
        public static T Cast<T>(this object value) => (T)value;
    }
}
