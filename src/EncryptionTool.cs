/*
 * Provides SHA-256 and MD5 hashing and AES-CBC encryption with PKCS7 padding, working in lowercase
 * hex strings or raw bytes. Each encrypt or decrypt method gets the shared AES object from GetAES,
 * which sets the key from the secret string, then assigns the IV and creates a transform for the
 * work. Text is UTF-8 encoded before encryption and decoded after decryption. The IV used to
 * encrypt must be passed again to decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class EncryptionTool
{
    /// <summary>
    /// Sizes in bits, so an IV is 16 bytes, or 32 hex characters.
    /// </summary>
    const int AES_BLOCK_SIZE = 128;
    const int AES_KEY_SIZE = 128;

    static Aes aesInstance;

    /// <summary>
    /// Lowercase hex of the SHA-256 of the UTF-8 text, always 64 characters.
    /// </summary>
    public static string GetHash(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        SHA256 sha = new SHA256Managed();
        byte[] hash = sha.ComputeHash(bytes);
        return ConvertByteListToHexString(hash);
    }

    /// <summary>
    /// Lowercase hex, 32 characters, unlike the uppercase form DZCache uses for file names.
    /// </summary>
    public static string GetMd5Hash(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(bytes);
        md5.Clear();
        string result = EncryptionTool.ConvertByteListToHexString(hash);
        return result;
    }

    /// <summary>
    /// Generates a random IV on the shared instance; later encrypt calls overwrite it with the IV
    /// they are given.
    /// </summary>
    public static byte[] GetNewIVBytes(string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.GenerateIV();
        return aes.IV;
    }

    public static string GetNewIVHexString(string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.GenerateIV();
        return EncryptionTool.ConvertByteListToHexString(aes.IV);
    }

    public static byte[] EncryptToBytes(string text, byte[] iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = iv;
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            return EncryptionTool.EncryptTextToBytes(encryptor, text);
        }
    }

    /// <summary>
    /// The iv string is parsed as hex, so a 32-character string gives the 16 bytes needed.
    /// </summary>
    public static string EncryptToHexString(string text, string iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = EncryptionTool.ConvertHexStringToByteList(iv);
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            return EncryptionTool.EncryptTextToHexString(encryptor, text);
        }
    }

    /// <summary>
    /// Each element is encrypted on its own with the same IV, so equal inputs give equal outputs.
    /// </summary>
    public static string[] EncryptTextList(string[] textList, string iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = EncryptionTool.ConvertHexStringToByteList(iv);
        string[] encryptedTextList = new string[textList.Length];
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            for (int i = 0; i < textList.Length; i++)
            {
                encryptedTextList[i] = EncryptionTool.EncryptTextToHexString(encryptor, textList[i]);
            }
            return encryptedTextList;
        }
    }

    public static string DecryptWithHexString(string text, string iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = EncryptionTool.ConvertHexStringToByteList(iv);
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            return EncryptionTool.DecryptTextWithHexString(decryptor, text);
        }
    }

    public static byte[] DecryptWithBytes(byte[] text, byte[] iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = iv;
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            return EncryptionTool.DecryptTextWithBytes(decryptor, text);
        }
    }

    /// <summary>
    /// Each element must be hex ciphertext made with this same key and IV.
    /// </summary>
    public static string[] DecryptTextList(string[] textList, string iv, string encryptSecretKey)
    {
        Aes aes = GetAES(encryptSecretKey);
        aes.IV = EncryptionTool.ConvertHexStringToByteList(iv);
        string[] decryptedTextList = new string[textList.Length];
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            for (int i = 0; i < textList.Length; i++)
            {
                decryptedTextList[i] = EncryptionTool.DecryptTextWithHexString(decryptor, textList[i]);
            }
            return decryptedTextList;
        }
    }

    /// <summary>
    /// PKCS7 pads to the next 16-byte multiple, so a 5-byte text gives 16 bytes, or 32 hex
    /// characters, and a 16-byte text gives 32 bytes.
    /// </summary>
    static string EncryptTextToHexString(ICryptoTransform encryptor, string text)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] encryptedBytes = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return ConvertByteListToHexString(encryptedBytes);
    }

    static byte[] EncryptTextToBytes(ICryptoTransform encryptor, string text)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] encryptedBytes = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return encryptedBytes;
    }

    static string DecryptTextWithHexString(ICryptoTransform decryptor, string text)
    {
        byte[] bytes = ConvertHexStringToByteList(text);
        byte[] decryptedBytes = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return System.Text.Encoding.UTF8.GetString(decryptedBytes);
    }

    static byte[] DecryptTextWithBytes(ICryptoTransform decryptor, byte[] text)
    {
        byte[] decryptedBytes = decryptor.TransformFinalBlock(text, 0, text.Length);
        return decryptedBytes;
    }

    /// <summary>
    /// Reads two characters per byte, so "0aFF" gives 0x0A and 0xFF; a trailing odd character is
    /// ignored, and non-hex pairs make Convert.ToByte throw FormatException.
    /// </summary>
    static byte[] ConvertHexStringToByteList(string text)
    {
        int length = 2;
        int numChars = text.Length / length;
        byte[] bytes = new byte[numChars];
        for (int i = 0, j = 0; i < numChars; i++, j += length)
        {
            bytes[i] = System.Convert.ToByte(text.Substring(j, length), 16);
        }
        return bytes;
    }

    /// <summary>
    /// Inverse of the parser in lowercase: 0x0A and 0xFF give "0aff".
    /// </summary>
    static string ConvertByteListToHexString(byte[] byteText)
    {
        return BitConverter.ToString(byteText).Replace("-", string.Empty).ToLowerInvariant();
    }

    /// <summary>
    /// The key is the UTF-8 bytes of the secret, so a 16-character ASCII secret gives the 16-byte
    /// key that AES_KEY_SIZE describes.
    /// </summary>
    static Aes GetAES(string encryptSecretKey)
    {
        // The AES instance is created once; the key is set on every call, so each call uses its own
        // encryptSecretKey.
        if (aesInstance == null)
        {
            aesInstance = new AesManaged();
            aesInstance.BlockSize = AES_BLOCK_SIZE;
            aesInstance.KeySize = AES_KEY_SIZE;
            aesInstance.Mode = CipherMode.CBC;
            aesInstance.Padding = PaddingMode.PKCS7;
        }
        aesInstance.Key = System.Text.Encoding.UTF8.GetBytes(encryptSecretKey);
        return aesInstance;
    }
}
