namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// Whole-body poses of a character; the value is the animator's integer "BodyState".
    /// </summary>
    public enum CharacterBodyState
    {
        Stand,
        PlayingContrabass,
        Fishing
    }
}
