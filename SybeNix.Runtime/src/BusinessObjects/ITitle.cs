namespace SybeNix.Runtime.Code.BusinessObjects
{
    /// <summary>
    /// Schnittstelle für Objekte, die einen Titel haben bzw. von diesem Objekt abgeleitet werden können.
    /// </summary>
    public interface ITitle
    {
        /// <summary>
        /// Der Titel des Objektes
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Der Titel den man als Textinformationen weiterverarbeiten kann (zur Logausgabe, zur Stringsuche) etc.
        /// </summary>
        string TitleIntelligent { get; }
    }
}
