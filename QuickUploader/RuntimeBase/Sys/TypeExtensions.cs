/*
 * Lists a type's public static const fields, including ones inherited through FlattenHierarchy,
 * and reads their values as T, giving null for values of any other type.
 */
using System.Reflection;

namespace QuickUploader.RuntimeBase.Sys;

internal static class TypeExtensions
{
    public static IEnumerable<FieldInfo> GetConstants(this Type type)
        => type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Where(fi => (fi != null) && fi.IsLiteral && !fi.IsInitOnly);

    public static IEnumerable<T> GetConstantsValues<T>(this Type type) where T : class
        => type.GetConstants().Select(fi => fi.GetRawConstantValue() as T);
}
