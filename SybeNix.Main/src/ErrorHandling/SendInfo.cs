/*
 * Carries the subject, receiver addresses, file name and path for sending a file, and whether
 * profiling starts after the upload.
 */
namespace SybeNix.Main.ErrorHandling
{
    public sealed class SendInfo
    {
        public string EMailSubject { get; set; }

        public string[] EMailReceiverAddresses { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public bool MustStartProfilingAfterUpload { get; set; }
    }
}
