/*
 * Connects a MonoBehaviour to one RoomSocket. The Socket setter subscribes the connecter's
 * handlers to the socket's events, so generic protocols land in the inherited queue, while chat,
 * emoticon, skill-result, error, maintenance, retire and close events go to the public callback
 * fields. Each outgoing call builds one protocol object and passes it to RoomSocket.Send. Setup
 * must run before any send or RoomId read, and OnDestroy detaches from the socket when the
 * component is destroyed.
 */
using UnityEngine;
//----




public class MultiConnecter : BaseConnecter
{
    public MultiConnecter()
    {

    }

    public override ulong RoomId
    {
        get
        {
            // Reads the room id straight from the socket, so this throws if no socket has been
            // set.
            return this.socket.Id;
        }
    }

    public override RoomSocket Socket
    {
        get { return socket; }
        set
        {
            // The old socket's last sequence number is copied to the new one, so numbering of
            // received protocols continues across a socket swap; with no previous socket it starts
            // from 0.
            ulong seq = 0;
            if (socket != null){
                seq = socket.Seq;
                // Unsubscribing first keeps the old socket from feeding this connecter after the
                // swap.
                socket.OnProtocol -= Enqueue;
                socket.OnChatMsg -= ReceiveChatMsg;
                socket.OnEmoMsg -= ReceiveEmoMsg;
                socket.OnUseSkillResult -= ReceiveUseSkillResult;
                socket.OnMaintenanceProtocol -= ReceiveMaintenanceProtocol;
                socket.OnErrorProtocol -= ReceiveErrorProtocol;
                socket.OnRetirProtocol -= ReceiveRetireProtocol;
                socket.OnClosed -= ClosedSocket;
                socket = null;
            }
            socket = value;
            if (socket != null){
                socket.Seq = seq;
                socket.OnProtocol += Enqueue;
                socket.OnChatMsg += ReceiveChatMsg;
                socket.OnEmoMsg += ReceiveEmoMsg;
                socket.OnUseSkillResult += ReceiveUseSkillResult;
                socket.OnMaintenanceProtocol += ReceiveMaintenanceProtocol;
                socket.OnErrorProtocol += ReceiveErrorProtocol;
                socket.OnRetirProtocol += ReceiveRetireProtocol;
                socket.OnClosed += ClosedSocket;
            }
        }
    }

    public override bool IsMulti
    {
        get
        {
            return socket != null ? socket.IsMulti : false;
        }

    }

    public override ulong[] MemberIds
    {
        get
        {
            return socket != null ? socket.MemberIds : new ulong[0];
        }
    }

    public override Quests Quest
    {
        get
        {
            // Looks the quest up by the socket's QuestId, and gives null without a socket.
            return socket != null ? BaseQuestsPeer.RetrieveByPK(socket.QuestId, null) : null;
        }
    }

    //-------------------------------
    public override void Setup(RoomSocket socket)
    {
        // Goes through the property rather than the field so that the event handlers get attached.
        this.Socket = socket;
    }

    protected override void Request(BPProtocol p)
    {
        // RoomSocket.Send drops the message if the connection isn't open, so requests made before
        // Open completes are lost.
        this.Socket.Send(p);
    }

    public override void NoticeCompleted(ulong progress,BPCompletedStatus status)
    {
        //完了通知
        this.Request(new BPCompleted(this.socket.PlayerID, progress, status));
    }

    public override void StartWave()
    {
        this.Request(new BPStartWave());
    }

    public override void UseSkill(ulong triggerID,ulong skillID,ulong targetID)
    {
        // A skillID of 200 is sent as a BPUseSPSkill, which carries only the trigger and the
        // target; every other id goes out as BPUseSkill.
        if (skillID == 200)
            this.Request(new BPUseSPSkill(triggerID, targetID));
        else
            this.Request(new BPUseSkill(triggerID, skillID, targetID));
    }

    public override void Chat(ulong playerID, string body)
    {
        this.Request(new BPChat(playerID, body));
    }

    public override void Emoticon(ulong playerID, ulong emoticonID)
    {
        this.Request(new BPEmoticon(playerID, emoticonID));
    }

    public override void SetTarget(ulong unitID, ulong targetID)
    {
        this.Request(new BPSetTarget(unitID, targetID));
    }

    public override void Continue(bool continued)
    {
        this.Request(new BPReplyContinue(continued));
    }

    public override void SendSelectContinueBonus()
    {
        this.Request(new BPSelectContinueBonus());
    }

    public override void SendDumpBattle()
    {
        this.Request(new BPDumpBattle());
    }


    public override BPProtocol Peek()
    {
        // Unlike Queue.Peek, this returns null on an empty queue instead of throwing.
        if (pQueue.Count == 0) return null;
        var p = pQueue.Peek();
        return p != null ? p : null;
    }

    public override BPProtocol Dequeue()
    {
        if (pQueue.Count == 0) return null;
        return pQueue.Dequeue();
    }

    /// <summary>
    /// Subscribed to RoomSocket.OnProtocol, which only receives protocols that have no dedicated
    /// main-thread handler there.
    /// </summary>
    protected override void Enqueue(BPProtocol p)
    {
        pQueue.Enqueue(p);
    }

    protected override void ReceiveChatMsg(BPChat chat)
    {
        if (OnChatMsg != null)
            OnChatMsg(chat);
    }

    protected override void ReceiveUseSkillResult(BPUseSkillResult usResult)
    {
        if (OnUseSkillResult != null)
            OnUseSkillResult(usResult);
    }

    protected override void ReceiveEmoMsg(BPEmoticon emo)
    {
        if (OnEmoMsg != null)
            OnEmoMsg(emo);
    }

    protected override void ReceiveErrorProtocol(BPError error)
	{
		if (OnErrorProtocol != null)
            OnErrorProtocol(error);
	}

    protected void ReceiveMaintenanceProtocol(BPMaintenance maintenance)
    {
        if (OnMaintenance != null)
            OnMaintenance(maintenance);
    }

    protected void ReceiveRetireProtocol(BPRetired retired)
    {
        if (OnRetire != null)
            OnRetire(retired);
    }

    protected override void ClosedSocket()
    {
        if (OnClosedCallback != null)
            OnClosedCallback();
    }

    void OnDestroy()
    {
        //----
        Socket = null;

        OnChatMsg = null;
        OnEmoMsg = null;
        OnClosedCallback = null;
    }
}
