/*
 * Shows a skill's name with either the player pair or the enemy pair of label and background, then
 * activates itself and plays its Animation. When OnAnimationFinish is called, it passes the stored
 * UnitID to the close callback once and deactivates the object. IsRunning reads the object's
 * active flag, so it is true from Show until the finish handler runs.
 */
using UnityEngine;
using System;

/// <summary>
/// バトルでスキル名を表示するコンポーネントです。
/// </summary>
public class UIBattleSkillNameToast : MonoBehaviour
{
	/// <summary>
	/// プレイヤー用のメッセージ
	/// </summary>
	[SerializeField]
	UILabel messeageLabel = null;

	/// <summary>
	/// プレイヤー用の背景
	/// </summary>
	[SerializeField]
	UISprite backgroundSprite = null;

	/// <summary>
	/// 敵用のメッセージ
	/// </summary>
	[SerializeField]
	UILabel messeageLabelForEnemy = null;

	/// <summary>
	/// 敵用の背景
	/// </summary>
	[SerializeField]
	UISprite backgroundSpriteForEnemy = null;

	/// <summary>
	/// アニメーション
	/// </summary>
	[SerializeField]
	Animation anime = null;

	/// <summary>
	/// アニメーション終了時に呼ばれるコールバック
	/// </summary>
	Action<ulong> closeCallback = null;


	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	public bool IsRunning
	{
		get { return this.gameObject.activeSelf; }
	}

	/// <summary>
	/// プレイヤーユニットのID
	/// </summary>
	public ulong UnitID
	{
		get;
		private set;
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	/// <param name="unitID">プレイヤーのユニットID</param>
	/// <param name="skillInfo">再生するスキル情報</param>
	/// <param name="unitType">ユニットタイプ</param>
	/// <param name="closeCallback">アニメーション終了時のコールバック</param>
	public void Show(ulong unitID, SoldierSkillInfo skillInfo, BattleUnit.UnitType unitType, Action<ulong> closeCallback)
	{
		this.UnitID = unitID;
		this.closeCallback = closeCallback;
		// プレイヤーの場合
		bool is_player = unitType == BattleUnit.UnitType.Player;
		this.messeageLabel.enabled = is_player;
		this.backgroundSprite.enabled = is_player;
		this.messeageLabelForEnemy.enabled = !is_player;
		this.backgroundSpriteForEnemy.enabled = !is_player;

		if (is_player)
		{
			//プレイヤーの場合
			this.messeageLabel.text = skillInfo.skill.Name();
			// The player frame is chosen in this order: Attack-type skills first, then the main
			// effect's attack classification, then its recover classification, and otherwise the
			// last frame.
			if (skillInfo.type == SoldierSkillInfo.SkillType.Attack)
			{
				this.backgroundSprite.spriteName = "skillframe_ch_1";
			}
			// エフェクト意味的な効果分類で切り分け
			else if (skillInfo.mainSkillEffect.IsEffectAttack)
			{
				this.backgroundSprite.spriteName = "skillframe_ch_2";
			}
			else if (skillInfo.mainSkillEffect.IsEffectRecover)
			{
				this.backgroundSprite.spriteName = "skillframe_ch_3";
			}
			else
			{
				this.backgroundSprite.spriteName = "skillframe_ch_4";
			}

		}
		else
		{
			//  敵キャラの場合
			this.messeageLabelForEnemy.text = skillInfo.skill.Name();
		}

		// 表示する
		this.gameObject.SetActive(true);
		// アニメーション再生
		this.anime.Play();
	}

	/// <summary>
	/// アニメーション終了時に呼ばれる
	/// </summary>
	void OnAnimationFinish()
	{
		if (this.closeCallback != null)
		{
			this.closeCallback(this.UnitID);
			// The callback is cleared after it runs, so a second finish call before the next Show
			// only hides the object.
			closeCallback = null;
		}
		this.gameObject.SetActive(false);
	}

}
