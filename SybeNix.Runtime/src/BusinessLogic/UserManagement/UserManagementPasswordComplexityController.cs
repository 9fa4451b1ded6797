/*
 * Checks a password against the project's user management settings and gives a message when it is
 * rejected. The password is trimmed first, then the length rule runs, then the optional criteria
 * regex. When complexity is not enforced, every password passes.
 */
using System;
using System.Text.RegularExpressions;
using Humanizer;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public sealed class UserManagementPasswordComplexityController
{
    private readonly Project bel;

    public UserManagementPasswordComplexityController(Project project)
    {
        this.bel = project;
    }

    public bool DoesFulfillPasswordComplexity(string password, out string errorMessage)
    {
        // Null becomes empty and surrounding spaces are dropped, so "  ab1 " is measured as 3
        // characters.
        password = (password ?? string.Empty).Trim();
        var settings = this.bel.Settings.UserManagementSettings;

        if (settings.EnforcePasswordComplexity)
        {
            // MinNumberOfDigits is compared with the total length: with 8 and a 5-character
            // password the message reports 8 and 5 characters, worded through Humanizer's
            // ToQuantity.
            if (settings.MinNumberOfDigits > 0
                && password.Length < settings.MinNumberOfDigits)
            {
                errorMessage = string.Format(
                    global::SybeNix.Runtime.Properties.Resources.PasswordTooShort,
                    global::SybeNix.Runtime.Properties.Resources.OneCharacter.ToQuantity(settings.MinNumberOfDigits, ShowQuantityAs.Numeric),
                    global::SybeNix.Runtime.Properties.Resources.OneCharacter.ToQuantity(password.Length, ShowQuantityAs.Numeric));
                return false;
            }

            // A blank regex leaves length as the only rule.
            if (string.IsNullOrWhiteSpace(settings.PasswordCriteriaRegex))
            {
                errorMessage = null;
                return true;
            }

            // Regex.IsMatch accepts a match anywhere in the password unless the pattern is
            // anchored.
            if (Regex.IsMatch(password, settings.PasswordCriteriaRegex))
            {
                errorMessage = null;
                return true;
            }

            // A configured message is used after trimming; a blank one falls back to the
            // PasswordTooSimple resource.
            errorMessage = string.IsNullOrWhiteSpace(settings.ErrorMessageForNonMatchingPasswordCriteriaRegex)
                ? global::SybeNix.Runtime.Properties.Resources.PasswordTooSimple
                : settings.ErrorMessageForNonMatchingPasswordCriteriaRegex.Trim();
            return false;
        }

        errorMessage = null;
        return true;
    }
}
