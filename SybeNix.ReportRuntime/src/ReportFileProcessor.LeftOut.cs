// Left out of the build (README): second copies of delegates that build in NeedConnectionCallback.cs and NeedPrecalculateCallback.cs, kept beside ReportFileProcessor.cs.
    #region (public) delegates

    public delegate void NeedConnectionCallback(EvtaLioDesignerDataDefinition definition);

    public delegate void NeedPrecalculateCallback(EvtaLioDesignerDataDefinition definition);

    #endregion
