using System;
using System.Security.Cryptography;
using System.Text;

// Encrypts the save game bytes (the cloud save and the "savegame" PlayerPrefs key) with AES and the app's key;
// the random IV goes in front of the encrypted bytes.
public static class Cryptography {
    private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("CarFactoryTycoon savegame"));

    public static byte[] Encrypt(byte[] data) {
        using (Aes aes = Aes.Create()) {
            aes.Key = key;
            // Each Aes instance generates a random IV, so equal saves encrypt to different bytes.
            byte[] iv = aes.IV;
            byte[] encrypted = aes.EncryptCbc(data, iv);
            byte[] result = new byte[iv.Length + encrypted.Length];
            iv.CopyTo(result, 0);
            encrypted.CopyTo(result, iv.Length);
            return result;
        }
    }

    public static byte[] Decrypt(byte[] data) {
        using (Aes aes = Aes.Create()) {
            aes.Key = key;
            // IV length is the block size in bytes, 128 / 8 = 16, which is what Encrypt put in
            // front.
            int ivLength = aes.BlockSize / 8;
            return aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength));
        }
    }
}
