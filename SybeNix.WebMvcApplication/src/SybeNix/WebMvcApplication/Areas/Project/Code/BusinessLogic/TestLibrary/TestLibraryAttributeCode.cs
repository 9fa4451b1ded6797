/*
 * Declares enums for test library object attributes: the result codes of attribute operations, the
 * mode a request comes through, and how one attribute changed; each starts at an implicit 0.
 */
using Microsoft.AspNetCore.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryAttributeCode
    {
        Succeeded,
        Denied,
        TargetNotFound,
        ObjectAttributesDisabled,
        TooManyItems,
        DuplicateId,
        FieldNotFound,
        AttributeNotFound,
        RequiredValueMissing,
        InvalidValue,
        ValueTooLong,
        NameChangeNotAllowed,
        StyleFieldUnavailable,
    }

    public enum TestLibraryAttributeAccessMode
    {
        /// <summary>
        /// TrustedWeb is 0 and Interface aliases it, so the two compare equal and cannot both be
        /// case labels in one switch.
        /// </summary>
        TrustedWeb,
        Ai,
        PublicGuestOnly,
        // The signed-in web interface.
        Interface = TrustedWeb,
    }

    public enum TestLibraryObjectAttributeChangeKind
    {
        Unchanged,
        Added,
        Updated,
        Overridden,
    }
}
