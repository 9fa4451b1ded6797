/*
 * Selects how e-mail remarks are interpreted; the values are spaced ten apart.
 */
namespace QuickUploader.RuntimeWebApiModels;

public enum UploadEMailAdditionalRemarksMode
{
    Default = 0,
    Automatic = 10,
    ProcessAsMarkdown = 20,
    TreatAsHtml = 30,
    TreatAsPlainText = 40,
}
