namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// Where a scene's saved state is kept in PlayerPrefs.
    /// </summary>
    public static class PlayerPrefsStateSerializerHelper
    {
        public static string SceneKey(string scene)
        {
            return "SceneState_" + scene;
        }
    }
}
