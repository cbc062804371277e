/*
 * Builds the POST request for social_accounts/login. The social value is sent as text. social_id
 * is encrypted, prefixed with its IV and Base64-encoded.
 */
using System;

using BestHTTP;

public class AccountsLoginCond : BaseCond {
    public AccountsLoginCond(string encryptSecretKey, int social, string social_id)
        : base(HTTPMethods.Post, "social_accounts/login", true) {
        var iv = EncryptionTool.GetNewIVBytes(encryptSecretKey);
        var encrypted = EncryptionTool.EncryptToBytes(social_id, iv, encryptSecretKey);
        var ivEncrypted = new byte[iv.Length + encrypted.Length];
        iv.CopyTo(ivEncrypted, 0);
        encrypted.CopyTo(ivEncrypted, iv.Length);

        string encryptedData = Convert.ToBase64String(ivEncrypted);

        AddParam("social", social.ToString());
        AddParam("social_id", encryptedData);
    }
}
