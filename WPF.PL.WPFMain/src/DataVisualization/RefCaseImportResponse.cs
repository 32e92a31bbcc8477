namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// The outcome of importing a reference case from an .xml file (ReferenceSetManager.Import).
    /// </summary>
    public enum RefCaseImportResponse
    {
        NONE,
        CANCELLED,
        FILE_NOT_FOUND,
        METER_TYPE_MISMATCH,
        PARSE_FAILURE
    }
}
