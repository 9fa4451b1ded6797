/*
 * Pairs a record of ten label strings for result feedback with an ArgumentException subtype that
 * carries a ResultFeedbackError code.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

public sealed record ResultFeedbackLabels(
    string Title,
    string Recipient,
    string Subject,
    string Message,
    string ExternalReference,
    string TestCase,
    string Variant,
    string Result,
    string ResultText,
    string FinishedUtc
);

public sealed class ResultFeedbackException : ArgumentException
{
    /// <summary>
    /// The message is the enum member's name, or its number if undefined, so callers can compare
    /// Code instead of parsing the message.
    /// </summary>
    public ResultFeedbackException(ResultFeedbackError code) : base(code.ToString()) => Code = code;

    public ResultFeedbackError Code { get; }
}
