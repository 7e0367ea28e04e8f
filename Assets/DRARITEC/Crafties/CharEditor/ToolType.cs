namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The editor's tools. The name goes to the statistics as is.
    /// </summary>
    public enum ToolType
    {
        Pen,
        Eraser,
        Tiles,
        PhotoCamera,
        PhotoAlbum
    }
}
