using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SybeNix.RuntimeFrontend.Helper;

/// <summary>
/// Route values by name, names compared without case.
/// </summary>
internal sealed class RouteValueDictionary() : Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

internal static class TypeHelper
{
    /// <summary>
    /// The public properties of an object, such as an anonymous "new { id = 5 }", as route values;
    /// a dictionary is copied as it is, null gives an empty result.
    /// </summary>
    public static RouteValueDictionary ObjectToDictionary(object values)
    {
        var result = new RouteValueDictionary();
        if (values is IDictionary<string, object> dictionary)
        {
            foreach (var pair in dictionary) result[pair.Key] = pair.Value;
        }
        else if (values != null)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(values)) result[property.Name] = property.GetValue(values);
        }
        return result;
    }
}
