using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Linking
{
    /// <summary>
    /// Builds the "garravio://" link of a project element, which UrlSchemeParserRaw reads back.
    /// </summary>
    public static class LinkingHelper
    {
        /// <summary>
        /// "garravio://&lt;table name&gt;/&lt;project short unique ID&gt;/&lt;object ID&gt;"; the short ID is
        /// the one a running client publishes for the project it has open.
        /// </summary>
        public static string GetGarravioLinkToElement(DBObjectBase obj)
        {
            return UrlScheme.Scheme + Uri.EscapeDataString(obj.TableName) + "/" +
                obj.Project.GetUniqueIDShort() + "/" + obj.ID;
        }
    }
}
