namespace EvvoRo {
    /// <summary>
    /// Something that can open a page by its URL.
    /// </summary>
    internal interface IOpenUrl {
        void OpenUrl(string url);
    }
}
