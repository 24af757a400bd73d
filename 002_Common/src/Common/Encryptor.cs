/*
 * Turns a password into Base64 text and back with AES under one fixed key, so that Decrypt reads
 * what Encrypt wrote.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ProfileManager {
  public class Encryptor {
    // AES with a key held here, so that a profiles file from another machine still decrypts.
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("Northwind Labs Login Manager Key");
    private const int IVLength = 16;
    public static string Encrypt(string password) {
      using (Aes aes = Aes.Create()) {
        aes.Key = Key;
        byte[] plain = Encoding.UTF8.GetBytes(password);
        // Aes.Create draws a fresh random IV, so the same password gives different text on each
        // call; with the default CBC mode and PKCS7 padding, "pw" gives 16 cipher bytes, 32 with
        // the IV, and 44 Base64 characters.
        byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
        byte[] ret = new byte[IVLength + cipher.Length];
        aes.IV.CopyTo(ret, 0);
        cipher.CopyTo(ret, IVLength);
        return Convert.ToBase64String(ret);
      }
    }
    public static string Decrypt(string encrypted) {
      if (string.IsNullOrEmpty(encrypted))
        return string.Empty;
      // Text that isn't Base64 throws here, and a wrong key or cut data throws in
      // TransformFinalBlock; the exception reaches the caller.
      byte[] data = Convert.FromBase64String(encrypted);
      using (Aes aes = Aes.Create()) {
        aes.Key = Key;
        byte[] iv = new byte[IVLength];
        Array.Copy(data, iv, IVLength);
        aes.IV = iv;
        return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, IVLength, data.Length - IVLength));
      }
    }
  }
}
