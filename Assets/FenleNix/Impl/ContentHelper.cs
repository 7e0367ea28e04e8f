/*
 * Maps a content type name, compared case-insensitively, to RemoteContent.ContentType: image to
 * Image, file to Binary, json to Text; any other name is logged and yields Unknown.
 */
using System;

namespace FenleNix.Impl
{
    public static class ContentHelper
    {
        public static RemoteContent.ContentType ParseContentType(string contentType)
        {
            if (contentType.ToLower() == "image")
            {
                return RemoteContent.ContentType.Image;
            }
            if (contentType.ToLower() == "file")
            {
                return RemoteContent.ContentType.Binary;
            }
            if (contentType.ToLower() == "json")
            {
                return RemoteContent.ContentType.Text;
            }

            Log.E("Unknown content type: " + contentType);
            return RemoteContent.ContentType.Unknown;
        }
    }
}
