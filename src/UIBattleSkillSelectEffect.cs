/*
 * Turns a particle object on and off to show skill selection, and plays a send clip on it. While
 * the clip plays, Selected only records the flag. When the clip ends, the coroutine puts the
 * particle back to the clip's first frame and sets its visibility from the latest Selected value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキル選択時のエフェクトを管理するクラス
/// </summary>
public class UIBattleSkillSelectEffect : MonoBehaviour
{
	const string ANIME_CLIP_NAME = "HosiAnime";

	/// <summary>
	/// エフェクトのゲームオブジェクト
	/// </summary>
	[SerializeField]
	GameObject particle = null;

	/// <summary>
	/// 送信演出のアニメーション
	/// </summary>
	[SerializeField]
	Animation sendAnim = null;

	/// <summary>
	/// 選択されているかどうか
	/// </summary>
	bool isSelected;

	/// <summary>
	/// 選択されているかどうか
	/// </summary>
	public bool Selected
	{
		get
		{
			return isSelected;
		}
		set
		{
			isSelected = value;
			// Visibility is not touched while the send clip plays, so a change in selection cannot
			// hide it partway.
			if (!sendAnim.IsPlaying(ANIME_CLIP_NAME))
			{
				particle.SetActive(value != false);
			}
		}
	}

	/// <summary>
	/// 送信演出を開始する
	/// </summary>
	public void PlaySendAnimation()
	{
		StartCoroutine(_PlaySendAnimation());
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		Selected = false;
	}

	IEnumerator _PlaySendAnimation()
	{
		particle.SetActive(true);

		sendAnim.Rewind(ANIME_CLIP_NAME);
		sendAnim.Play(ANIME_CLIP_NAME);
		while (sendAnim.IsPlaying(ANIME_CLIP_NAME))
		{
			yield return null;
		}
		// Sampling time 0 puts the particle back to the clip's starting pose before it is hidden
		// or kept for selection.
		particle.SampleAnimation(sendAnim.GetClip(ANIME_CLIP_NAME), 0.0f);
		particle.SetActive(false != Selected);
	}
}
