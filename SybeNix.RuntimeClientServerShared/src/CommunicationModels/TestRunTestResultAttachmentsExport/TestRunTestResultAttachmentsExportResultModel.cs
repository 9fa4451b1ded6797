/*
 * From-server export result: a root folder name plus attachment entries, each with a Guid,
 * relative folder name and file name.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.TestRunTestResultAttachmentsExport;

public sealed class TestRunTestResultAttachmentsExportResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string RootFolderName { get; set; }
    public TestRunTestResultAttachmentsExportOneAttachmentResultModel[] Attachments { get; set; }
}

/// <summary>
/// Element type of the Attachments array; an unset AttachmentUniqueID is Guid.Empty.
/// </summary>
public sealed class TestRunTestResultAttachmentsExportOneAttachmentResultModel
{
    public Guid AttachmentUniqueID { get; set; }
    public string RelativeFolderName { get; set; }
    public string FileName { get; set; }
}
