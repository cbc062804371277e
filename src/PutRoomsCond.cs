/*
 * Builds a PUT to rooms/{roomId} that sends only the fields given, so a call can carry any subset
 * of title, quest_id and target, or none.
 */
using System;
using BestHTTP;

public class PutRoomsCond : BaseCond
{
    public PutRoomsCond(ulong roomId,
                      string title,
                      ulong? quest_id,
                      ulong? target) : base(HTTPMethods.Put, string.Format("rooms/{0}", roomId), true)
    {
        // An empty title counts as unset, just like a null one.
        if (!String.IsNullOrEmpty(title))
        {
            AddParam("title", title);
        }
        if (quest_id != null)
        {
            // The casts unwrap nullables that have already been checked for null and send them as
            // decimal strings.
            AddParam("quest_id", ((ulong)quest_id).ToString());
        }
        if (target != null)
        {
            AddParam("target", ((ulong)target).ToString());
        }
    }
}
