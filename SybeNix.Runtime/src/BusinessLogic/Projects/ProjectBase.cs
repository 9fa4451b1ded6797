/*
 * Supplies the fixed table names, image-folder path and display name that the shared
 * database-object base uses for projects. It also defines the event data for a project-open check,
 * where the caller fixes the flags and handlers report the result.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public class ProjectBase : DBObjectBase, IProject
    {
        /// <summary>
        /// Relative folder name under which HTML editor inline images for projects are kept.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "Project"; }
        }

        /// <summary>
        /// The full table name and the one-letter short name are a fixed pair for this type.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "Projects";
            }
        }

        public override string ShortTableName
        {
            get
            {
                return "P";
            }
        }

        public override string UserReadableObjectType
        {
            get { return Properties.Resources.SR_Project_UserReadableObjectType_Project; }
        }
    }

    public class ProjectCheckOpenEventArgs : EventArgs
    {
        public ProjectCheckOpenEventArgs(bool alert, bool select)
        {
            Alert = alert;
            Select = select;
        }

        /// <summary>
        /// Starts false; the only settable member, so handlers report their outcome here while
        /// Alert and Select stay as the raiser passed them.
        /// </summary>
        public bool Success { get; set; }

        public bool Alert { get; }

        public bool Select { get; }
    }
}
