/*
 * Shows a skill-name cut-in for one unit, playing queued skills one at a time. Show adds entries
 * and starts StartShow only when the queue was empty. StartShow sets the label and frame sprite
 * from the head entry and plays the animation to its end. It then dequeues and restarts itself
 * while entries remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 必殺技発動時にカットインするスキル名ラベルを制御するコンポーネント
/// </summary>
public class UIBattleCutinSkillLabel : MonoBehaviour
{
	////////////////////////////////////////////////////////////////

	private const string ANIMATION_NAME = "CutinSkillLabel";
	
	////////////////////////////////////////////////////////////////

	/// <summary>
	/// ユニットのサムネイル？
	/// </summary>
	[SerializeField]
	private UITexture unitThumbnailView;

	/// <summary>
	/// スキル名
	/// </summary>
	[SerializeField]
	private UILabel skillNameLabel;

	/// <summary>
	/// スキルカットイン背景
	/// </summary>
	[SerializeField]
	private UISprite backgroundSprite;

	/// <summary>
	/// アニメーション
	/// </summary>
	[SerializeField]
	private Animation anime;

	////////////////////////////////////////////////////////////////

	private Queue<SoldierSkillInfo> queue = new Queue<SoldierSkillInfo>();
	
	////////////////////////////////////////////////////////////////

	public UInt64 UnitID { get; private set; }
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="unitID" type="UInt64">このUIを持つユニットのID</param>
	/// <param name="charaId" type="UInt64">ユニットのキャラID</param>
	/// <param name="charaThumbnailLoadHandler" type="Action<UInt64, Action<UInt64, Texture2D>">ユニットのサムネイル取得方法</param>
	public void Setup (UInt64 unitID, UInt64 charaId, Action<UInt64, Action<UInt64, Texture2D>> charaThumbnailLoadHandler)
	{
		// The thumbnail is set whenever the handler calls back, which may be after Setup returns;
		// the id it passes back is ignored.
		charaThumbnailLoadHandler (charaId, (id, thumTex) => {
			unitThumbnailView.mainTexture = thumTex;
		});
		this.UnitID = unitID;
	}

	public void Show (SoldierSkillInfo skillInfo)
	{
		if (skillInfo == null) {
			return;
		}
		queue.Enqueue (skillInfo);
		// Null infos are dropped, and only the entry that fills an empty queue starts the
		// coroutine.
		if (queue.Count == 1) {
			StartCoroutine (StartShow ());
		}
	}

	private void OnDestroy ()
	{
		// Stops any chained StartShow and drops all pending entries.
		StopAllCoroutines ();
		queue.Clear ();
	}
	
	private IEnumerator StartShow ()
	{
		// 念のため1フレーム待つ
		yield return null;
		
		if (queue.Count <= 0) {
			yield break;
		}

		var skillInfo = queue.Peek ();

		try {
			skillNameLabel.text = skillInfo.skill.Name ();
			// Attack-type skills use frame 1. Otherwise the main effect picks frame 2 for an
			// attack, 3 for a recovery and 4 for anything else.
			if (skillInfo.type == SoldierSkillInfo.SkillType.Attack) {
				backgroundSprite.spriteName = "skillframe_cutin_1";
			} else if (skillInfo.mainSkillEffect.IsEffectAttack) {
				backgroundSprite.spriteName = "skillframe_cutin_2";
			} else if (skillInfo.mainSkillEffect.IsEffectRecover) {
				backgroundSprite.spriteName = "skillframe_cutin_3";
			} else {
				backgroundSprite.spriteName = "skillframe_cutin_4";
			}
		} catch (Exception) {
			// If reading the info throws, that entry is dropped without playing and the next
			// entry, if any, starts.
			if (queue.Count > 0) {
				queue.Dequeue ();
			}

			if (queue.Count > 0) {
				StartCoroutine (StartShow ());
			}
			yield break;
		}
		backgroundSprite.gameObject.SetActive (true);

		// Rewinding to time 0 makes each cut-in play from the start, even one that repeats.
		anime [ANIMATION_NAME].time = 0.0f;
		anime.Play (ANIMATION_NAME);
		while (anime.IsPlaying (ANIMATION_NAME)) {
			yield return null;
		}

		backgroundSprite.gameObject.SetActive (false);

		if (queue.Count > 0) {
			queue.Dequeue ();
		}

		if (queue.Count > 0) {
			StartCoroutine (StartShow ());
		}
	}

	private void Awake ()
	{
		// 表示オフで開始する
		backgroundSprite.gameObject.SetActive (false);
	}
}
