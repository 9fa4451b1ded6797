namespace SybeNix.DynamicScripting.Code.Core
{
    /// <summary>
    /// Object reachable from a script under a main name and an alternative name.
    /// </summary>
    public interface IScriptObject
    {
        /// <summary>
        /// <para>
        /// 1) Haupt-Namen des Ziels in Skript-Sprache, mit dem es ein Script ansprechen
        /// kann.
        /// </para>
        /// <para>
        /// 2) Dieser Name wird im Skript als direkter Aufruf der mit
        /// [DynamicScriptObject] annotierten Klasse bzw. der mit [DynamicScriptMethod] für
        /// parameterlose Aufrufe annotierten Methode auf Basis dieser Eigenschaft
        /// aufegerufen.
        /// </para>
        /// </summary>
        string NameForScript { get; }

        /// <summary>
        /// <para>
        /// 1) Alternativer, ggf. auch weiterer Name des Ziels in Skript-Sprache. Zum Beispiel
        /// ein englischer Name, wenn der Haupt-Name deutsch ist.
        /// </para>
        /// <para>
        /// 2) Dieser Name wird im Skript als direkter Aufruf der mit
        /// [DynamicScriptObject] annotierten Klasse bzw. der mit [DynamicScriptMethod] für
        /// parameterlose Aufrufe annotierten Methode auf Basis dieser Eigenschaft
        /// aufegerufen.
        /// </para>
        /// </summary>
        string AlternativeNameForScript { get; }
    }
}
