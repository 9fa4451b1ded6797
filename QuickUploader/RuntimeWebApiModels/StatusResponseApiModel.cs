/*
 * Carries a single flag reporting whether the requested operation succeeded.
 */
namespace QuickUploader.RuntimeWebApiModels;

public sealed class StatusResponseApiModel
{
    public bool Success { get; set; }
}
