/*
 * Fills one chat row. It asks the given loader for the character thumbnail and sets the icon
 * whenever that loader calls back, fills the name, date and message labels, and makes the row
 * clickable only when a click callback is passed.
 */
using UnityEngine;
using System;



/// <summary>
/// チャットUIで表示されるチャット1つ分を表すコンポーネント
/// </summary>
public class UIChatCell : MonoBehaviour
{
	/// <summary>
	/// 顔画像テクスチャ
	/// </summary>
	[SerializeField]
	UITexture iconTexture = null;

	/// <summary>
	/// 名前ラベル
	/// </summary>
	[SerializeField]
	UILabel nameLabel = null;

	/// <summary>
	/// 日付ラベル
	/// </summary>
	[SerializeField]
	UILabel dateLabel = null;

	/// <summary>
	/// テキストラベル
	/// </summary>
	[SerializeField]
	UILabel textLabel = null;

	Color defaultTextColor;
	Action onClickCell = null;

	public void OnClickCell()
	{
		if (onClickCell != null)
		{
			onClickCell();
		}
	}

	private void SetOnClickCell(Action onClickCell)
	{
		// Taps can reach OnClickCell only while the collider is enabled, so a row without a
		// callback ignores input.
		collider.enabled = onClickCell != null;
		this.onClickCell = onClickCell;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="name">名前ラベルの文字列（表示したいなら）</param>
	/// <param name="message">テキストラベルの文字列</param>
	/// <param name="characterId">キャラID</param>
	/// <param name="charaThumbnailLoadHandler">キャラサムネイル画像を取得するローディングハンドラ</param>
	/// <param name="textColor">テキストラベルの文字色（指定したいなら）</param>
	/// <param name="date">日時ラベルの文字列（表示したいなら）</param>
	/// <param name="onClickCell">セルがクリックされた時のコールバック（必要ならば）</param>
	public void Setup(
		string name,
		string message,
		ulong characterId,
		Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
		Color? textColor = null,
		string date = "",
		Action onClickCell = null
		)
	{
		// The id passed back is not checked; the icon is set to whatever texture arrives, whenever
		// the handler calls back.
		charaThumbnailLoadHandler(characterId, (id, icon) =>
		{
			iconTexture.mainTexture = icon;
		});

		nameLabel.text = name;
		dateLabel.text = date;
		textLabel.text = message;
		// Without a colour, the text goes back to the colour captured in Awake.
		textLabel.color = textColor.HasValue ? textColor.Value : this.defaultTextColor;

		SetOnClickCell(onClickCell);
	}

	void Awake()
	{
		this.defaultTextColor = textLabel.color;

		// A cell cannot be clicked until a Setup call passes a callback.
		SetOnClickCell(null);
	}
}
