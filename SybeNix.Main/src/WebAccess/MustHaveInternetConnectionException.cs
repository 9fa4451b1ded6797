/*
 * Exception for operations that need a connection. Its Message is derived from Reason: an empty
 * reason gives a generic resource text, a reason that reads like a full sentence is shown
 * unchanged, and any other reason is normalized by make and inserted into a resource format
 * string.
 */
using System;
using System.Text.RegularExpressions;
using SybeNix.Main.Properties;

namespace SybeNix.Main.WebAccess
{
    [Serializable]
    public sealed class MustHaveInternetConnectionException : Exception
    {
        public MustHaveInternetConnectionException(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }

        public override string Message
        {
            get
            {
                if (string.IsNullOrEmpty(Reason))
                {
                    return Resources.MustHaveInternet;
                }
                // Example: "Update check failed." ends with a period but has only three words, so
                // it is not a full sentence and goes through make and MustHaveInternet2.
                if (!isFullSentence(Reason))
                {
                    return string.Format(Resources.MustHaveInternet2, make(Reason));
                }
                return Reason;
            }
        }

        /// <summary>
        /// A full sentence here means it ends with '.' and has at least five whitespace-separated
        /// words after trimming. Whitespace-only input is never one.
        /// </summary>
        private static bool isFullSentence(string reason)
        {
            if (string.IsNullOrWhiteSpace(reason))
            {
                return false;
            }

            if (!(reason.EndsWith(".")))
            {
                return false;
            }

            string[] words = Regex.Split(reason.Trim(), "\\s+");
            return words.Length >= 5;
        }

        private static string make(string reason)
        {
            if (string.IsNullOrWhiteSpace(reason))
            {
                return string.Empty;
            }

            // Example: "  sync needed.. " trims to "sync needed..", loses the trailing periods to
            // give "sync needed", and returns as "sync needed." with exactly one period.
            reason = reason.Trim().TrimEnd('.').Trim();
            return reason + ".";
        }
    }
}
