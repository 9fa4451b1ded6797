using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    /// <summary>
    /// Diese Schnittstelle beschreibt Objekte, die in der Lage sind, Anhänge zu speichern.
    /// </summary>
    public interface IAttachmentAware : ISimpleAttachmentAware
    {
        /// <summary>
        /// Die Attachments
        /// </summary>
        AttachmentCollection Attachments { get; }

        /// <summary>
        /// Kann jetzt eine Speicherung durchgeführt werden
        /// </summary>
        bool CanStore { get; }

        /// <summary>
        /// Nur dann speichern, wenn es nötig ist.
        /// </summary>
        void StoreIfEmpty();

        /// <summary>
        /// Löscht alle Anhänge von diesem Element
        /// </summary>
        void DeleteAllAttachments();
    }
}
