namespace DRARITEC.Crafties.UI
{
    public static class UISpriteExtensions
    {
        /// <summary>
        /// Shows the sprite of that name from the sprite's atlas.
        /// </summary>
        public static void SetSprite(this UISprite sprite, string spriteName)
        {
            sprite.spriteName = spriteName;
        }
    }
}
