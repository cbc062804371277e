/*
 * Joins a chat room and keeps its messages. Connect posts a join request, then opens a ChatSocket
 * with the returned room id and token. When the socket opens, it loads the room's history and the
 * senders' player data, then merges these with messages already received. Live messages fetch
 * their sender and are added to the front of the Messages list, which is kept newest first. The
 * connection state is not stored. State works it out from RoomId, IsConnecting and whether
 * chatSocket is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stylish;
using Stylish.Socket;

public class ChatModel : BaseModel
{
    private bool IsConnecting;

    private LinkedList<Message> Messages;

    private ChatSocket chatSocket;

    public ChatModel(GameModel model) : base(model)
    {
    }

    public States State
    {
        get
        {
            // The checks run in order: no room id gives Invalid, an open attempt in progress gives
            // Connecting, no socket gives Closed, and anything else gives Connected.
            if (RoomId == null)
                return States.Invalid;
            else if (IsConnecting)
                return States.Connecting;
            else if (chatSocket == null)
                return States.Closed;
            else
                return States.Connected;
        }
    }

    public ulong? RoomId { get; set; }

    public Action<Message> OnMessage { private get; set; }

    public Action OnClose { get; set; }

    public Action OnErrorContainsNgWord { get; set; }

    public void Connect(Action onComplete, Action<Error> onFail)
    {
        // A connect attempt is allowed only from Closed, which needs RoomId set, no open socket
        // and no attempt in progress.
        if (State != States.Closed)
        {
            onFail(new FatalError(string.Format("Connect できません。 {0}", State)));
            return;
        }

        IsConnecting = true;

        Action<Error> onFailConnect = error =>
        {
            IsConnecting = false;
            onFail(error);
        };

        // The list is reset before the socket opens, so live messages that arrive while the
        // history loads are kept and merged in below.
        Messages = new LinkedList<Message>();

        // Every failure up to the end of the history load goes through onFailConnect, which clears
        // IsConnecting so Connect can be tried again.
        PostChatroomsJoin(RoomId.Value, response =>
        {
            chatSocket = new ChatSocket
            (
				Model.AppConfig.ChatServerCanUseSsl,
                Model.AppConfig.ChatServerHostName,
                Model.User.Player.Id(),
                response.chat_room_id,
                response.token
            );

            chatSocket.OnOpen = () =>
            {
                // The history is loaded only after the socket opens. Its senders are fetched once
                // each, using Distinct.
                GetChatroomsMessage(RoomId.Value, messages =>
                {
                    GetPlayers
                    (
                        messages.Select(x => x.player_id).Distinct(),
                        players =>
                        {
                            var playersById = players.ToDictionary(x => x.player_id, x => x);
                            var myId = Model.User.Player.Id();

                            // 受け取った messages は、登録が新しい順に並んでいる
                            // CreatedAt が大きいほど新しいので、CreatedAt を降順に並び変えて、
                            // 既に受け取っている新しい Message と結合する。
                            Messages = new LinkedList<Message>
                            (
                                messages
                                    .Select(x => new Message(x, playersById[x.player_id], x.player_id == myId))
                                    .Concat(Messages)
                                    .OrderByDescending(x => x.CreatedAt)
                            );

                            // The state stays Connecting until the history merge is done, and only
                            // then is onComplete called.
                            IsConnecting = false;

                            onComplete();
                        },
                        onFailConnect
                    );
                }, onFailConnect);
            };

            // After the socket closes it is disposed and set to null, so State returns to Closed
            // and Connect can run again.
            chatSocket.OnClose = () =>
            {
                IsConnecting = false;

                chatSocket.Dispose();
                chatSocket = null;
                
                if (OnClose != null) OnClose();
            };

            chatSocket.OnError = error =>
            {
                // わからないエラー
            };

            // This handler is registered for the ContainsNGWord code and only raises
            // OnErrorContainsNgWord when it is set.
            chatSocket.SetErrorMessageHandler((ushort)ErrCode.ContainsNGWord, error =>
            {
                // NG ワードが含まれていたことを通知
                if (OnErrorContainsNgWord != null) OnErrorContainsNgWord();
            });

            chatSocket.OnMessageJoinedRoom = payload =>
            {
                // 多分使わない
            };

            chatSocket.OnMessageLeftRoom = payload =>
            {
                // 多分使わない
            };

            chatSocket.OnMessageChatMessage = payload =>
            {
                // Each live message waits for its sender's player data before it is stored and
                // passed to OnMessage. A lookup failure goes to Connect's onFail, not to
                // onFailConnect, so IsConnecting is left as it is.
                GetPlayer(payload.player_id, player =>
                {
                    var message = new Message(payload, player, Model.User.Player.Id() == payload.player_id);
                    Messages.AddFirst(message);
                    OnMessage(message);
                }, onFail);
            };

            chatSocket.Open();

        }, onFailConnect);
    }

    private enum ErrCode : ushort
    {
        ContainsNGWord = 101,
    }

    public void Send(string message)
    {
        // Call this only while Connected. chatSocket is null otherwise.
        chatSocket.SendChatRequest(message);
    }

    public class Message
    {
        /// <summary>
        /// The two constructors bring socket payloads and history entries into one shape. The text
        /// comes from message in a payload and from body in a history entry. The character shown is
        /// the sender's leader unit.
        /// </summary>
        public Message(ChatSocket.ChatMessage source, PlayersBody.Player player, bool mySelf)
        {
            Id = source.id;
            Body = source.message;
            CreatedAt = source.created_at;
            Name = player.name;
            CharacterId = player.leader_unit.character_id;
            MySelf = mySelf;
        }

        public Message(ChatBody.Message source, PlayersBody.Player player, bool mySelf)
        {
            Id = source.id;
            Body = source.body;
            CreatedAt = source.created_at;
            Name = player.name;
            CharacterId = player.leader_unit.character_id;
            MySelf = mySelf;
        }

        public ulong Id { get; private set; }

        public string Body { get; private set; }

        public ulong CreatedAt { get; private set; }

        public string Name { get; private set; }

        public ulong CharacterId { get; private set; }

        public bool MySelf { get; private set; }
    }

    public enum States
    {
        Invalid,
        Connecting,
        Connected,
        Closed,
    }

    public void Close()
    {
        // Clearing IsConnecting here stops an attempt in progress from keeping State at
        // Connecting. Nothing changes when no socket exists.
        IsConnecting = false;

        if (chatSocket == null)
            return;

        chatSocket.Dispose();
        chatSocket = null;
    }

    public IEnumerable<Message> GetRecentMessages(int count)
    {
        // Messages is kept newest first, so this takes the newest count messages and reverses them
        // to oldest first. For example, times [30, 20, 10] with a count of 2 give [20, 30].
        return Messages.Take(count).Reverse();
    }

    public void GetPlayers(IEnumerable<ulong> playerIds, Action<IEnumerable<PlayersBody.Player>> onComplete, Action<Error> onFail)
    {
        Model.Friend.RequestPlayers(playerIds.ToArray(), players =>
        {
            onComplete(players);
        }, isAppHandleError =>
        {
            // The API's isAppHandleError flag is wrapped into an Error that is tagged with this
            // method's name.
            onFail(ProcessedError.CreateError(isAppHandleError, "ChatModel.GetPlayers"));
        });
    }

    public void GetPlayer(ulong playerId, Action<PlayersBody.Player> onComplete, Action<Error> onFail)
    {
        GetPlayers(new[] { playerId }, players =>
        {
            // This passes null when the lookup returns no player.
            onComplete(players.FirstOrDefault());
        }, onFail);
    }

    public void ReportChat(ulong chatId)
    {
        // Both callbacks are empty, so the caller learns nothing about whether the report
        // succeeded.
        PostChatsReport(chatId, () => { }, error => { });
    }

    private void GetChatroomsMessage(ulong chatRoomId, Action<IEnumerable<ChatBody.Message>> onComplete, Action<Error> onFail)
    {
        Model.Api.Request<ChatBody.ChatroomsMessageBody>(new ChatroomsMessageCond(chatRoomId), response =>
        {
            // Any error in the response goes to onFail and the body is not read.
            if (response.Error != null)
            {
                onFail(response.Error);
                return;
            }

            onComplete(response.Body.message);
        });
    }

    private void PostChatroomsJoin(ulong chatRoomId, Action<ChatBody.ChatroomsJoin> onComplete, Action<Error> onFail)
    {
        Model.Api.Request<ChatBody.ChatroomsJoin>(new ChatroomsJoinCond(chatRoomId), response =>
        {
            if (response.Error != null)
            {
                onFail(response.Error);
                return;
            }

            onComplete(response.Body);
        });
    }

    private void PostChatsReport(ulong chatMessageId, Action onComplete, Action<Error> onFail)
    {
        // This request returns the error unprocessed, and this method passes it straight to
        // onFail.
        Model.Api.RequestWithUnprocessedError(new ChatsReportCond(chatMessageId), (response, error) =>
        {
            if (error != null)
            {
                onFail(error);
                return;
            }

            onComplete();
        });
    }
}
