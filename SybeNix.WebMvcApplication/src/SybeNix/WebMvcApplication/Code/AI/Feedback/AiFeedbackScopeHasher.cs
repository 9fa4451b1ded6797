/*
 * Turns project, actor and subject strings into stable pseudonymous keys. The value is trimmed,
 * limited to 500 characters, prefixed with a fixed label and the kind, then SHA-256 hashed to
 * lowercase hex. Because the kind is part of the input, the same value gives different keys for
 * each kind.
 */
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

public static class AiFeedbackScopeHasher
{
    public static string Project(string value) => Create("project", value);

    public static string Actor(string value) => Create("actor", value);

    public static string Subject(string value) => Create("subject", value);

    private static string Create(string kind, string value)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(value);

        var normalized = value.Trim();

        // The limit applies after trimming, so surrounding whitespace does not count toward the
        // 500 characters.
        if (normalized.Length > 500)
        {
            throw new ArgumentException(
                "Der Feedbackscope ist zu groß.",
                nameof(value));
        }

        var material = "SybeNixManagement.AI.Feedback.v1\r\n" +
            kind + "\r\n" +
            normalized;

        return Convert.ToHexString(
                SHA256.HashData(Encoding.UTF8.GetBytes(material)))
            .ToLowerInvariant();
    }
}
