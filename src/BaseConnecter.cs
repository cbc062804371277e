/*
 * Defines the contract a battle component uses to talk to a room. Outgoing actions such as skills,
 * chat and wave starts are abstract sends. Received protocols arrive either through the public
 * callback fields or through a queue read with Peek and Dequeue. Subclasses wire a RoomSocket's
 * events to the protected Receive and Enqueue members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
//----
using WebSocketSharp;
using MsgPack;
using Stylish.Socket;
using WebSocket = WebSocketSharp.WebSocket;


[Serializable]
public abstract class BaseConnecter : MonoBehaviour
{
    public abstract ulong RoomId{get;}
    public Action<BPChat> OnChatMsg;              //!<チャット受信コールバック
    public Action<BPEmoticon> OnEmoMsg;           //!<エモーティコン受信コールバック
    public Action<BPMaintenance> OnMaintenance;   //!<メンテナンスプロトコル受信コールバック
    public Action<BPRetired> OnRetire;            //!<リタイアプロトコル受信コールバック
    public Action<BPUseSkillResult> OnUseSkillResult; //!<スキル結果プロトコル受信コールバック
    public Action<BPError> OnErrorProtocol;       //!<エラープロトコル受信コールバック
    public Action OnClosedCallback;               //!<切断コールバック

    /// <summary>
    /// In MultiConnecter, assigning this attaches the connecter's handlers to the socket's events
    /// and detaches them from the socket it replaces.
    /// </summary>
    public abstract RoomSocket Socket { get; set; }
    public abstract bool IsMulti{get;}
    public abstract ulong[] MemberIds{get;}
    public abstract Quests Quest { get; }

    protected RoomSocket socket;

    public abstract void Setup(RoomSocket socket);
    public abstract void NoticeCompleted(ulong progress,BPCompletedStatus status);
    public abstract void StartWave();
    public abstract void UseSkill(ulong triggerID,ulong skillID,ulong targetID);
    public abstract void Chat(ulong playerID, string body);
    public abstract void Emoticon(ulong playerID, ulong emoticonID);
    public abstract void SetTarget(ulong unitID,ulong targetID);
    public abstract void Continue(bool continued);
    public abstract void SendSelectContinueBonus();
    public abstract void SendDumpBattle();
    /// <summary>
    /// Peek reads the next queued protocol without removing it, and Dequeue removes it; in
    /// MultiConnecter both return null when the queue is empty.
    /// </summary>
    public abstract BPProtocol Peek();
    public abstract BPProtocol Dequeue();

    protected abstract void Request(BPProtocol p);
    protected abstract void Enqueue(BPProtocol p);
    protected abstract void ReceiveChatMsg(BPChat chat);
    protected abstract void ReceiveEmoMsg(BPEmoticon emo);
    protected abstract void ReceiveUseSkillResult(BPUseSkillResult usResult);
    protected abstract void ReceiveErrorProtocol(BPError error);
    protected abstract void ClosedSocket();

    /// <summary>
    /// Holds protocols pushed by Enqueue until the game reads them; subclasses both fill it and
    /// drain it.
    /// </summary>
    protected Queue<BPProtocol> pQueue = new Queue<BPProtocol>();

}
