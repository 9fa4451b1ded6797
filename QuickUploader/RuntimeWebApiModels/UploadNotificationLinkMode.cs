/*
 * Chooses which link notifications carry; zero makes Automatic the default.
 */
namespace QuickUploader.RuntimeWebApiModels;

public enum UploadNotificationLinkMode
{
    Automatic = 0,
    Channel = 10,
    Upload = 20,
}
