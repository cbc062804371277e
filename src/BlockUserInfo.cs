/*
 * Holds one block-list entry (ID, name, rank, last login time, total status, character ID and
 * level) as public fields set by the constructor.
 */
using System;
public class BlockUserInfo
{
    public ulong userID;
    public string name;
    public ulong rank;
    public DateTime loginDT;
    public ulong totalStatus;
    public ulong charaID;
    public ulong level;

    public BlockUserInfo(ulong userID, string name, ulong rank, DateTime loginDT, ulong totalStatus, ulong charaID, ulong level)
    {
        this.userID = userID;
        this.name = name;
        this.rank = rank;
        this.loginDT = loginDT;
        this.totalStatus = totalStatus;
        this.charaID = charaID;
        this.level = level;
    }
}
