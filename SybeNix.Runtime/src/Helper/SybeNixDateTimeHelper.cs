/*
 * Accepts dates strictly after MinDate and strictly before MaxDate, so a date equal to either
 * bound fails. A null nullable date also fails.
 */
using System;

namespace SybeNix.Runtime.Code.Helper;

public static class SybeNixDateTimeHelper
{
    private static readonly DateTime MinDate = new(1900, 1, 1);
    private static readonly DateTime MaxDate = new(2100, 1, 1);

    public static bool IsDateValid(DateTime date) => (date > MinDate) && (date < MaxDate);

    public static bool IsDateValid(DateTime? date) => date != null && IsDateValid(date.Value);
}
