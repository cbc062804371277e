/*
 * Builds the POST to accounts/register, sending the uuid encrypted by EncryptionTool as Base64 in
 * the data parameter.
 */
using System;

using BestHTTP;

public class AccountsRegisterCond : BaseCond {
    public AccountsRegisterCond(string encryptSecretKey, string uuid) 
        : base(HTTPMethods.Post, "accounts/register", false) {
        var iv = EncryptionTool.GetNewIVBytes(encryptSecretKey);
        var encrypted = EncryptionTool.EncryptToBytes(uuid, iv, encryptSecretKey);
        // The IV comes first and the ciphertext follows it, so a 16-byte IV puts the ciphertext at
        // index 16.
        var ivEncrypted = new byte[iv.Length+encrypted.Length];
        iv.CopyTo(ivEncrypted, 0);
        encrypted.CopyTo(ivEncrypted, iv.Length);

        string encryptedData = Convert.ToBase64String(ivEncrypted);

        AddParam("data", encryptedData);
    }
}
