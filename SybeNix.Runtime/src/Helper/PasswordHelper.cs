/*
 * Decrypts a password with CryptoHelper and returns the input unchanged when it is null or empty,
 * or when decryption throws.
 */
using System;

namespace SybeNix.Runtime.Code.Helper;

public class PasswordHelper
{
    public static string SafeDecryptPassword(string encryptedPassword)
    {
        if (string.IsNullOrEmpty(encryptedPassword))
        {
            return encryptedPassword;
        }
        try
        {
            return CryptoHelper.Decrypt(encryptedPassword);
        }
        catch (Exception)
        {
            return encryptedPassword;
        }
    }
}
