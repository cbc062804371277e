/*
 * Builds the POST to accounts/transfer. transfer_type goes as text, and transfer_token and uuid
 * are each encrypted by Encrypt with an IV of their own. The password is added unencrypted only
 * when one is given.
 */
using System;

using BestHTTP;

public class AccountsTransferCond : BaseCond {
	public AccountsTransferCond(string encryptSecretKey, int transfer_type, string transfer_token, 
		string uuid, string password = null) : base(HTTPMethods.Post, "accounts/transfer", false) {
		AddParam("transfer_type", transfer_type.ToString());
		AddParam("transfer_token", Encrypt(encryptSecretKey, transfer_token));
		AddParam("data", Encrypt(encryptSecretKey, uuid));

		// An empty password string is still sent; only null leaves the parameter out.
		if(password != null) {
			AddParam("password", password);
		}
	}

	private string Encrypt(string secretKey, string data) {
		var iv = EncryptionTool.GetNewIVBytes(secretKey);
		var encrypted = EncryptionTool.EncryptToBytes(data, iv, secretKey);

		var ivEncrypted = new byte[iv.Length+encrypted.Length];
		iv.CopyTo(ivEncrypted, 0);
		encrypted.CopyTo(ivEncrypted, iv.Length);
		return Convert.ToBase64String(ivEncrypted);
	}
}
