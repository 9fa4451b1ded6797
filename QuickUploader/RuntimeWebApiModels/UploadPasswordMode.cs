/*
 * Chooses how the password is delivered; the zero default includes it in the info mail.
 */
namespace QuickUploader.RuntimeWebApiModels;

public enum UploadPasswordMode
{
    IncludeInInfoMail = 0,
    DoNotSend = 1,
    SendInSeparateMail = 2,
}
