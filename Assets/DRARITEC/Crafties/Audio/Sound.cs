namespace DRARITEC.Crafties.Audio
{
    /// <summary>
    /// Every sound effect of the game. Values are stored by the inspector and the items config, so
    /// new ones go at the end.
    /// </summary>
    public enum Sound
    {
        Interaction,
        FryUp,
        ContrabassWork,
        ToasterPush,
        PaintMix3D,
        PaintMix,
        EditorDrop,
        TextureApply,
        HintAppear,
        HintDisappear,
        CharSelect,
        CharPushToPanel,
        PopupShow,
        PopupHide,
        ButtonOrigPlay,
        ButtonCancel
    }
}
