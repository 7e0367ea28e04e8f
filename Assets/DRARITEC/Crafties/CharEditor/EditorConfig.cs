namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The character editor's settings, registered in the container. No setting is read yet.
    /// </summary>
    public class EditorConfig
    {
    }
}
