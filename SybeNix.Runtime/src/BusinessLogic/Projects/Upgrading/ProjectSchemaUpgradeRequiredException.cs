/*
 * An InvalidOperationException with a fixed message, signalling that a project's schema must be
 * upgraded first.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    public sealed class ProjectSchemaUpgradeRequiredException : InvalidOperationException
    {
        public ProjectSchemaUpgradeRequiredException() : base(
            "Project schema upgrade required.")
        {
        }
    }
}
