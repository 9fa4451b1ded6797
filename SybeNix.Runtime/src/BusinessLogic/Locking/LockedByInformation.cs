using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Locking;

using Microsoft.AspNetCore.Http;

/// <summary>
/// Describes the identity of the current holder of an object lock.
/// </summary>
/// <remarks>
/// The lock owner is the computer or browser session, as reported by <see cref="LockManager.GetMachineNameOrSessionID"/>,
/// while <see cref="UserName"/> merely contains the currently logged-on user associated with that holder.
/// Do not use <see cref="UserName"/> as the technical lock pseudo-identity.
/// </remarks>
public class LockedByInformation
{
    /// <summary>
    /// ComputerName ending with this suffix marks a browser-session holder; LockGuard uses it to
    /// choose the browser message.
    /// </summary>
    public const string WebIdentificationString = "@@";

    /// <summary>
    /// LockState stays at its default and UserName stays null until SetUserName.
    /// </summary>
    public LockedByInformation(IHttpContextAccessor webContext)
    {
        this.ComputerName = LockManager.GetMachineNameOrSessionID(webContext);
        this.LockTime = DateTime.Now;
    }

    public LockedByInformation(
        IHttpContextAccessor webContext,
        ItemLockState lockState,
        string userName)
    {
        this.LockState = lockState;
        this.UserName = userName;
        this.ComputerName = LockManager.GetMachineNameOrSessionID(webContext);
        this.LockTime = DateTime.Now;
    }

    /// <summary>
    /// Takes stored values as given instead of the current request's identity.
    /// </summary>
    public LockedByInformation(
        ItemLockState lockState,
        string computerName,
        string userName,
        DateTime lockTime)
    {
        this.LockState = lockState;
        this.ComputerName = computerName;
        this.UserName = userName;
        this.LockTime = lockTime;
    }

    public ItemLockState LockState { get; private set; }

    /// <summary>
    /// Returns the identity of the computer or web browser session which holds the lock.
    /// By convention, a "@@" suffix marks a browser session.
    /// </summary>
    public string ComputerName { get; private set; }

    /// <summary>
    /// Returns the name of the user logged in on the computer or in this user's browser session.
    /// This value is informational, and may change without changing <see cref="ComputerName"/>.
    /// </summary>
    public string UserName { get; private set; }

    public DateTime LockTime { get; private set; }

    /// <summary>
    /// Only UserName changes after construction; ComputerName stays the lock identity.
    /// </summary>
    public void SetUserName(string userName)
    {
        this.UserName = userName;
    }
}
