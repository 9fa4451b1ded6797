/*
 * Minimal view of an object with attachments: its identity, type, project and inherited
 * attachments.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments
{
    public interface ISimpleAttachmentAware
    {
        int ID { get; }
        string Type { get; }
        Project Project { get; }
        AttachmentCollection EffectiveInheritedAttachments { get; }
    }
}
