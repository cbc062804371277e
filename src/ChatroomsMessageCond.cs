/*
 * Builds a GET for the messages of the chat room with that id.
 */
using BestHTTP;

public class ChatroomsMessageCond : BaseCond {
    public ChatroomsMessageCond(ulong chatRoomId)
        : base(HTTPMethods.Get, string.Format("chatrooms/{0}/message", chatRoomId), true) {}
}
