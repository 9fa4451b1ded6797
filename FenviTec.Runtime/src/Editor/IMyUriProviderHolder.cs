/*
 * Receives the path of each image file that MyUriProvider writes.
 */
using DevExpress.Office.Services;
using DevExpress.Office.Utils;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    internal interface IMyUriProviderHolder
    {
        void NotifyFileWritten(string filePath);
    }
}
