// Stand-in for the HTML-edit control code: how the image folder placeholder of stored HTML is expanded,
// written from the callers in this repository. The callers use many names of older and newer versions; each is kept.
namespace ZetaHtmlEditControl.Code.Html;

public enum ImageExpandMode
{
    // The placeholder stays as it is.
    None,
    KeepPlaceHolders,
    FallBackToKeepPlaceHolders,
    MakeNothing,
    DontExpand,
    Never,

    // The placeholder becomes the image folder (its URL, or the file URL of its path); for ExpandPlaceHolder and the names
    // equal to it, the object's expansion maps the folder through the host's inline image URL converter.
    ExpandPlaceHolder,
    Expand = ExpandPlaceHolder,
    FullPath = ExpandPlaceHolder,
    Absolute = ExpandPlaceHolder,
    ExpandAbsolutePath,
    ExpandBaseURL,
    ToAbsolute,
    ToAbsolutePath,
    ConvertPlaceHoldersToAbsoluteImagePath,
    EditorRelativeAbsolutePath,
    Full,
    FileName,
    Auto,
    Visible,
    Replace,
    InPlaces,
    Server,
    Web,
    Local,
    ItemIDsToUrls,
    ForDirectBrowserNavigationOrReding,
    OnlyXYizeGrowableImagesOrFollowParentExpansionSettings,
    FitWidthIfLargerThanDocument,

    // The images are put into the HTML as data URLs.
    ToEmbeddedSource,

    // The images are removed.
    Strip_all_Images
}
