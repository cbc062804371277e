/*
 * Keeps the block list as an array plus a dictionary keyed by userID. Fetch fills both from a
 * fixed in-code array and then invokes the callback.
 */
using System;
using System.Collections.Generic;

public class BlockListModel : BaseModel
{
    [UnityEngine.SerializeField]
    private BlockUserInfo[] infos;

    private Dictionary<ulong, BlockUserInfo> map = new Dictionary<ulong, BlockUserInfo>();

    public BlockListModel(GameModel model) : base(model) { }

    public void Fetch(Action callback)
    {
        infos = new BlockUserInfo[]
        {
            new BlockUserInfo(1, "インカ人", 10, new DateTime(2015, 1, 1), 999, 1, 10),
            new BlockUserInfo(2, "縄文人", 20, new DateTime(2015, 2, 1), 1999, 2, 12),
            new BlockUserInfo(3, "ジャワ原人", 30, new DateTime(2015, 2, 14), 9999, 3, 15),
        };
        map.Clear();
        foreach (var info in infos)
        {
            map.Add(info.userID, info);
        }

        callback();
    }
    
    public BlockUserInfo[] GetList()
    {
        // This returns null until Fetch has run. It returns the same array instance that Fetch
        // stored, not a copy.
        return infos;
    }

    public BlockUserInfo Get(ulong userID)
    {
        // The dictionary indexer throws KeyNotFoundException for an id that is not in the map.
        return map[userID];
    }

    public void Unblock(ulong userID, Action callback)
    {
        callback();
    }
}
