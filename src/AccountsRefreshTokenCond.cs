/*
 * Builds the POST to accounts/refresh_token. The uuid is encrypted, the IV is placed before the
 * ciphertext, and the joined bytes go Base64-encoded in the data parameter.
 */
using System;

using BestHTTP;

public class AccountsRefreshTokenCond : BaseCond {
	public AccountsRefreshTokenCond(string encryptSecretKey, string uuid) 
		: base(HTTPMethods.Post, "accounts/refresh_token", false) {
		var iv = EncryptionTool.GetNewIVBytes(encryptSecretKey);
		var encrypted = EncryptionTool.EncryptToBytes(uuid, iv, encryptSecretKey);
		var ivEncrypted = new byte[iv.Length+encrypted.Length];
		iv.CopyTo(ivEncrypted, 0);
		encrypted.CopyTo(ivEncrypted, iv.Length);

		string encryptedData = Convert.ToBase64String(ivEncrypted);

		AddParam("data", encryptedData);
	}
}
