/*
 * Subclasses the standard data-annotation validators so their checks stay the same while error
 * messages come from the AI web localization class instead of each attribute's own format string.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class AiRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// The field name argument is ignored, so every required field shows the same message.
        /// </summary>
        public override string FormatErrorMessage(string name) => AiWebLocalization.FieldRequired;
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class AiStringLengthAttribute : StringLengthAttribute
    {
        public AiStringLengthAttribute(int maximumLength) : base(maximumLength) { }

        public override string FormatErrorMessage(string name) => AiWebLocalization.FieldMaximumLength(MaximumLength);
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class AiRangeAttribute : RangeAttribute
    {
        public AiRangeAttribute(int minimum, int maximum) : base(minimum, maximum) { }

        /// <summary>
        /// Passes the bounds as invariant-culture strings with typeof(long), so RangeAttribute
        /// parses and compares them as long values instead of going through int or double.
        /// </summary>
        public AiRangeAttribute(long minimum, long maximum)
            : base(typeof(long), minimum.ToString(global::System.Globalization.CultureInfo.InvariantCulture), maximum.ToString(global::System.Globalization.CultureInfo.InvariantCulture)) { }

        public override string FormatErrorMessage(string name) => AiWebLocalization.FieldRange(Minimum, Maximum);
    }
}
