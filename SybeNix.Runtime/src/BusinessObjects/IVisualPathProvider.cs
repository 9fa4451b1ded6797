namespace SybeNix.Runtime.Code.BusinessObjects
{
    /// <summary>
    /// Hat ein VisualPath (d.h. es kann so dargestellt werden wie im TreeView bzw. ein Ort in der Organisationsstruktur geliefert werden)
    /// </summary>
    public interface IVisualPathProvider
    {
        /// <summary>
        /// Three forms of the object's location in the tree: the full path, the parent's path, and
        /// a numbered full path.
        /// </summary>
        string FullVisualPath { get; }
        string FullVisualParentPath { get; }
        string NumberedFullVisualPath { get; }
    }
}
