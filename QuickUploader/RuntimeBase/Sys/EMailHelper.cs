using System.Text;

namespace QuickUploader.RuntimeBase.Sys;

internal static class EMailHelper
{
    /// <summary>
    /// Returns false for a null or empty array; otherwise every entry must pass, and entries are
    /// not split on separators.
    /// </summary>
    public static bool IsValidEMailAddress(string[] emailAddresses)
    {
        if (emailAddresses is not null && emailAddresses.Length > 0)
        {
            // Validate all email addresses are ok.
            return emailAddresses.Select(doIsValidEMailAddress).All(valid => valid);
        }

        return false;
    }

    public static bool IsValidEMailAddress(string emailAddress)
    {
        if (emailAddress is null || emailAddress.Trim().Length <= 0)
        {
            return false;
        }

        // Validate all email addresses are ok.
        var items = SplitEMailAddresses(emailAddress, false);
        if (items.Length > 0)
        {
            return items.Select(doIsValidEMailAddress).All(valid => valid);
        }

        return false;
    }

    /// <summary>
    /// Method to join IEnumerable <see cref="string"/> preventing having to check for last item before joining.
    /// </summary>
    /// <param name="emailAddresses">The email addresses to join.</param>
    /// <returns>Joined string.</returns>
    public static string JoinEMailAddresses(this IEnumerable<string> emailAddresses)
    {
        return emailAddresses == null ? null : string.Join(";", emailAddresses);
    }

    /// <summary>
    /// Splits an email string into a list of valid email addresses.
    /// </summary>
    /// <param name="emailAddress">Input string containing email addresses separated with "," or ";".</param>
    /// <param name="removeInvalid">Remove invalid email addresses from result set</param>
    /// <returns></returns>
    public static string[] SplitEMailAddresses(string emailAddress, bool removeInvalid = true)
    {
        if (string.IsNullOrEmpty(emailAddress))
        {
            return [];
        }

        IEnumerable<string> parsed = tokenize(emailAddress, ['\"'], [';', ',', '\r', '\n']);

        // Duplicates are dropped ignoring case, and the first spelling seen is kept.
        var unique = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (string address in parsed)
        {
            string trimmed = address.Trim();

            if (!string.IsNullOrEmpty(trimmed))
            {
                if (removeInvalid && !doIsValidEMailAddress(address))
                {
                    continue;
                }

                _ = unique.Add(trimmed);
            }
        }

        return [.. unique];
    }

    #region Private Functions

    /// <summary>
    /// Tokenizes a string
    /// </summary>
    /// <param name="input">The string to be parsed.</param>
    /// <param name="quotes">List of Quote characters</param>
    /// <param name="separators">List of Separator characters</param>
    /// <returns>List of items between the separators.</returns>
    private static IEnumerable<string> tokenize(string input, ICollection<char> quotes, IList<char> separators)
    {
        var tokens = new List<string>();
        var parseState = State.None;
        State? processBuffer = null;
        var buffer = new StringBuilder();

        // We append a separator after so that we don't have to do special post buffer checks
        // Since we are only testing for the separator at this point the 'extra' that gets appended will be ignored
        input += separators[0];
        foreach (char ch in input)
        {
            switch (parseState)
            {
                case State.None:
                    if (separators.Contains(ch))
                    {
                        continue;
                    }

                    // The first character of a token is kept in the buffer while the state
                    // switches.
                    parseState = quotes.Contains(ch) ? State.InQuote : State.InSeparator;
                    break;

                case State.InSeparator:
                    if (separators.Contains(ch))
                    {
                        // A separator character is never appended to the buffer: the flush branch
                        // consumes it.
                        processBuffer = State.None;
                    }
                    else if (quotes.Contains(ch))
                    {
                        parseState = State.InQuote;
                    }

                    break;

                case State.InQuote:
                    if (quotes.Contains(ch))
                    {
                        parseState = State.InSeparator;
                    }

                    break;
            }

            if (processBuffer != null)
            {
                string token = buffer.ToString().Trim();
                if (!string.IsNullOrEmpty(token))
                {
                    tokens.Add(token);
                }

                buffer = new StringBuilder();
                parseState = processBuffer.Value;
                processBuffer = null;
            }
            else
            {
                buffer.Append(ch);
            }
        }

        return tokens.ToArray();
    }

    /// <summary>
    /// A simple structural check: exactly one @, a dot somewhere after it but not directly after
    /// it, and no dot in the last two characters. It is not full RFC syntax.
    /// </summary>
    private static bool doIsValidEMailAddress(string emailAddress)
    {
        // E-Mail address could have format "Name <E-Mail>", so pull the email out
        var parsed = extractEMailAddress(emailAddress).Trim();

        if (string.IsNullOrEmpty(parsed))
        {
            return false;
        }

        int atPos = parsed.IndexOf("@", StringComparison.Ordinal);
        if (atPos < 0)
        {
            // No @ symbol. Too simple.
            return false;
        }

        // "." must exist after @
        if ((parsed.LastIndexOf(".", StringComparison.Ordinal) < atPos + 1))
        {
            return false;
        }

        // Don't permit second @.
        if (parsed.IndexOf("@", atPos + 1, StringComparison.Ordinal) > atPos)
        {
            return false;
        }

        // Don't permit "." directly after @.
        if (parsed.Substring(atPos + 1, 1) == ".")
        {
            return false;
        }

        // Don't permit a trailing "."
        if (parsed.Substring(parsed.Length - 2).IndexOf(".", StringComparison.Ordinal) > 0)
        {
            return false;
        }

        return true;
    }

    public static string[] ExtractEMailAddresses(string[] addresses)
    {
        var list = new List<string>();
        if (addresses != null && addresses.Length > 0)
        {
            list.AddRange(addresses.Select(extractEMailAddress).Where(s => !string.IsNullOrEmpty(s)));
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns the text between the first '&lt;' and the first '&gt;' after it; without both, the
    /// whole trimmed input.
    /// </summary>
    private static string extractEMailAddress(string address)
    {
        if (string.IsNullOrEmpty(address))
        {
            return string.Empty;
        }

        address = address.Trim();
        if (string.IsNullOrEmpty(address))
        {
            return string.Empty;
        }

        // remove Name prefix
        int pos1 = address.IndexOf('<');
        int pos2 = address.IndexOf('>');
        if (pos1 >= 0 && pos2 > pos1)
        {
            return address.Substring(pos1 + 1, pos2 - pos1 - 1);
        }

        return address;
    }

    private enum State
    {
        None,
        InSeparator,
        InQuote
    }

    #endregion
}
