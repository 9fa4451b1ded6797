/*
 * Data holder describing one attachment by file name, size, extension and ID.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.ViewModels.TestCase
{
    public class AttachmentModel
    {
        public string FileName { get; set; }
        public int FileSize { get; set; }
        public int ID { get; set; }
        public string Ext { get; set; }
    }
}
