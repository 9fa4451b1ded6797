/*
 * Cleans user input by reflection over object properties. Trim trims [Trim] string properties, and
 * Sanitize cleans [Sanitize] ones. SanitizeAll covers every readable and writable string,
 * IList<string> and ICollection<string> property, then calls Trim. Each of them changes the object
 * in place and returns it. The string helpers below do the work: SanitizeHtml runs HtmlSanitizer,
 * and ToPlainText then strips any remaining tags. Separate helpers handle file names and URL
 * schemes.
 */
using System;
using System.Text.RegularExpressions;
using AngleSharp;
using AngleSharp.Dom;
using Ganss.Xss;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using SybeNix.RuntimeBase.Code.Sys;

namespace SybeNix.Runtime.Code.Helper.Sanitization;

public static class SanitizeHelper
{
    // 1. Only remove leading & trailing spaces of String objects
    public static T Trim<T>(this T @this)
    {
        if (@this == null)
        {
            return @this;
        }

        var trimProperties = @this.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(TrimAttribute)));
        foreach (var property in trimProperties)
        {
            // The value is cast to string, so [Trim] is only meant for string properties; null
            // values stay null.
            var value = (string)property.GetValue(@this);
            property.SetValue(@this, value?.Trim());
        }

        return @this;
    }

    // 2. [Sanitize] : without plainText conversion
    // 2-2. [Sanitize(PlainText = true/false)] : plainText conversion
    public static T Sanitize<T>(this T @this)
    {
        if (@this == null)
        {
            return @this;
        }

        var sanitizeProps = @this.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(SanitizeAttribute)));
        foreach (var property in sanitizeProps)
        {
            var attribute = (SanitizeAttribute)property.GetCustomAttribute(typeof(SanitizeAttribute));
            var value = (string)property.GetValue(@this);
            // PlainText defaults to false here, so only HTML sanitizing happens unless the
            // attribute asks for plain text.
            property.SetValue(@this, value.SanitizeHtml()?.ToPlainText(attribute?.PlainText ?? false));
        }

        return @this;
    }

    // 3. [SanitizeList] : Sanitize each item.
    public static void SanitizeStringList(this IList<string> @this, bool toPlainText = true)
    {
        if (@this == null) return;
        for (var i = 0; i < @this.Count; i++)
        {
            // Items are replaced by index, so the list must allow setting items; null items stay
            // null.
            @this[i] = @this[i]?.SanitizeHtml()?.ToPlainText(toPlainText);
        }
    }
        
        
    // 4. [SanitizeAll(toPlainText = true)]
    public static T SanitizeAll<T>(this T @this, bool toPlainText = true)
    {
        if (@this == null) return @this;

        // 4.1 sanitize string property.
        var stringProperties = @this.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(string) && p != null && p.CanRead && p.CanWrite);
        foreach (var property in stringProperties)
        {
            // An explicit [Sanitize] PlainText value on the property overrides the toPlainText
            // argument.
            var attribute = (SanitizeAttribute)property.GetCustomAttribute(typeof(SanitizeAttribute));
            var value = (string)property.GetValue(@this);
            property.SetValue(@this, value.SanitizeHtml()?.ToPlainText(attribute?.PlainText ?? toPlainText));
        }

        // 4.2 sanitize IList<string>.
        var stringListProperties = @this.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(IList<string>) && p != null && p.CanRead && p.CanWrite);
        foreach (var property in stringListProperties)
        {
            var attribute = (SanitizeAttribute)property.GetCustomAttribute(typeof(SanitizeAttribute));
            ((IList<string>)property.GetValue(@this)).SanitizeStringList(attribute?.PlainText ?? toPlainText);
        }

        // 4.2 sanitize ICollection<string>
        var oooProperties = @this.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(ICollection<string>) && p != null && p.CanRead && p.CanWrite);
        foreach (var property in oooProperties)
        {
            var attribute = (SanitizeAttribute)property.GetCustomAttribute(typeof(SanitizeAttribute));
            var collection = (ICollection<string>)property.GetValue(@this);
            // Lists are sanitized in place; other collections that are not read-only are copied,
            // sanitized, cleared and refilled, and read-only ones are left as they are.
            if (collection is IList<string> list)
            {
                list.SanitizeStringList(attribute?.PlainText ?? toPlainText);
            }
            else if (collection != null && !collection.IsReadOnly)
            {
                var items = collection.ToList();
                items.SanitizeStringList(attribute?.PlainText ?? toPlainText);
                collection.Clear();
                foreach (var item in items) collection.Add(item);
            }
        }

        // 4.3 Trim()
        Trim(@this);
        // Trim runs last, so [Trim] properties are trimmed after sanitizing.
        return @this;
    }

    // sanitize html string.
    // <script> 제거, html문서에서 사용할 부분.
    public static string SanitizeHtml(this string @this, SanitizeAllows allows = SanitizeAllows.None)
    {
        if (string.IsNullOrWhiteSpace(@this)) return @this;

        var sanitizer = new HtmlSanitizer();
        // When a link is being removed, it is replaced by a span holding its sanitized inner HTML,
        // so the link text is kept and only the anchor is dropped.
        sanitizer.RemovingTag += (_, args) => {
            if (args.Tag.Matches("a"))
            {
                var sanitized = sanitizer.Sanitize(args.Tag.InnerHtml);
                args.Tag.OuterHtml = $"<span>{sanitized}</span>";
                args.Cancel = true;
            }
        };

        // apply <a>, <img> tag options.
        if (!allows.HasFlag(SanitizeAllows.Anchors))
            sanitizer.AllowedTags.Remove("a");

        // Images are removed unless the caller passes the Images flag, and anchors unless Anchors
        // is passed; the default None removes both.
        if (!allows.HasFlag(SanitizeAllows.Images))
            sanitizer.AllowedTags.Remove("img");

        return sanitizer.Sanitize(@this);
    }

    // convert html string to plain text string.
    // 속성페이지에서 출력할 부분.
    public static string ToPlainText(this string @this, bool convert = true)
    {
        // Convert removes everything between angle brackets, for example "<b>Hi</b>" becomes "Hi".
        return string.IsNullOrWhiteSpace(@this) ? @this :
               convert         ? Regex.Replace(@this, @"<[^>]*>", string.Empty) :
                                 @this;
    }

    // 서버에 저장될 파일이름과 관련됨.
    // DB에서 시용하는 FileInfo.CreateName()이랑 차이가 있음.
    public static string SanitizeFileName(this string @this, bool enablePathGetFileName = true, bool removeGuid = false)
    {
        if (string.IsNullOrEmpty(@this))
            return @this;
            
        string fileName = @this;
            
        if (enablePathGetFileName)
            fileName = System.IO.Path.GetFileName(@this);

        // Each invalid file name character becomes '_', and then ".." becomes "__". For example,
        // "../x" with enablePathGetFileName false becomes ".._x" and then "___x".
        var filename = System.IO.Path.GetInvalidFileNameChars().Aggregate(fileName, (current, invalidchar) => current.Replace(invalidchar, '_'))?.Replace("..", "__");
        if (removeGuid)
            filename = filename?.TrimGuidFromFileName();
        return filename;
    }

    public static string SanitizeUrl(this string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Relative URLs are returned unchanged; an absolute URL with a javascript, vbscript or
            // data scheme becomes an empty string.
            Uri uri = new(url, UriKind.RelativeOrAbsolute);
            if (uri.IsAbsoluteUri)
                return uri.Scheme is "javascript" or "vbscript" or "data" ? string.Empty : url;
        }

        return url;
    }
}
