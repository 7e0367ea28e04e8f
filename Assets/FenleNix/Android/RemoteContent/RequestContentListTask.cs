/*
 * Turns content-list download callbacks into task completion. Success finishes with the content
 * array as the result, and failure finishes with the message.
 */
using System.Collections.Generic;
using FenleNix.RemoteContent;
using System;

namespace FenleNix.Android.RemoteContent
{
    class RequestContentListTask : BasicTask<IEnumerable<IContent>>, IContentListDownloadListener
    {
        public void OnDownloadSucceeded(IContent[] contents)
        {
            FinishSuccessfully(contents);
        }

        public void OnDownloadFailed(String message)
        {
            Finish(false, message);
        }
    }
}
