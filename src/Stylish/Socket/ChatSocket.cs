/*
 * Runs one chat room session over a WebSocket. The constructor stores the connection parameters
 * and registers a MessageParser handler for each incoming message type; Open connects to /chat,
 * and SendChatRequest sends outgoing text. Incoming binary frames go straight to the parser on
 * whichever thread delivers them, while every public callback, from open and close through errors
 * to membership changes and chat messages, is posted through RunInMainThread. A frame is a
 * two-byte big-endian type, a zero byte, then a MessagePack payload. A server error frame goes to
 * the handler registered for its code if there is one, and otherwise to OnError.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MsgPack;

namespace Stylish.Socket
{
    public class ChatSocket : IDisposable
    {
        /// <summary>
        /// These are the values of the two-byte type field. ChatRequest is only sent, and only the
        /// other four are registered with the parser, so an incoming frame of type 11 is reported
        /// as an unknown event.
        /// </summary>
        enum MessageType : ushort
        {
            JoinedRoom = 1,
            LeftRoom = 2,
            ChatRequest = 11,
            ChatMessage = 12,
            Error = 255,
        }

        /// <summary>
        /// Wraps a server error frame whose code has no entry in errorMessageHandlers; code 4 with
        /// text x gives the Message "MessageError: (4) 'x'".
        /// </summary>
        public class MessageError : Error
        {
            public MessageError(ErrorMessage ErrorMessage)
            {
                this.ErrorMessage = ErrorMessage;
            }

            public ErrorMessage ErrorMessage
            {
                get;
                private set;
            }

            public string Message
            {
                get { return String.Format("MessageError: ({0}) '{1}'", ErrorMessage.code, ErrorMessage.message); }
            }
        }

        /// <summary>
        /// Wraps a transport error reported through the WebSocket's error callback.
        /// </summary>
        public class WebSocketError : Error
        {
            public WebSocketError(WebSocketSharp.ErrorEventArgs ErrorEventArgs)
            {
                this.ErrorEventArgs = ErrorEventArgs;
            }

            public WebSocketSharp.ErrorEventArgs ErrorEventArgs
            {
                get;
                private set;
            }

            public string Message
            {
                get { return String.Format("WebSocketError: '{0}'", ErrorEventArgs.Message); }
            }
        }

        /// <summary>
        /// Adapts a MessageParser.Error, which is a separate interface, to this class's Error
        /// interface, so that OnError takes a single type.
        /// </summary>
        public class MessageParserError : Error
        {
            public MessageParserError(MessageParser.Error Error)
            {
                this.Error = Error;
            }

            public MessageParser.Error Error
            {
                get;
                private set;
            }

            public string Message
            {
                get { return String.Format("MessageParserError: '{0}'", Error.Message); }
            }
        }

        /// <summary>
        /// These callbacks are invoked on the main thread with no null check, so each should be
        /// assigned before Open is called.
        /// </summary>
        public Action OnOpen;
        public Action OnClose;
        public Action<Error> OnError;

        /// <summary>
        /// Payload of both JoinedRoom and LeftRoom frames.
        /// </summary>
        public class CurrentMembers
        {
            public ulong player_id;
            public ulong[] member_ids;
        }

        // ①メンバーが参加した時
        // ②メンバーが退室した時
        public Action<CurrentMembers> OnMessageJoinedRoom;
        public Action<CurrentMembers> OnMessageLeftRoom;
        public Action<ChatMessage> OnMessageChatMessage;

        /// <summary>
        /// The outgoing payload that SendChatRequest packs; no handler parses it on receipt.
        /// </summary>
        public class ChatRequest
        {
            public string message;
        }

        /// <summary>
        /// Payload of incoming type 12 frames, delivered to OnMessageChatMessage.
        /// </summary>
        public class ChatMessage
        {
            public ulong id;
            public ulong player_id;
            public string message;
            public ulong created_at;
        }

        /// <summary>
        /// Payload of type 255 frames; its code selects the handler in errorMessageHandlers.
        /// </summary>
        public class ErrorMessage
        {
            public ushort code;
            public string message;
        }

        /// <summary>
        /// The common type of everything passed to OnError; Message gives a readable summary.
        /// </summary>
        public interface Error
        {
            string Message { get; }
        }

        // チャットのサーバーに投げると、サーバーサイドで発生したエラーが帰ってくる
        Dictionary<ushort, Action<ErrorMessage>> errorMessageHandlers = new Dictionary<ushort, Action<ErrorMessage>>();

        // 通信にまつわる
        WebSocket socket;
        Uri uri;
        /// <summary>
        /// Kept from construction until Open builds the socket from them.
        /// </summary>
        bool useSsl;
        string chatServerHostName;
        /// <summary>
        /// Holds player_id, room_id and token, which are handed to the WebSocket each time Open
        /// runs.
        /// </summary>
        Dictionary<string, string> parameters;
        MessageParser messageParser;

        public ChatSocket(bool useSsl, string chatServerHostName, ulong playerId, ulong roomId, string token)
        {
            this.useSsl = useSsl;
            this.chatServerHostName = chatServerHostName;
            parameters = new Dictionary<string, string>()
            {
                { "player_id", playerId.ToString() },
                { "room_id", roomId.ToString() },
                { "token", token },
            };

            // Parser failures, meaning an unknown frame type or a payload that fails to unpack,
            // are reported on the main thread as MessageParserError.
            messageParser = new MessageParser((MessageParser.Error error) =>
            {
                RunInMainThread(() =>
                {
                    OnError(new MessageParserError(error));
                });
            });

            // Each registration wraps the typed callback so that it runs on the main thread; the
            // payload is unpacked on the receiving thread before that hop.
            messageParser.AddEventType<CurrentMembers>((ulong)MessageType.JoinedRoom, (CurrentMembers payload) =>
            {
                RunInMainThread(() =>
                {
                    OnMessageJoinedRoom(payload);
                });
            });

            messageParser.AddEventType<CurrentMembers>((ulong)MessageType.LeftRoom, (CurrentMembers payload) =>
            {
                RunInMainThread(() =>
                {
                    OnMessageLeftRoom(payload);
                });
            });

            messageParser.AddEventType<ChatMessage>((ulong)MessageType.ChatMessage, (ChatMessage payload) =>
            {
                RunInMainThread(() =>
                {
                    OnMessageChatMessage(payload);
                });
            });

            // The handler lookup happens inside the main-thread action, so a handler set through
            // SetErrorMessageHandler before that action runs is the one used.
            messageParser.AddEventType<ErrorMessage>((ulong)MessageType.Error, (ErrorMessage payload) =>
            {
                RunInMainThread(() =>
                {
                    if (errorMessageHandlers.ContainsKey(payload.code))
                    {
                        // コールバックの内容を実行する
                        var handler = errorMessageHandlers[payload.code];
                        handler(payload);
                    }
                    else
                    {
                        OnError(new MessageError(payload));
                    }
                });
            });
        }

        /// <summary>
        /// Creates the socket, and must run before SendChatRequest or Dispose, since both use it.
        /// </summary>
        public void Open()
        {
            // Only the message callback skips RunInMainThread: parsing happens on the delivering
            // thread, and the parser's own callbacks then hop to the main thread.
            socket = new WebSocket(useSsl, chatServerHostName, "/chat", parameters,
            () =>
            {
                // open
                RunInMainThread(() =>
                {
                    OnOpen();
                });
            },
            (byte[] rawData) =>
            {
                // message
                messageParser.Parse(rawData);
            },
            () =>
            {
                // close
                RunInMainThread(() =>
                {
                    OnClose();
                });
            },
            (WebSocketSharp.ErrorEventArgs error) =>
            {
                // error
                RunInMainThread(() =>
                {
                    OnError(new WebSocketError(error));
                });
            });
        }

        /// <summary>
        /// Frames the text the way Parse expects: for type 11 the bytes begin 00 0B 00, followed by
        /// the packed ChatRequest, which matches the PayloadOffset of 3 in MessageParser.
        /// </summary>
        public void SendChatRequest(string message)
        {
            var payload = new ChatRequest { message = message };

            var messageBytes = new List<byte>();

            short command = (short)ChatSocket.MessageType.ChatRequest;
            // Calling HostToNetworkOrder before GetBytes yields big-endian bytes on any host.
            messageBytes.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(command)));

            // The zero byte fills the third header byte, which the parser skips before unpacking.
            var terminator = (byte)0;
            messageBytes.Add(terminator);

            var payloadBytes = new ObjectPacker().Pack(payload);
            messageBytes.AddRange(payloadBytes);

            socket.Send(messageBytes.ToArray());
        }

        // Unityはメインスレッドで実行する必要があります
        void RunInMainThread(Action action)
        {
            (new MainThreadTask(action)).Start();
        }

        public void Dispose()
        {
            socket.Dispose();
        }

        // サーバーサイド由来のエラーに対してブロック的なものを処理する
        public void SetErrorMessageHandler(ushort code, Action<ErrorMessage> handler)

        {
            // The indexer replaces any handler already set for this code instead of throwing.
            errorMessageHandlers[code] = handler;
        }
    }
}
