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
    // equal to it, the object's expansion maps the folder through the host's inline image URL converter. The names equal
    // to it are those with which the items' Description properties expand their text for display.
    ExpandPlaceHolder,
    Expand = ExpandPlaceHolder,
    FullPath = ExpandPlaceHolder,
    Absolute = ExpandPlaceHolder,
    Visible = ExpandPlaceHolder,
    ItemIDsToUrls = ExpandPlaceHolder,
    Replace = ExpandPlaceHolder,
    Server = ExpandPlaceHolder,
    Full = ExpandPlaceHolder,
    Web = ExpandPlaceHolder,
    ToAbsolute = ExpandPlaceHolder,
    ExpandBaseURL = ExpandPlaceHolder,
    ExpandAbsolutePath,
    ToAbsolutePath,
    ConvertPlaceHoldersToAbsoluteImagePath,
    EditorRelativeAbsolutePath,
    FileName,
    Auto,
    InPlaces,
    Local,
    ForDirectBrowserNavigationOrReding,
    OnlyXYizeGrowableImagesOrFollowParentExpansionSettings,
    FitWidthIfLargerThanDocument,

    // The images are put into the HTML as data URLs.
    ToEmbeddedSource,

    // The images are removed.
    Strip_all_Images
}
