using System;
using System.Collections.Generic;

/// <summary>
/// PageEventEvent のディスパッチャ
/// </summary>
public class PageEventDispatcher
{
	/// <summary>
	/// 不明なイベントが飛んできたときに呼ばれる
	/// </summary>
	private Action<string> errorHandler;
	
	/// <summary>
	/// 受け取るオブジェクト
	/// </summary>
	private List<IPageEventReceiver> receivers = new List<IPageEventReceiver> ();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="errorHandler"></param>
	public PageEventDispatcher (Action<string> errorHandler)
	{
		this.errorHandler = errorHandler;
	}
	
	public void Add (IPageEventReceiver receiver)
	{
		receivers.Add (receiver);
	}
	
	/// <summary>
	/// イベントを送る
	/// 
	/// もしオブジェクト達がどれもイベントに対応出来なかったら
	/// 不明なイベントが飛んできたという意味のエラーになる
	/// </summary>
	/// <param name="pageEvent">送りたいイベント</param>
	public void SendEvent (IPageEvent pageEvent)
	{
		// Receivers are asked in the order they were added; the first to return true takes the
		// event and no later one sees it.
		foreach (var receiver in receivers) {
			if (receiver.OnReceivedEvents (pageEvent)) {
				return;
			}
		}

		var error = "不明なイベントが飛んできた! '" + pageEvent.ToString () + "'";
		// Reached only when no receiver accepted the event, including when none are registered.
		errorHandler (error);
	}
}
