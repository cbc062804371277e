/*
 * Serializable body with an id, a data string and an expires_at value.
 */
using System;

[Serializable]
public class AccountsRegisterBody : BaseBody {
	public ulong id; //nullable
	public string data; //nullable
	public ulong expires_at; //nullable
}
