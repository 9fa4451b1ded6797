namespace SybeNix.WebMain.Code.UI
{
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Basisklasse für alle UserControls mit Core-Load Methode.
    /// </summary>
    public class CoreLoadUserControl : SybeNixUserControlBase
    {
        /// <summary>
        /// Für die Object-View Control (vom UIFramework) besser als Load, OnLoad oder Initialize, da nur die Controls initialized werden.
        /// </summary>
        /// <param name="obj">Welches Objekt anzuzeigen.</param>
        public virtual void CoreLoad(DBObjectBase obj)
        {
        }
    }
}
