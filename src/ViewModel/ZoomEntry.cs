namespace ExcelAddIn1.ViewModel
{
    /// <summary>
    /// Zoom levels of the plots; each value is the zoom in percent.
    /// </summary>
    public enum ZoomEntry
    {
        ZOOM80 = 80,
    }
}
