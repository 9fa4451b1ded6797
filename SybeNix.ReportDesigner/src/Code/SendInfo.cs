/*
 * Carries one error report to the send dialog: mail subject and receivers, attachment name, zipped
 * bytes and a profiling flag.
 */
namespace SybeNix.ReportDesigner.Code
{
    public sealed class SendInfo
    {
        public string EMailSubject { get; set; }
        public string[] EMailReceiverAddresses { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
        public bool MustStartProfilingAfterUpload { get; set; }
    }
}
