/*
 * Builds a POST that joins the chat room with the given id.
 */
using BestHTTP;

public class ChatroomsJoinCond : BaseCond {
    public ChatroomsJoinCond(ulong chatRoomId)
        : base(HTTPMethods.Post, string.Format("chatrooms/{0}/join", chatRoomId), true) {}
}
