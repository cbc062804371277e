/*
 * Shows one player unit's name, element icon, HP count, HP bar and status effects, and reports its
 * unit ID when clicked. Init fills the fixed fields and then calls Setup; later calls to Setup
 * update HP and effects. One frame after Start, each label's font size is scaled by its current
 * width against the width recorded in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// プレイヤー側のキャラ名、HPの表示を行う
/// </summary>
public class UIBattlePlayerStatePanel : MonoBehaviour
{

	/// <summary>
	/// キャラ名
	/// </summary>
	[SerializeField]
	UILabel nameLabel;

	/// <summary>
	/// 状態異常
	/// </summary>
	[SerializeField]
	UILabel
		effectLabel;

	/// <summary>
	/// HP
	/// </summary>
	[SerializeField]
	UILabel
		hpLabel;

	/// <summary>
	/// HPバー
	/// </summary>
	[SerializeField]
	UISlider hpSlider;

	/// <summary>
	/// 属性
	/// </summary>
	[SerializeField]
	UISprite attrSprite;

	/// <summary>
	/// Receives the effects array on every Setup.
	/// </summary>
	[SerializeField]
	UIUnitStatusEffect statusEffect;

	float initNameLabelSizeX;
	float initEffectLabelSizeX;
	float initHPLabelSizeX;

	ulong unitID;
	ulong oldHP;

	Action<ulong> onSelectCallback;

	/// <summary>
	/// 初期化。
	/// </summary>
	public void Init (SoldierInfo info, Action<ulong> onSelectCallback)
	{
		this.unitID = info.UnitID;

		nameLabel.text = info.DisplayedName;
		// oldHP is set before Setup, so the first StartCount call gets the same HP as both its old
		// and new value.
		oldHP = info.HP;
		this.onSelectCallback = onSelectCallback;

		attrSprite.spriteName = info.ElementType.BattleSpriteName ();

		Setup (info.HP, info.MaxHP, info.Effects);
	}

	/// <summary>
	/// HPやバフエフェクトのセット。
	/// </summary>
	public void Setup (ulong hp, ulong maxHP, BPUnitEffect[] effects)
	{
		// StartCount receives the previous HP and the new HP; oldHP then keeps the new value for
		// the next update.
		hpLabel.StartCount (oldHP, hp, 0.4f);
		oldHP = hp;
		// The bar fill is hp / maxHP as floats: 300 of 1200 gives 0.25. A maxHP of 0 gives NaN
		// when hp is 0, and infinity otherwise.
		hpSlider.value = (float)hp / (float)maxHP;

		statusEffect.Effects = effects;
	}

	/// <summary>
	/// 初期化時の処理
	/// </summary>
	void Awake ()
	{
		// ラベルサイズの比率に文字サイズを調整する用に初期値を設定
		initNameLabelSizeX = nameLabel.localSize.x;
		initEffectLabelSizeX = effectLabel.localSize.x;
		initHPLabelSizeX = hpLabel.localSize.x;
	}

	void OnDestroy ()
	{
		onSelectCallback = null;
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	void Start ()
	{		
		// ラベル調整のためのメソッド実行
		StartCoroutine (_ReFontSize ());
	}

	/// <summary>
	/// 各ラベルのサイズ調整のためのコルーチン(フォントサイズセット時に設定するとUIが完成していないためコルーチンを挟む必要がある)
	/// </summary>
	IEnumerator _ReFontSize ()
	{
		yield return null;		
		ReFontSize ();
	}
	
	/// <summary>
	/// ラベルのサイズ計算、調整を行う
	/// </summary>
	void ReFontSize ()
	{
		// 初期サイズに対する現在のラベル幅の比率でフォントサイズを調整
		nameLabel.fontSize = (int)(nameLabel.fontSize * (nameLabel.localSize.x / initNameLabelSizeX));
		// Example: a font size of 24 with an initial width of 200 and a current width of 150 gives
		// 24 * 0.75 = 18; the int cast drops any fraction.
		effectLabel.fontSize = (int)(effectLabel.fontSize * (effectLabel.localSize.x / initEffectLabelSizeX));
		hpLabel.fontSize = (int)(hpLabel.fontSize * (hpLabel.localSize.x / initHPLabelSizeX));
	}

	/// <summary>
	/// クリック処理
	/// </summary>
	void OnClick ()
	{
		// Nothing happens after OnDestroy clears the callback, or if Init was never called.
		if (onSelectCallback != null) {
			onSelectCallback (unitID);
		}
	}
}
