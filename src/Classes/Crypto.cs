/*
 * Converts the proxy password between a SecureString and Base64 text that can be stored in the
 * settings, using DPAPI bound to the current Windows user. EncryptString turns the SecureString
 * into a plain string, encrypts its UTF-16 bytes and Base64-encodes the result. DecryptString
 * reverses these steps and returns a read-only SecureString.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace MediaCUB
{
    /// <summary>
    /// Chiffrement du mot de passe du proxy pour l'utilisateur Windows courant (DPAPI)
    /// </summary>
    public static class Crypto
    {
        public static string EncryptString(SecureString input)
        {
            byte[] encryptedData = ProtectedData.Protect(Encoding.Unicode.GetBytes(ToInsecureString(input)), null, DataProtectionScope.CurrentUser);
            return System.Convert.ToBase64String(encryptedData);
        }

        public static SecureString DecryptString(string encryptedData)
        {
            // Any failure, such as malformed Base64 or data that DPAPI cannot unprotect, gives an
            // empty SecureString instead of an exception.
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(System.Convert.FromBase64String(encryptedData), null, DataProtectionScope.CurrentUser);
                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch (Exception)
            {
                //Pas de mot de passe enregistré, ou chiffré par un autre utilisateur
                return new SecureString();
            }
        }

        public static SecureString ToSecureString(string input)
        {
            SecureString secure = new SecureString();
            foreach (char c in input)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToInsecureString(SecureString input)
        {
            // The plain text is copied into unmanaged memory. The finally block zeroes and frees
            // that memory even if building the managed string throws.
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(input);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
