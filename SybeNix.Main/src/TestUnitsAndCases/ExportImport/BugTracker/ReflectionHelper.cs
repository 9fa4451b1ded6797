/*
 * Reflection helpers. GetPropertyName takes the member name from a lambda: () => item.Title gives
 * "Title". GetPropertyValue reads a public property by name from an object's runtime type.
 */
using System;
using System.Linq.Expressions;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    public static class ReflectionHelper
    {
        public static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // The cast throws InvalidCastException when the lambda body is not a plain member
            // access, such as a method call.
            var body = ((MemberExpression) expr.Body);
            return body.Member.Name;
        }

        public static object GetPropertyValue(Object element, string propertyName)
        {
            var propInfo = element.GetType().GetProperty(propertyName);
            return propInfo.GetValue(element, null);
        }
    }
}
