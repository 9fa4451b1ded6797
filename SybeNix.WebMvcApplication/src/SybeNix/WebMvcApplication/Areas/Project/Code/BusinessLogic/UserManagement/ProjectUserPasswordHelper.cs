using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// Centralizes project user password validation for web screens and actions.
    /// </summary>
    public static class ProjectUserPasswordHelper
    {
        /// <summary>
        /// Length of the persisted password hash column.
        /// </summary>
        private const int PasswordColumnLength = 250;

        /// <summary>
        /// Minimum clear-text password length required by the project user workflows.
        /// </summary>
        public const int MinimumPasswordLength = 10;

        /// <summary>
        /// Normalizes a password edit value for length checks and hashing.
        /// </summary>
        /// <param name="password">Raw textbox value.</param>
        /// <returns>Trimmed clear-text password value.</returns>
        public static string NormalizePassword(string password)
        {
            // A null value becomes empty, so the length checks below report it as too short rather
            // than throwing.
            return (password ?? string.Empty).Trim();
        }

        /// <summary>
        /// Checks whether a normalized password has enough characters.
        /// </summary>
        /// <param name="password">Raw textbox value.</param>
        /// <param name="minimumLength">Required minimum length. Defaults to <see cref="MinimumPasswordLength"/>.</param>
        /// <returns><c>true</c> when the password is long enough.</returns>
        public static bool HasMinimumLength(string password, int minimumLength = MinimumPasswordLength)
        {
            // Leading and trailing whitespace does not count toward the minimum, so "  abc  " has
            // length 3.
            return NormalizePassword(password).Length >= minimumLength;
        }

        /// <summary>
        /// Reads the configured minimum password length from the project's sign-in policy.
        /// </summary>
        /// <param name="project">Current project whose password rules drive the minimum.</param>
        /// <returns>The minimum password length configured for the project.</returns>
        public static int ReadMinimumLength(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            // Each call builds a new sign-in policy and rereads the rules, so the project's
            // current setting is always used.
            return new SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalSignInPolicy(project).ReadPasswordRules().MinimumPasswordLength;
        }

        /// <summary>
        /// Localized message shown when a password is shorter than the required minimum.
        /// </summary>
        /// <param name="length">Required minimum length.</param>
        /// <returns>The localized minimum-length error text.</returns>
        public static string MinimumLengthMessage(int length)
        {
            return string.Format(LocalFactorText.Get("PasswordLengthError"), length);
        }

        /// <summary>
        /// Returns a localized error when a manually edited password is too short for login.
        /// </summary>
        /// <param name="project">Current project; its configured password rules provide the minimum length.</param>
        /// <param name="password">Raw textbox value.</param>
        /// <returns><c>null</c> when the password is valid; otherwise an error message.</returns>
        public static string CheckLength(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string password)
        {
            return CheckLength(password, ReadMinimumLength(project));
        }

        /// <summary>
        /// Returns a localized error when a manually edited password is too short or too long to hash.
        /// </summary>
        /// <param name="password">Raw textbox value.</param>
        /// <param name="minimum">Required minimum password length.</param>
        /// <returns><c>null</c> when the password is valid; otherwise an error message.</returns>
        public static string CheckLength(string password, int minimum)
        {
            // The same trimmed value is checked here and is the value that gets hashed, so the two
            // cannot disagree.
            string normalized = NormalizePassword(password);
            // The minimum is checked before anything is hashed, so a short password never reaches
            // EncryptString.
            if (normalized.Length < minimum)
                return MinimumLengthMessage(minimum);

            // Anything longer than 250 characters is rejected without hashing.
            if (normalized.Length <= PasswordColumnLength)
            {
                // Only the hashed form is checked against the column, because that is what is
                // stored.
                string hashed = normalized.EncryptString();
                // A null hash is accepted here; only a hash longer than 250 characters produces
                // the storage-limit error.
                if (hashed == null || hashed.Length <= PasswordColumnLength)
                    return null;
            }

            // This one message covers both an over-long clear-text value and an over-long hash.
            return LocalFactorText.Get("PasswordStorageLimit");
        }
    }
}
