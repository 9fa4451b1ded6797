/*
 * Attaches an image key to a field and reads it back from a value. The value's type is searched
 * for the field named by the value: DeclaredName() is used for enum members and ToString()
 * otherwise. A field without the attribute gives null from both lookups.
 */
using System;

namespace SybeNix.Runtime.Code.Helper;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public sealed class ImageKeyAttribute : Attribute
{
    public ImageKeyAttribute(string imageKey)
    {
        ImageKey = imageKey;
    }

    public string ImageKey { get; private set; }

    public static string GetImageKey(object value)
    {
        return GetAttribute(value)?.ImageKey;
    }

    public static ImageKeyAttribute GetAttribute(object value)
    {
        ImageKeyAttribute[] attributes = (ImageKeyAttribute[])value.GetType().GetField(value is Enum member ? member.DeclaredName() : value.ToString()).GetCustomAttributes(typeof(ImageKeyAttribute), false);

        if (attributes.Length == 0)
        {
            return null;
        }

        return attributes[0];
    }
}
