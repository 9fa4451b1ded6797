/*
 * Declares a callback that returns nothing and is handed an EvtaLioDesignerDataDefinition.
 */
namespace SybeNix.ReportRuntime.Code {
    public delegate void NeedConnectionCallback(EvtaLioDesignerDataDefinition definition);
}
