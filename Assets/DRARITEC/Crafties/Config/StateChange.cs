/*
 * One state transition; only Sound gets a default, Interaction, and the other fields keep null or
 * zero values.
 */
namespace DRARITEC.Crafties.Config
{
    using DRARITEC.Crafties.Audio;

    public class StateChange
    {
        public string From;
        public string To;
        public StateChangeKeepStatus KeepStatus;
        public Sound Sound;
        public StateChangeSide ChangeSide;

        public StateChange()
        {
            Sound = Sound.Interaction;
        }
    }
}
