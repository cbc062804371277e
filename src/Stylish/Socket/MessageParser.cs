/*
 * Turns raw frames into typed callbacks. Callers register one handler per event number, and Parse
 * reads the first two bytes of each frame as a big-endian number and runs the matching handler.
 * Typed handlers unpack the MessagePack payload from byte 3 onward. Unknown numbers and failures
 * while unpacking or handling go to the error callback given at construction instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MsgPack;

namespace Stylish.Socket
{
    /// <summary>
    /// パースまで担う
    /// </summary>
    public class MessageParser
    {
        // イベント番号と、データを受け取れる型を渡して、
        // このイベントが起きたらこのデータ型にパースしますといって、イベント化するやつ
        Action<Error> OnError;
        /// <summary>
        /// Keyed by event number; each handler receives the whole frame, header included.
        /// </summary>
        Dictionary<ulong, Action<byte[]>> OnMessages = new Dictionary<ulong, Action<byte[]>>();
        /// <summary>
        /// Two bytes of event type plus one separator byte come before the payload.
        /// </summary>
        const int PayloadOffset = 3;
        ObjectPacker ObjectPacker = new ObjectPacker();

        public MessageParser(Action<Error> onError)
        {
            OnError = onError;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if this event number is already registered.
        /// Because onMessage runs inside the try, exceptions it throws are also reported as
        /// ParseExceptionError.
        /// </summary>
        public void AddEventType<TPayload>(ulong eventType, Action<TPayload> onMessage)
        {
            OnMessages.Add(eventType, (byte[] data) =>
            {
                try
                {
                    // For a 10-byte frame this unpacks bytes 3 through 9, a length of 7.
                    var payload = ObjectPacker.Unpack<TPayload>(data, PayloadOffset, data.Length - PayloadOffset);
                    onMessage(payload);
                }
                catch (Exception exception)
                {
                    OnError(new ParseExceptionError(exception));
                }

            });
        }

        /// <summary>
        /// Ignores the frame's bytes and has no try, so an exception from onMessage reaches the
        /// caller of Parse.
        /// </summary>
        public void AddEmptyPayloadEventType(ulong eventType, Action onMessage)
        {
            OnMessages.Add(eventType, (byte[] data) =>
            {
                onMessage();
            });
        }

        public void Parse(byte[] data)
        {
            // Needs at least two bytes; the bytes 00 0C give event number 12.
            ulong eventType = (ulong)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
            if (OnMessages.ContainsKey(eventType))
            {
                OnMessages[eventType](data);
            }
            else
            {
                OnError(new UnknownEventTypeError(eventType));
            }
        }

        /// <summary>
        /// Reports a frame whose number has no registered handler.
        /// </summary>
        public class UnknownEventTypeError : Error
        {
            public UnknownEventTypeError(ulong eventType)
            {
                EventType = eventType;
            }

            public ulong EventType
            {
                get;
                private set;
            }

            public string Message
            {
                get { return "UnknownEventTypeError: " + EventType; }
            }
        }

        /// <summary>
        /// Wraps any exception thrown while unpacking or handling a typed payload.
        /// </summary>
        public class ParseExceptionError : Error
        {
            public ParseExceptionError(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception
            {
                get;
                private set;
            }

            public string Message
            {
                get { return "ParseExceptionError: " + Exception.Message; }
            }
        }

        /// <summary>
        /// Separate from ChatSocket.Error; ChatSocket wraps these errors in MessageParserError.
        /// </summary>
        public interface Error
        {
            string Message { get; }
        }
    }
}
