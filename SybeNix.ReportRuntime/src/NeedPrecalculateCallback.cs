/*
 * Declares a callback with the same signature as NeedConnectionCallback, taking an
 * EvtaLioDesignerDataDefinition.
 */
namespace SybeNix.ReportRuntime.Code {
    public delegate void NeedPrecalculateCallback(EvtaLioDesignerDataDefinition definition);
}
