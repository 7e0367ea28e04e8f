namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// The world map, from which the player picks a location.
    /// </summary>
    public class WorldMapPopup : Popup
    {
        /// <summary>
        /// True once the world map has been loaded, that is once the game is past its start.
        /// </summary>
        public static bool WorldMapLoaded { get; private set; }

        public override void Awake()
        {
            base.Awake();
            WorldMapLoaded = true;
        }
    }
}
