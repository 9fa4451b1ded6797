namespace SybeNix.WebLoginProtection;

public sealed partial class LoginProtectionService {
    /// <summary>
    /// Cross-process lock on the state folder: the lock file opened exclusively, retried for up to
    /// ten seconds before the IOException reaches the caller.
    /// </summary>
    IDisposable AcquireLock() {
        var path = Path.Combine(_directory, "login-state.lock");
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (true) {
            try { return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
            catch (IOException) when (DateTime.UtcNow < deadline) { Thread.Sleep(20); }
        }
    }
}
