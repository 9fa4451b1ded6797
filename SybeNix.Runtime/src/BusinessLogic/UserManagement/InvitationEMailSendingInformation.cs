/*
 * Plain data holder for an invitation e-mail: recipient addresses, subject, body, and arrays of
 * test container and test plan IDs.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public class InvitationEMailSendingInformation
{
    #region Properties

    public string[] ReceiverEMailAddresses { get; set; }
    public string MessageSubject { get; set; }
    public string MessageBody { get; set; }
    public int[] AccessToTestContainerIDs { get; set; }
    public int[] AccessToTestPlanIDs { get; set; }

    #endregion
}
