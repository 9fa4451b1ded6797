/*
 * Maps image folder paths both ways between pseudo URLs and real URLs.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Base
{
    public interface IInlineImageUrlConverter
    {
        string MapImageFolderPathFromPseudoUrlToRealUrl(string folderPath);
        string MapImageFolderPathFromRealUrlToPseudoUrl(string realUrl);
    }
}
