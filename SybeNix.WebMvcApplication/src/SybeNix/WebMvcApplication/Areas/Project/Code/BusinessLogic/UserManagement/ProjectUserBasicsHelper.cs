/*
 * Trims optional text into a non-null string, and accepts such text as valid only when it is empty
 * or a bare email address.
 */
using System.Net.Mail;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public static class ProjectUserBasicsHelper
{
    public static string NormalizeText(string? value)
    {
        return (value ?? string.Empty).Trim();
    }

    public static bool IsValidEmailOrEmpty(string? value)
    {
        string normalizedValue = NormalizeText(value);

        // Null or whitespace-only input counts as valid.
        if (normalizedValue.Length == 0)
        {
            return true;
        }

        try
        {
            var mailAddress = new MailAddress(normalizedValue);

            // MailAddress also parses display-name forms, so requiring its Address to equal the
            // input rejects them.
            return mailAddress.Address.Equals(normalizedValue, StringComparison.OrdinalIgnoreCase);
        }
        catch (FormatException)
        {
            return false;
        }
    }
}
