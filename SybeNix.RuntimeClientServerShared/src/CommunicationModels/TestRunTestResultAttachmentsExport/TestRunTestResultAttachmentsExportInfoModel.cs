/*
 * To-server export request naming a TestRunID and whether child folders per test unit are wanted;
 * these default to 0 and false.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.TestRunTestResultAttachmentsExport;

public sealed class TestRunTestResultAttachmentsExportInfoModel : ClientServerCommunicationToServerBaseModel
{
    public int TestRunID { get; set; }
    public bool CreateChildFoldersForTestUnits { get; set; }
}
