/*
 * Fills a chat balloon with a message that is wrapped every lineLength characters, colours it, and
 * raises the depths of the frame, beak and label by a static counter that all balloons share. Each
 * Setup adds 3 to the counter, so a balloon set up later draws above the ones before it.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// チャットの吹き出しを表示するコンポーネント
/// </summary>
[Serializable]
public class UIChatBalloon : UIBalloon
{
	[SerializeField]
	UILabel		label = null;
	[SerializeField]
	UIWidget	beakWidget = null;
	[SerializeField]
	UIWidget	frameWidget = null;
	Color		defaultTextColor;
	static int	MESSAGE_MIN_LENGTH = 2;

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(ulong playerID, string inMessage, int lineLength = 15, Color? textColor = default(Color?))
	{
		//改行処理
		StringBuilder sb = new StringBuilder();
		int textLength = 0;
		// Characters are counted whatever they are, including newlines already in the message.
		// Example: with lineLength 15, a 20-character message becomes 15 characters, a newline,
		// then 5 characters.
		for (int i = 0; i < inMessage.Length; i++)
		{	//メッセージの長さを取得
			if ((++textLength) > lineLength)
			{	//改行後の文字が1文字目になる
				sb.Append("\n");
				textLength = 1;
			}

			sb.Append(inMessage[i]);
		}

		// A one-character message is padded with a space on each side, and an empty message
		// becomes two spaces.
		if (sb.Length < MESSAGE_MIN_LENGTH)
		{	//2文字未満だった場合の処理
			sb.Insert(0, ' ');
			sb.Append(' ');
		}

		PlayerID = playerID;
		// ウィジェットに表示する文字を指定する
		label.text = sb.ToString();
		label.color = textColor.HasValue ? textColor.Value : this.defaultTextColor;

		// 深度を加算して、背景とラベルが正しい順序で描画されるようにする
		UIBalloon.currentDepthAddition += 3;
		this.depthAddition = UIBalloon.currentDepthAddition;
		this.frameWidget.depth += depthAddition;
		this.beakWidget.depth += depthAddition;
		this.label.depth += depthAddition;

		return;
	}

	protected override void Awake()
	{
		base.Awake();

		// The label's colour at Awake is used whenever Setup is given no textColor.
		this.defaultTextColor = label.color;
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}
}
