/*
 * Holds three flags for a quick style field's value handling, all false by default.
 * QuickStyleField.ConvertOrFormatValue reads Convert to choose between converting and formatting.
 * The same object is then passed on unchanged to the field's provider, which receives the other
 * two flags.
 */
using System;
using System.ComponentModel.Design;
using SybeNix.Runtime.Code.Sys.Properties;
using System.Data.Common;

using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using VelbeLio;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    public sealed class ConvertFormFormatInformation
    {
        /// <summary>
        /// When true, ConvertOrFormatValue returns ConvertValue's object result; when false, it
        /// returns FormatValue's string.
        /// </summary>
        public bool Convert { get; set; } = false;
        public bool AllowMarkdown { get; set; } = false;
        public bool IsDuringEditing { get; set; } = false;
    }
}
