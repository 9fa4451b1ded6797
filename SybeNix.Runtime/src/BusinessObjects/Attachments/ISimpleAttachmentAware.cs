using System;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    /// <summary>
    /// Diese Schnittstelle beschreibt Objekte, auf die Anhänge derzeit oder aber künftig zeigen können.
    /// </summary>
    public interface ISimpleAttachmentAware
    {
        /// <summary>
        /// Die ID des Objektes
        /// </summary>
        int ID { get; }
        /// <summary>
        /// Der Typ des Objektes
        /// </summary>
        string Type { get; }
        /// <summary>
        /// Das zugehörige Projekt
        /// </summary>
        Project Project { get; }
        /// <summary>
        /// Die vererbten Anhänge
        /// </summary>
        AttachmentCollection EffectiveInheritedAttachments { get; }
    }
}
