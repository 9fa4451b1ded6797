/*
 * Attaches an RGB color to enum fields through an attribute, because an enum value cannot hold a
 * color itself. The static helpers read it back from a value.
 */
using System;
using System.Drawing;

namespace SybeNix.Runtime.Code.Helper.Colors;

/// <summary>
/// RGB 호스트 컬러를 사용하도록 도와줌.
/// 이넘이 값을 속성에 세팅할수가 없어서 변환도우미 클래스.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public sealed class ColorAttribute : Attribute
{
    public ColorAttribute(string htmlColor)
    {
        // A null or empty string gives Color.Empty; any other string is parsed as an HTML color
        // such as "#FF0000" or a named color.
        Color = string.IsNullOrEmpty(htmlColor) ? System.Drawing.Color.Empty : ColorTranslator.FromHtml(htmlColor);
    }
    public ColorAttribute(Color color)
    {
        Color = color;
    }

    public Color Color { get; private set; }
    public string ColorHtml => ColorTranslator.ToHtml(Color);

    public static Color GetColor(object value)
    {
        var attribute = GetAttribute(value);
        return attribute == null ? Color.Empty : attribute.Color;
    }

    public static string GetColorHtml(object value)
    {
        var attribute = GetAttribute(value);
        // With no attribute, black "#000000" is returned, while GetColor gives Color.Empty in the
        // same case.
        return attribute == null ? "#000000" : attribute.ColorHtml;
    }

    public static ColorAttribute GetAttribute(object value)
    {
        // The field is looked up by the name that value.ToString() returns, so value is expected
        // to be a named enum member.
        var field = value.GetType().GetField(value.ToString());
        ColorAttribute[] attributes = (ColorAttribute[])field.GetCustomAttributes(typeof(ColorAttribute), false);

        if (attributes.Length == 0)
            return null;

        return attributes[0];
    }
}
