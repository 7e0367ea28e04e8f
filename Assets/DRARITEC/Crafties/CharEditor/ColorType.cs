namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// Names a palette swatch; each swatch needs its own value. The colour itself comes from the
    /// swatch's sprite. Mix1 and Mix2 are the two mixing baths.
    /// </summary>
    public enum ColorType
    {
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Violet,
        Pink,
        Brown,
        Black,
        White,
        Mix1,
        Mix2
    }
}
