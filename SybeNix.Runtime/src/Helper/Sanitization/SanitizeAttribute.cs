/*
 * Marks a member with a PlainText flag. The flag is set through the constructor (default false) or
 * the property. This type only carries the flag; it reads nothing itself.
 */
using System;


namespace SybeNix.Runtime.Code.Helper.Sanitization
{
    public sealed class SanitizeAttribute : Attribute
    {
        #region Constructors

        public SanitizeAttribute(bool plainText = false)
        {
            PlainText = plainText;
        }

        #endregion

        #region Properties

        public bool PlainText { get; set; }

        #endregion
    }
}
