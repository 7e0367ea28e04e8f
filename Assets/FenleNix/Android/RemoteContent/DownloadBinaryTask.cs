/*
 * Finishes a binary download by opening the downloaded file as a BinaryReader and queueing the
 * task's success. If the file is missing, it queues failure with the exception text.
 */
using System;
using System.IO;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Task containing methods defining what happens when
     * android returns downloaded binary content
     */
    class DownloadBinaryTask : DownloadContentTask<BinaryReader>
    {
        public override void OnDownloadSucceeded(String path)
        {
            BinaryReader reader;
            try {
                // Only FileNotFoundException is caught here.
                reader = new BinaryReader(new FileStream(path, FileMode.Open));
            }
            catch (FileNotFoundException e) {
                MessageQueue.Instance.PostAction (() => Finish (false, "Can't load file: " + e));
                return;
            }
            
            MessageQueue.Instance.PostAction(() => FinishSuccessfully(reader));
        }
    }
}
