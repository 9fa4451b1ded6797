using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
    /// <summary>
    /// Beschreibt, wie ein Datei, das in der Feldliste enthalten ist, auf einem anderen Objekte mit gleichem 
    /// Namen verändert werden muss, sodass derjenige, der seine Attribute anpasst, auch den Überblick behält
    /// </summary>
    public enum AttributeMaterialization
    {
        /// <summary>
        /// Dann erhält das Element, dass die entsprechenden Attribute mit Namen enthält, die gleichnamigen Attribute in der Feldliste
        /// </summary>
        Expand,
        /// <summary>
        /// Dann erhält der Attribut Wert der Feldliste einen Wert vom Attribut Element (und geht dabei verloren!)
        /// </summary>
        Leave
    }
}
