/*
 * Callback signature that receives one progress text and returns nothing.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Project
{
    public delegate void ReportProgressDelegate(string text);
}
