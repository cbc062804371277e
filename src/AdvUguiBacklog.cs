/*
 * Fills one backlog row from an AdvBacklog record, reports clicks on the row to the caller, and
 * turns off the voice icon and the button when the entry has no voice.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Utage;

//バックログビュー
[RequireComponent(typeof(UnityEngine.UI.Button))]
[AddComponentMenu("Utage/ADV/UiBacklog")]
public class AdvUguiBacklog : MonoBehaviour
{
	//テキスト
	public UguiNovelText text;
	//キャラクター
	public Text characterName;
	//ボイスアイコン
	public GameObject soundIcon;

	UnityEngine.UI.Button button;
	/// <summary>
	/// Fetches the Button component on first use and caches it in the field.
	/// </summary>
	public Button Button { get { return button ?? (button = GetComponent<Button>()); } }

	AdvBacklog data;
	public AdvBacklog Data { get { return data; } }

	//初期化
	public void Init(AdvBacklog data, Action<AdvUguiBacklog> ButtonClickedEvent, int index)
	{
		this.data = data;
		text.text = data.Text;
		characterName.text = data.CharacterName;
		Button.onClick.AddListener(() =>
			{
				// Passes this row back so the handler can read its Data.
				ButtonClickedEvent(this);
			}
		);
		//ボイスがないなら
		if (!data.IsVoice)
		{
			soundIcon.SetActive(false);
			Button.interactable = false;
		}
	}
}
