/*
 * Stores one remembered login token per server and project. The token is encrypted with Windows
 * DPAPI for the current Windows user and kept as Base64 through PersistanceHelper. The storage key
 * also serves as the DPAPI entropy, so a value only decrypts under the same key it was saved with.
 * Load returns null when nothing is stored or when Base64 decoding or decryption fails; such a
 * failure is logged as a warning. Save with a null or empty token writes a null value, which is
 * how logoff forgets a token.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Main.LogIn;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class ProjectRememberedLoginTokenStore
{
    public static string Load(Project project)
    {
        string key = GetKey(project);
        string protectedValue = PersistanceHelper.RestoreValue(key) as string;
        // Covers the states "never saved" and "cleared by Save(project, null)", which both mean no
        // remembered login.
        if(string.IsNullOrEmpty(protectedValue))
            return null;

        try
        {
            // The entropy must be byte-for-byte the one Save used. Since both derive it from
            // GetKey, any change to the server URL or project ID makes old values undecryptable.
            byte[] entropy = Encoding.UTF8.GetBytes(key);
            byte[] data = Convert.FromBase64String(protectedValue);
            byte[] unprotected = ProtectedData.Unprotect(
                encryptedData: data,
                optionalEntropy: entropy,
                scope: DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(unprotected);
        }
        catch(Exception ex) when(ex is CryptographicException || ex is FormatException)
        {
            LogCentral.Current.Warn(ex, "Cannot restore remembered project login; password login is required.");
            return null;
        }
    }

    public static void Save(Project project, string token)
    {
        string key = GetKey(project);
        string protectedValue = null;
        if(!string.IsNullOrEmpty(token))
        {
            byte[] tokenBytes = Encoding.UTF8.GetBytes(token);
            byte[] entropy = Encoding.UTF8.GetBytes(key);
            byte[] protectedBytes = ProtectedData.Protect(
                userData: tokenBytes,
                optionalEntropy: entropy,
                scope: DataProtectionScope.CurrentUser);
            protectedValue = Convert.ToBase64String(protectedBytes);
        }

        PersistanceHelper.SaveValue(key, protectedValue);
        // Flushes at once so that a new or cleared token survives even if the process ends
        // abruptly. Storage may be null, in which case there is nothing to flush.
        PersistanceHelper.Storage?.Flush();
    }

    private static string GetKey(Project project)
    {
        // Builds the key as "RememberedProjectLogin." + server URL + "." + project ID. The same
        // project on two servers therefore gets two separate tokens. Changing this format orphans
        // every token already saved.
        return "RememberedProjectLogin." + WebServiceManager.Current.ServerUrl + "." + project.UniqueIDAsString;
    }
}
