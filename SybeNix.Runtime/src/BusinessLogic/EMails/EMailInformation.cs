/*
 * Plain data holder for one outgoing mail: recipients, subject, body, attachment paths and an
 * optional placeholder replacer.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
	public class EMailInformation
	{
		public string[] ReceiverEMailAddresses { get; set; }

		public string MessageSubject { get; set; }

		public string MessageBody { get; set; }

		public string[] AttachmentFilePaths { get; set; }

		public IEMailPlaceholderReplacer EMailPlaceholderReplacer { get; set; }
	}
}
