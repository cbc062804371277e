/*
 * Wraps one WebSocketSharp connection to a room server. Open connects on a pool thread. Incoming
 * binary frames go to a Stylish.Socket MessageParser, whose per-type handlers are registered in
 * CreateSocketMessageParser. Send encodes outgoing protocols as a small type header plus a MsgPack
 * body. Socket events arrive on library threads and are handed on through MainThreadTask, where
 * each delivered protocol gets the next sequence number and either its dedicated callback or
 * OnProtocol is raised. The class also tracks the room's member ids and each player's lobby ready
 * status, which JoinedRoom, LeftRoom, StartedBattle and Completed messages keep up to date.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
//----
using WebSocketSharp;
using MsgPack;
using Stylish.Socket;
using WebSocket = WebSocketSharp.WebSocket;

[Serializable]
public class RoomSocket {
	public Action OnOpen;
	public Action OnClosed;
	public Action<Exception> OnError;
	public Action<BPJoinedRoom> OnJoinedRoom;
	public Action<BPLeftRoom> OnLeftRoom;

    public Action<BPChat> OnChatMsg;              //!<チャット受信コールバック
    public Action<BPEmoticon> OnEmoMsg;           //!<エモーティコン受信コールバック
    public Action<BPProtocol> OnProtocol;         //!<受信コールバック
    public Action<BPMaintenance> OnMaintenanceProtocol;   //!<メンテナンスプロトコル受信コールバック
    public Action<BPRetired> OnRetirProtocol;     //!<リタイアプロトコル受信コールバック
    public Action<BPUseSkillResult> OnUseSkillResult; //!<スキル結果プロトコル受信コールバック
    public Action<BPError> OnErrorProtocol;       //!<エラープロトコル受信コールバック
    public Action OnChangedRoomInfo;              //!<部屋情報変更受信コールバック
    public Action<BPRoomStatus> OnRoomStatus;     //!<部屋情報クライアントプロトコル用受信コール

	/// <summary>
	/// Set in _OnOpen and cleared in _OnClosed; Send and Close do nothing while it is false.
	/// </summary>
	private bool isOpen = false;
	private RoomBodyBase info;
	private WebSocket ws;
	private Uri uri; 
	private ulong[] memberIds;
	
	/// <summary>
	/// Held only for the current Open attempt and cleared after success, after the first error or
	/// on close, so each fires at most once per attempt.
	/// </summary>
	private Action onOpenCompleteCallback = null;
	private Action<bool, Exception> onOpenFailCallback = null;

	private bool isMulti = false;
	/// <summary>
	/// Last sequence number handed out; it goes up for each protocol delivered through AddProtocol,
	/// and MultiConnecter copies it between sockets.
	/// </summary>
	private ulong seq = 0;

	private ulong playerId = 0;

	private Stylish.Socket.MessageParser messageParser;
	private MsgPack.ObjectPacker objPacker = new MsgPack.ObjectPacker();

	public RoomSocket (RoomBodyBase info, ulong playerId, bool isMulti) {
		this.info = info;
		// The room id, the player id as clientId, and the room token travel in the query string of
		// a plain ws connection.
		this.uri = new Uri (string.Format("ws://{0}/rooms/{1}?clientId={2}&token={3}", info.server, info.id.ToString(), playerId.ToString(), info.token));
		this.isMulti = isMulti;
		this.playerId = playerId;

		CreateSocketMessageParser ();
	}

	//--------------------------

	public bool IsOpen {
		get {
			return this.isOpen;
		}
	}

	public ulong Id {
		get {
			return this.info.id;
		}
	}
	
	public ulong OwnerId {
		get {
			return this.info.owner_id;
		}
	}
	
	public string Title {
		get {
			return this.info.title;
		}
	}
	
	public ulong RoomTarget {
		get {
			return this.info.room_target;
		}
	}
	
	public ulong PlayerTarget {
		get {
			return this.info.player_target;
		}
	}
	
	public ulong QuestId {
		get {
			return this.info.quest_id;
		}
	}
	
	public ulong[] MemberIds {
		get {
			return this.memberIds != null ? this.memberIds : new ulong[0];
		}
	}
	
	public bool IsMulti {
		get {
			return this.isMulti;
		}
	}
	
	public ulong PlayerID {
		get {
			return this.playerId;
		}
	}
	
	public ulong Seq {
		get {
			return this.seq;
		}
		set {
			this.seq = value;
		}
	}



    /// <summary>
    /// Lobby status per player id; only the three lobby statuses are stored (see AddCompletStatus),
    /// and the owner is kept at RoomLobbyAllReady.
    /// </summary>
    Dictionary<ulong, BPCompletedStatus> completStatusMap = new Dictionary<ulong, BPCompletedStatus>();

    public Dictionary<ulong, BPCompletedStatus> CompletStatusMap
    {
        get { return completStatusMap; }
    }

    /// <summary>
    /// Set when a ReopenedRoom message arrives and cleared when a battle starts.
    /// </summary>
    public bool IsReopenedRoom { get; private set; }

    //--------------------------
	public void Open (Action onCompleteCallback, Action<bool, Exception> onFailCallback) {

		// When already connected, the success callback runs at once on the calling thread and no
		// new socket is made.
		if (this.isOpen) {
			onCompleteCallback ();
			return;
		}

		this.ws = new WebSocket (this.uri.ToString ());
		this.ws.OnOpen += _OnOpen;
		this.ws.OnMessage += _OnBinary;
		this.ws.OnClose += _OnClosed;
		this.ws.OnError += _OnError;
		
		this.onOpenCompleteCallback = onCompleteCallback;
		this.onOpenFailCallback = onFailCallback;

		// The socket is captured in a local so the pool thread connects the instance created here,
		// even if this.ws is replaced or cleared in the meantime.
		var _connecting = this.ws;
		// As on the engine's runtime, an exception on a pool thread is logged, not fatal.
		System.Threading.ThreadPool.QueueUserWorkItem (_ => { try { _connecting.Connect (); } catch (Exception e) { UnityEngine.Debug.LogException (e); } });
	}

	public void Close () {

		if (this.isOpen) {
			// _OnClosed clears this.ws, so the socket is captured first; calling _OnClosed
			// directly also unsubscribes the handlers, so the library's own close event is not
			// handled a second time.
			var _ws = this.ws;
			this._OnClosed (null, null);
			System.Threading.ThreadPool.QueueUserWorkItem (_ => _ws.Close ());
		}
	}

	public void Send (BPProtocol payload) {
            	
		// Messages sent while not connected are dropped without notice.
		if (!this.isOpen) {
			return;
		}

        this.ws.Send(this.ConvByte (payload));

	}

    public bool IsAllPlayersReady
    {
        get
        {
            // Every current member must have a RoomLobbyAllReady entry, and with no members the
            // result is true; for example, members {1,2} with 2 missing from the map gives false.
            for (int i = 0; i < this.MemberIds.Length; i++)
            {
                var id = this.MemberIds[i];
                if (!this.completStatusMap.ContainsKey(id)
                    || this.completStatusMap[id] != BPCompletedStatus.RoomLobbyAllReady)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public BPCompletedStatus CompletedStatusAtPlayerId(ulong playerId)
    {
        // The owner always counts as ready; any other player with no entry counts as not ready.
        if (this.OwnerId == playerId)
        {
            return BPCompletedStatus.RoomLobbyAllReady;
        }
        BPCompletedStatus status;
        if (this.completStatusMap.TryGetValue(playerId, out status))
        {
            return status;
        }
        return BPCompletedStatus.RoomLobbyNotReady;
    }


    public void UpdateInfo(RoomsBody roomsBody)
	{
		// Only the title and the quest id are copied; the other room fields keep their values.
		if (this.info != null)
		{
			this.info.title = roomsBody.title;
			this.info.quest_id = roomsBody.quest_id;
		}
	}

	void _OnOpen (object sender, EventArgs e) {
		// Marked open before the queued callbacks run, so Send already works inside them; both
		// stored callbacks are then cleared, so a later error does not report a failed open.
		this.isOpen = true;

		new MainThreadTask (() => {
			if (this.OnOpen != null) {
				OnOpen ();
			}
			
			if (this.onOpenCompleteCallback != null) {
				onOpenCompleteCallback ();
			}
			this.onOpenCompleteCallback = null;
			this.onOpenFailCallback = null;
		}).Start ();
	}

	/// <summary>
	/// Registers a handler for one message type. The sub-thread action, if any, runs directly in
	/// the parser callback. A MainThreadTask then stamps the protocol with the next seq and calls
	/// the main-thread action when one is given, or else OnProtocol. A type with a dedicated
	/// main-thread action therefore never reaches OnProtocol or the connecter's queue.
	/// </summary>
	void AddProtocol<TProtocol>(MessageParser messageParser, BPMsgType eventType, Action<TProtocol> onMessageInMainThread = null, Action<TProtocol> onMessageinSubThread = null) where TProtocol : BPProtocol {
		messageParser.AddEventType <TProtocol> ((ulong)eventType,  (TProtocol protocol) => {

			if (onMessageinSubThread != null) {
				onMessageinSubThread(protocol);
			}
			
			new MainThreadTask(()=>{
				((BPProtocol)protocol).seq = this.seq += 1ul;
				
				if (onMessageInMainThread != null) {
					onMessageInMainThread(protocol);
				} else {
					if ( this.OnProtocol != null ) {
						this.OnProtocol( protocol );
					}
				}
			}).Start();
		});
	}

	void _OnBinary (object sender, MessageEventArgs e) {
		// RawData is the whole frame; the parser reads the type header and dispatches to the
		// handlers registered below.
		messageParser.Parse (e.RawData);
	}

    void CreateSocketMessageParser()
    {
        messageParser = new Stylish.Socket.MessageParser((Stylish.Socket.MessageParser.Error error) =>
        {
            string errorMessage = error.Message;

            if (error is MessageParser.UnknownEventTypeError)
            {
                var e = (MessageParser.UnknownEventTypeError)error;
                BPMsgType type = (BPMsgType)(ulong)e.EventType;
                errorMessage = "何ぞこれ？ : " + type;
            }

            new MainThreadTask(() =>
            {
            }).Start();
        });

        // On battle start, the ready map is rebuilt with every member set to RoomLobbyNotReady,
        // except the owner, whom AddCompletStatus resets to RoomLobbyAllReady. This relies on
        // memberIds having been filled by an earlier JoinedRoom, LeftRoom or RoomStatus message.
        Action<BPStartedBattle> sbListner = (BPStartedBattle protocol) =>
        {
            new MainThreadTask(() =>
            {
                this.IsReopenedRoom = false;
                this.completStatusMap.Clear();
                for (int i = 0; i < this.memberIds.Length; i++)
                {
                    this.AddCompletStatus(this.memberIds[i], BPCompletedStatus.RoomLobbyNotReady);
                }
            }).Start();
        };
        this.AddProtocol<BPStartedBattle>(messageParser, BPMsgType.StartedBattle, null, sbListner);
        this.AddProtocol<BPStartedWave>(messageParser, BPMsgType.StartedWave, null, null);
        this.AddProtocol<BPBattleStateChanged>(messageParser, BPMsgType.BattleStateChanged, null, null);
        this.AddProtocol<BPEndWave>(messageParser, BPMsgType.EndWave, null, null);

		// After a result in a multi room, the owner asks the server to reopen the room and every
		// player asks for the room status; the result itself still goes on to OnProtocol.
		Action<BPBattleResult> brListner = (BPBattleResult protocol)=>{
			if(this.IsMulti)
			{
				//Return to Lobby
				if(PlayerID == OwnerId) 
				{
					this.Send( new BPReopenRoom());
					
				}
				this.Send(new BPGetRoomStatus());
				
			}
		};
        this.AddProtocol<BPBattleResult>(messageParser, BPMsgType.BattleResult, null, brListner);

        this.AddProtocol<BPEmoticon>(messageParser, BPMsgType.Emoticon, (BPEmoticon protocol) =>
        {
            if (OnEmoMsg != null)
                OnEmoMsg(protocol);
        }, null);

		this.AddProtocol<BPChat>(messageParser, BPMsgType.Chat, (BPChat protocol) =>
		{
			if(OnChatMsg != null)
				OnChatMsg(protocol);
		}, null);

        this.AddProtocol<BPLeftRoom>(messageParser, BPMsgType.LeftRoom, (BPLeftRoom protocol) =>
        {
            // Leaving replaces the member list from the message and drops the leaver's ready entry
            // before OnLeftRoom is raised.
            var obj = protocol;
            this.memberIds = protocol.members;
            if (this.completStatusMap.ContainsKey(obj.player_id))
            {
                this.completStatusMap.Remove(obj.player_id);
            }
            if (this.OnLeftRoom != null)
            {
                this.OnLeftRoom(obj);
            }
        }, null);

        this.AddProtocol<BPJoinedRoom>(messageParser, BPMsgType.JoinedRoom, (BPJoinedRoom protocol) =>
        {
            var obj = (BPJoinedRoom)protocol;
            // The member list is replaced, and the joiner is marked ready unless it is this
            // player. Any member still without an entry is added as ready, while entries already
            // present keep their status.
            this.memberIds = protocol.members;
            if (obj.player_id != this.PlayerID)
            {
                this.AddCompletStatus(obj.player_id, BPCompletedStatus.RoomLobbyAllReady);
            }
            for (int i = 0; i < this.memberIds.Length; i++)
            {
                //見つからないとき
                if (!this.completStatusMap.ContainsKey(this.memberIds[i]))
                {
                    this.AddCompletStatus(this.memberIds[i], BPCompletedStatus.RoomLobbyAllReady);
                }
            }
            if (this.OnJoinedRoom != null)
            {
                this.OnJoinedRoom(obj);
            }
        }, null);

        this.AddProtocol<BPSetTarget>(messageParser, BPMsgType.SetTarget, null, null);
        this.AddProtocol<BPReady>(messageParser, BPMsgType.Ready, null, null);

        Action<BPCompleted> bpCompleted = (BPCompleted protocol) =>
        {
            // The seq is raised here on the receiving thread and again in AddProtocol's task, so
            // each Completed message advances Seq by two; from 5, for example, the message ends
            // with seq 7. The protocol then also reaches OnProtocol.
            protocol.seq = seq += 1ul;
            new MainThreadTask(() =>
            {
                this.AddCompletStatus(protocol.player_id, protocol.CompletedStatus);
            }).Start();
        };
        this.AddProtocol<BPCompleted>(messageParser, BPMsgType.Completed, null, bpCompleted);

        this.AddProtocol<BPError>(messageParser, BPMsgType.Error, (BPError protocol) =>
        {
            if (OnErrorProtocol != null)
                OnErrorProtocol(protocol);
        }, null);


        this.AddProtocol<BPSPSkillInvoked>(messageParser, BPMsgType.SPSkillInvoked, null, null);
        this.AddProtocol<BPSkillChainExpired>(messageParser, BPMsgType.SkillChainExpired, null, null);
        this.AddProtocol<BPRepliedContinue>(messageParser, BPMsgType.RepliedContinue, null, null);
        this.AddProtocol<BPContinued>(messageParser, BPMsgType.Continued, null, null);
        this.AddProtocol<BPDumpedBattle>(messageParser, BPMsgType.DumpedBattle, null, null);

        this.AddProtocol<BPMaintenance>(messageParser, BPMsgType.Maintenance, (BPMaintenance protocol) =>
        {
            if (OnMaintenanceProtocol != null)
                OnMaintenanceProtocol(protocol);
        }, null);

        this.AddProtocol<BPRetired>(messageParser, BPMsgType.Retired, (BPRetired protocol) =>
        {
            if (OnRetirProtocol != null)
                OnRetirProtocol(protocol);
        }, null);

        this.AddProtocol<BPUseSkillResult>(messageParser, BPMsgType.UseSkillResult, (BPUseSkillResult protocol) =>
        {
            if (OnUseSkillResult != null)
                OnUseSkillResult(protocol);

        }, null);

        // Member ids are taken from the status on the receiving thread, before OnRoomStatus runs;
        // as with Completed, Seq advances by two per message.
        Action<BPRoomStatus> roomstatusListener = (BPRoomStatus protocol) =>
        {
            protocol.seq = seq += 1ul;
            this.memberIds = protocol.members;
        };
        this.AddProtocol<BPRoomStatus>(messageParser, BPMsgType.RoomStatus, (BPRoomStatus protocol) =>
        {
            if (OnRoomStatus != null)
                OnRoomStatus(protocol);
        }, roomstatusListener);

        messageParser.AddEmptyPayloadEventType((ulong)BPMsgType.ReopenedRoom, () =>
        {
            // The flag is set at once on the receiving thread and again in a MainThreadTask; this
            // message has no payload, takes no seq number and raises no callback.
            this.IsReopenedRoom = true;
            new MainThreadTask(() =>
            {
                this.IsReopenedRoom = true;
            }).Start();
        });
        // This empty-payload message only raises OnChangedRoomInfo and takes no seq number.
        messageParser.AddEmptyPayloadEventType((ulong)BPMsgType.ChangedRoomInfo, () =>
        {
            new MainThreadTask(() =>
            {
                if (this.OnChangedRoomInfo != null)
                {
                    this.OnChangedRoomInfo();
                }
            }).Start();
        });


    }


    private void _OnClosed (object sender, CloseEventArgs e) {

		// Clears the connection state and the pending open callbacks, then raises OnClosed through
		// a MainThreadTask; Close calls this directly before closing the socket.
		this.isOpen = false;
		
		this.ws.OnOpen -= _OnOpen;
		this.ws.OnMessage -= _OnBinary;
		this.ws.OnClose -= _OnClosed;
		this.ws.OnError -= _OnError;
		this.ws = null;
		
		this.onOpenCompleteCallback = null;
		this.onOpenFailCallback = null;
        
        new MainThreadTask( () => {
			if (this.OnClosed != null) {
				OnClosed ();
			}
        }).Start();
	}
	
	private void _OnError (object sender, WebSocketSharp.ErrorEventArgs e) {
		// The fail callback is taken and cleared before the task runs, so only the first error
		// after Open reports a failed open; OnError is captured as it stands when the error
		// arrives.
		Action<bool, Exception> tempOnOpenFailCallback = this.onOpenFailCallback;
		this.onOpenFailCallback = null;
		
		Action<Exception> tempOnError = this.OnError;
		
		new MainThreadTask( () => {
			if (tempOnOpenFailCallback != null) {
				tempOnOpenFailCallback (false, new Exception (e.Message));
			}
			
			if (tempOnError != null) {
				tempOnError (new Exception (e.Message));
			}
			
        }).Start();
	}


	/// <summary>
	/// Maps the payload's exact runtime type to its message type; subclasses and any type not
	/// listed throw.
	/// </summary>
	private byte[] ConvByte (BPProtocol payload) {
        BPMsgType eventType;
        var ty = payload.GetType();
        if (ty == typeof(BPUseSkill))
        {
            eventType = BPMsgType.UseSkill;
        }
        else if (ty == typeof(BPStartWave))
        {
            eventType = BPMsgType.StartWave;
        }
        else if (ty == typeof(BPStartBattle))
        {
            eventType = BPMsgType.StartBattle;
        }
        else if (ty == typeof(BPChat))
        {
            eventType = BPMsgType.Chat;
        }
        else if (ty == typeof(BPEmoticon))
        {
            eventType = BPMsgType.Emoticon;
        }
        else if (ty == typeof(BPSetTarget))
        {
            eventType = BPMsgType.SetTarget;
        }
        else if (ty == typeof(BPCompleted))
        {
            eventType = BPMsgType.Completed;
        }
        else if (ty == typeof(BPUseSPSkill))
        {
            eventType = BPMsgType.UseSPSkill;
        }
        else if (ty == typeof(BPReplyContinue))
        {
            eventType = BPMsgType.ReplyContinue;
        }
        else if (ty == typeof(BPSelectContinueBonus))
        {
            eventType = BPMsgType.SelectContinueBonus;
        }
        else if (ty == typeof(BPDumpBattle))
        {
            eventType = BPMsgType.DumpBattle;
        }
        else if (ty == typeof(BPRetire))
        {
            eventType = BPMsgType.Retire;
        }
        else if (ty == typeof(BPReopenRoom))
        {
            eventType = BPMsgType.ReopenRoom;
        }
        else if (ty == typeof(BPGetRoomStatus))
        {
            eventType = BPMsgType.GetRoomStatus;
        }
        else if (ty == typeof(BPChangedRoomInfo))
        {
            eventType = BPMsgType.ChangedRoomInfo;
        }
        else
        {
            throw new Exception("何ぞこれ？ : " + payload.GetType());
        }

        // The frame starts with the type code as two bytes, high byte first on a little-endian
        // host, followed by a zero byte and the MsgPack body. A type value of 258 (0x0102) starts
        // 0x01 0x02 0x00, and only the low 16 bits of the code are written.
        List<byte> bytes = new List<byte>();
        byte[] eType = BitConverter.GetBytes((int)eventType);

        bytes.Add(eType[1]);
        bytes.Add(eType[0]);
        bytes.Add((byte)0);
        bytes.AddRange(this.objPacker.Pack(payload));

        return bytes.ToArray();
	}

    /// <summary>
    /// Ignores any status other than the three lobby values, so the map holds only those; every
    /// stored update also resets the owner to RoomLobbyAllReady.
    /// </summary>
    private void AddCompletStatus(ulong playerID, BPCompletedStatus status)
    {
        //旧サーバから来たデッパワ対策
        if (status != BPCompletedStatus.RoomLobbyAllReady
            && status != BPCompletedStatus.RoomLobbyNotReady
            && status != BPCompletedStatus.RoomLobbyModifiedParty
            )
        {
            return;
        }

        this.completStatusMap[playerID] = status;
        //保険
        this.completStatusMap[this.OwnerId] = BPCompletedStatus.RoomLobbyAllReady;
    }

    //debug用のメソッド.

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void BSCDump()
    {
    }
}
