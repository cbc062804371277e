/*
 * Builds a POST reporting the chat message with the given id.
 */
using BestHTTP;

public class ChatsReportCond : BaseCond {
    public ChatsReportCond(ulong chatMessageId)
        : base(HTTPMethods.Post, string.Format("chats/{0}/report", chatMessageId), true) {}
}
