/*
 * Shows one continue bonus chest. Setup shows the closed chest, hides the balloon and stores the
 * selection callback. OpenBox records the bonus type, switches to the highlighted or the opened
 * chest, copies the balloon width from one of two reference widgets, and shows the balloon sprite
 * that a static table gives for that type. OnClickBox plays a sound and passes the box itself to
 * the callback, so the caller reads ContinueBonusType from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// コンティニュー時の報酬箱
/// </summary>
public class UIContinueBonuseBox : MonoBehaviour
{
	/// <summary>
	/// 宝箱のスプライト
	/// </summary>
	[SerializeField]
	UISprite boxSprite = null;

	/// <summary>
	/// 吹き出しのスプライト
	/// </summary>
	[SerializeField]
	UISprite balloonSprite = null;

	/// <summary>
	/// クリック判定ボタン
	/// </summary>
	[SerializeField]
	UIButton button = null;

	/// <summary>
	/// 吹き出しでのサイズ計算に使うウィジェットS
	/// </summary>
	[SerializeField]
	UIWidget sizeSWidget = null;

	/// <summary>
	/// 吹き出しでのサイズ計算に使うウィジェットL
	/// </summary>
	[SerializeField]
	UIWidget sizeLWidget = null;

	/// <summary>
	/// クリックされた時の処理
	/// </summary>
	Action<UIContinueBonuseBox> onSelectDelegate = null;

	/// <summary>
	/// 提供しているコンティニューボーナスのタイプ
	/// </summary>
	BPContinueBonusType continueBonus;

	/// <summary>
	/// コンティニューのボーナスのタイプに対して吹き出しのスプライト名を紐づけるテーブル
	/// </summary>
	private static readonly Dictionary<BPContinueBonusType, string> balloonSpriteMap = new Dictionary<BPContinueBonusType, string>() {
		{ BPContinueBonusType.HPUP, "battle_continue_bonus_hp" },
		{ BPContinueBonusType.AttackUP, "battle_continue_bonus_attack" },
		{ BPContinueBonusType.DefenseUP, "battle_continue_bonus_defense" },
		{ BPContinueBonusType.MagicAttackUP, "battle_continue_bonus_magic_attack" },
		{ BPContinueBonusType.MagicDefenseUP, "battle_continue_bonus_magic_defense" },
	};

	/// <summary>
	/// セットアップ処理
	/// </summary>
	/// <param name="onSelectDelegate">クリックされた時のコールバック</param>
	public void Setup(Action<UIContinueBonuseBox> onSelectDelegate)
	{
		this.onSelectDelegate = onSelectDelegate;
		// The chest name is also written to the button's normalSprite, so the button's normal
		// state shows the same image as boxSprite.
		this.boxSprite.spriteName = this.button.normalSprite = "battle_continue_chest";
		this.balloonSprite.enabled = false;
		this.balloonSprite.spriteName = null;
	}

	/// <summary>
	/// 箱を開けた状態にする
	/// </summary>
	/// <param name="continueBonusType">提供しているコンティニューボーナスのタイプ</param>
	/// <param name="isHilight">ハイライト化したいかどうか</param>
	public void OpenBox(BPContinueBonusType continueBonusType, bool isHilight = false)
	{
		this.continueBonus = continueBonusType;
		if (isHilight)
		{
			this.boxSprite.spriteName = button.normalSprite = "battle_continue_chest_select";
			// A highlighted box takes the width of the L reference widget, and a plain one takes
			// the width of the S widget.
			this.balloonSprite.width = this.sizeLWidget.width;
		}
		else
		{
			this.boxSprite.spriteName = button.normalSprite = "battle_continue_chest_open";
			this.balloonSprite.width = this.sizeSWidget.width;
		}

		string spriteName = null;
		// For a type that is not in the table, spriteName stays null, yet the balloon is still
		// enabled below.
		balloonSpriteMap.TryGetValue(continueBonusType, out spriteName);

		this.balloonSprite.enabled = true;
		this.balloonSprite.spriteName = spriteName;
	}

	/// <summary>
	/// クリックされた時の処理
	/// </summary>
	public void OnClickBox()
	{
		// The sound plays even when there is no callback.
		AudioPlayer.GetInstance().PlaySE(SeType.SeBattleTreasureBoxDrop);
		if (this.onSelectDelegate != null)
		{
			this.onSelectDelegate(this);
		}
	}

	/// <summary>
	/// 提供しているコンティニューボーナスの種類を取得
	/// </summary>
	public BPContinueBonusType ContinueBonusType
	{
		// Before OpenBox is called, this returns the enum's default value.
		get { return this.continueBonus; }
	}
}
