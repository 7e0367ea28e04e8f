/*
 * Finishes a text download by opening the downloaded file as a StreamReader and queueing success.
 * If the file cannot be found, it queues failure with the exception text.
 */
using System;
using System.IO;
using FenleNix.Impl;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Task containing methods defining what happens when
     * android returns downloaded text content
     */
    class DownloadTextTask : DownloadContentTask<StreamReader>
    {
        public override void OnDownloadSucceeded(String path)
        {
            StreamReader reader;
            try {
                reader = new StreamReader(new FileStream(path, FileMode.Open));
            }
            catch (FileNotFoundException e) {
                MessageQueue.Instance.PostAction (() => Finish (false, "Can't load file: " + e));
                return;
            }
            
            // The reader is handed to the task result and is not disposed here.
            MessageQueue.Instance.PostAction(() => FinishSuccessfully(reader));
        }
    }
}
