using UnityEngine;
using System;

/// <summary>
/// 奥義のボタンコンポーネント
/// </summary>
public class UIBattleSpecialSkillButton : MonoBehaviour
{
	/// <summary>
	/// 奥義ゲージのエフェクト
	/// </summary>
	[SerializeField]
	UIOugiEffect ougiEff = null;

	/// <summary>
	/// クリック時の処理
	/// </summary>
	Action<ulong> onClickDelegate = null;

	/// <summary>
	/// 現在の奥義ポイント
	/// </summary>
	public ulong SpecialSkillPoint
	{
		get;
		set;
	}

	/// <summary>
	/// サーバーへの送信待ち状態か
	/// </summary>
	public bool IsSendWaiting
	{
		get;
		set;
	}

	/// <summary>
	/// 選択されているか
	/// </summary>
	public bool IsSelectd
	{
		set
		{
			this.ShowSelectedOugiEff(value);
		}
	}

	/// <summary>
	/// スキル情報
	/// </summary>
	public SoldierSkillInfo SkillInfo
	{
		get;
		private set;
	}

	/// <summary>
	/// 有効か
	/// </summary>
	public bool IsEnabled
	{
		get;
		private set;
	}

	/// <summary>
	/// 操作できるかどうか
	/// </summary>
	public bool IsOperable
	{
		get;
		private set;
	}

	/// <summary>
	/// スキルの関わる処理で使う番号を取り出す
	/// </summary>
	public ulong Number
	{
		get
		{
			// ulong.MaxValue stands in for the number when no skill is set.
			return this.IsEnabled ? this.SkillInfo.Number : ulong.MaxValue;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="isOperable">操作できるかどうか</param>
	/// <param name="skillInfo">スキル情報</param>
	/// <param name="onClickDelegate">クリック時のコールバック</param>
	public void Init(bool isOperable, SoldierSkillInfo skillInfo, System.Action<ulong> onClickDelegate)
	{
		this.IsOperable = isOperable;
		this.SkillInfo = skillInfo;
		this.onClickDelegate = onClickDelegate;
		this.IsSelectd = false;

		// 有効かどうか
		this.IsEnabled = skillInfo != null ? true : false;
	}

	/// <summary>
	/// クリックされた時の処理を再生する
	/// </summary>
	public void OnClick()
	{
		if (this.IsEnabled && this.IsOperable && this.onClickDelegate != null)
		{
			this.onClickDelegate(this.Number);
		}
	}

	/// <summary>
	/// 奥義ゲージの溜まっている数を表示する
	/// </summary>
	/// <param name="count">表示する数</param>
	public void SetOugiCount(ulong count)
	{
		this.ougiEff.SetOugiCount(count);
	}

	/// <summary>
	/// ハイライトのエフェクトを表示する
	/// </summary>
	/// <param name="isHilight">ハイライトをするかどうか</param>
	/// <param name="force">強制的に表示するかどうか</param>
	public void HilightOugiEff(bool isHilight = true, bool force = false)
	{
		this.ougiEff.SetSprite(!isHilight);
		if (!force)
		{
			// Without force, the gauge effect is hidden while points are short; Update shows it
			// again once the cost is covered.
			if (this.SpecialSkillPoint < this.SkillInfo.skill.Cost())
			{
				this.ShowOugiEff(false);
			}
		}
	}

	void Update()
	{
		if (!this.IsEnabled)
		{
			return;
		}

		// Update only ever shows the effect; hiding it is left to HilightOugiEff.
		if (this.SpecialSkillPoint < this.SkillInfo.skill.Cost())
		{
		}
		else
		{
			this.ShowOugiEff(true);
		}
	}

	void OnFlickTouchStart() { }
	void OnFlickTouchEnd() { }

	/// <summary>
	/// 奥義のエフェクトを表示するかどうか
	/// </summary>
	/// <param name="isShow">表示するかどうか</param>
	void ShowOugiEff(bool isShow)
	{
		// Skipping an unchanged state avoids resetting the sprite every frame from Update.
		if (this.ougiEff.gameObject.activeSelf == isShow)
		{
			return;
		}
		// 必ず奥義エフェクトが表示されるようにする
		this.ougiEff.SetSprite(true);
		this.ougiEff.gameObject.SetActive(isShow);
	}

	/// <summary>
	/// スキルが選択されているかどうかを表示
	/// </summary>
	/// <param name="isSelected">選択されているかどうか</param>
	void ShowSelectedOugiEff(bool isSelected)
	{
		this.ougiEff.IsSelected = isSelected;
	}
}
