/*
 * Marks string properties for SanitizeHelper.Trim to trim.
 */
using System;

namespace SybeNix.Runtime.Code.Helper.Sanitization;

public sealed class TrimAttribute : Attribute
{
    // Constructor
    public TrimAttribute()
    {
    }
}
