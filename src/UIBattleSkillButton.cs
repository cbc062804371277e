/*
 * Runs one battle skill button as a state machine. Init picks gauge sprite names for the button's
 * flick direction and starts in Disable when there is no skill, or PointShort when there is one.
 * Each frame, Update compares the externally set SkillPoint with the skill's Cost() to move
 * between PointShort and Available. Callers move it through SendWaiting (IsSendWaiting),
 * ResultWaiting (StartResultWait), InvocationWaiting (OnReceiveUseSkillResult) and Recasting
 * (StartRecast). Each actual change of Status redraws the gauge and blink through UpdateSprite.
 * isEnable stays false until Init receives a skill, so Update does nothing before that.
 */
using UnityEngine;

/// <summary>
/// バトルに使用するスキルボタン
/// </summary>
public class UIBattleSkillButton : UIBattleButtonBase
{
	/// <summary>
	/// スキルボタンの状態
	/// </summary>
	enum StatusType
	{
		/// <summary>
		/// 無効
		/// </summary>
		Disable,

		/// <summary>
		/// ポイント不足
		/// </summary>
		PointShort,

		/// <summary>
		/// 使用可能
		/// </summary>
		Available,

		/// <summary>
		/// サーバーへの送信待ち
		/// </summary>
		SendWaiting,

		/// <summary>
		/// サーバーからの結果待ち
		/// </summary>
		ResultWaiting,

		/// <summary>
		/// サーバーから結果が来てから発動まで
		/// </summary>
		InvocationWaiting,

		/// <summary>
		/// リキャスト中
		/// </summary>
		Recasting,
	}

	/// <summary>
	/// フリック位置（ダブルクリック＝上，クリックスプレッド＝右，クイックヒール＝左，パワーリターン＝下）
	/// </summary>
	[SerializeField]
	UIBattleButtonBase.FlickPositionType flickPosition;

	/// <summary>
	/// ゲージ用のスプライト
	/// </summary>
	[SerializeField]
	UISprite sliderSprite = null;

	/// <summary>
	/// 使用可能時にコストが足りていることを示すエフェクト用のスプライト
	/// </summary>
	[SerializeField]
	UISprite availableSprite = null;

	/// <summary>
	/// 使用可能時にコストが足りていることを示す点滅
	/// </summary>
	[SerializeField]
	TweenAlpha availableTweenAlpha = null;

	/// <summary>
	/// スキル選択時のアニメーション
	/// </summary>
	[SerializeField]
	UIBattleSkillSelectEffect skillSelectEffect = null;

	/// <summary>
	/// スキルが有効かどうか
	/// </summary>
	bool isEnable;

	/// <summary>
	/// スキルがクリックされた時の処理
	/// </summary>
	System.Action<ulong> onClickDelegate = null;

	/// <summary>
	/// スキルボタンの状態
	/// </summary>
	StatusType status;

	/// <summary>
	/// スキルを回復できるスピード
	/// </summary>
	float castRecoverAmountPerSecond = 0.0f;

	/// <summary>
	/// 現在のリキャスト進捗
	/// </summary>
	float recastProgress = 0.0f;

	/// <summary>
	/// スキルのコストが不足している時に使用する短いゲージのスプライト名
	/// </summary>
	string shortSpriteName;

	/// <summary>
	/// サーバー結果待ち時に使用する長いゲージのスプライト名
	/// </summary>
	string waitSpriteName;

	/// <summary>
	/// リキャスト中に使用する短いゲージのスプライト名
	/// </summary>
	string recastSpriteName = null;

	/// <summary>
	/// フリック位置
	/// </summary>
	public UIBattleButtonBase.FlickPositionType FlickPosition
	{
		get { return this.flickPosition; }
	}

	/// <summary>
	/// 現在のスキルポイント
	/// </summary>
	public ulong SkillPoint
	{
		get;
		set;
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
	/// 選択されているか
	/// </summary>
	public bool Selectd
	{
		set
		{
			// The selection effect only follows the value on an operable button that holds a
			// skill; otherwise the assignment is dropped and the effect keeps its previous state.
			if (this.IsOperable && this.isEnable)
			{
				this.skillSelectEffect.Selected = value;
			}
		}
	}

	/// <summary>
	/// スキルボタンの状態
	/// </summary>
	StatusType Status
	{
		set
		{
			// UpdateSprite runs only when the value really changes, so assigning the current
			// status again does not redraw anything.
			if (this.status != value)
			{
				this.status = value;
				this.UpdateSprite();
			}
		}
		get { return this.status; }
	}

	/// <summary>
	/// サーバー結果待ちか
	/// </summary>
	public bool IsSendWaiting
	{
		get { return (Status == StatusType.SendWaiting); }
		set
		{
			if (value)
			{
				this.Status = StatusType.SendWaiting;
			}
			else
			{
				// Clearing the flag only returns SendWaiting to Available; if the state has
				// already moved on, for example to ResultWaiting or PointShort, assigning false
				// leaves it as it is.
				if (this.Status == StatusType.SendWaiting)
				{
					this.Status = StatusType.Available;
				}
			}
		}
	}

	/// <summary>
	/// 操作可能か
	/// </summary>
	public bool IsOperable
	{
		get;
		private set;
	}

	/// <summary>
	/// リキャスト時間の減少をポーズするかどうか
	/// </summary>
	public bool PauseRecast
	{
		get;
		set;
	}

	public ulong SkillNumber
	{
		// ulong.MaxValue is returned when no skill has been set.
		get { return this.SkillInfo != null ? this.SkillInfo.Number : ulong.MaxValue; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="isOperable">操作可能かどうか</param>
	/// <param name="skillInfo">設定するスキル情報</param>
	/// <param name="onClickDelegate">クリックされた時のコールバック</param>
	public void Init(bool isOperable, SoldierSkillInfo skillInfo, System.Action<ulong> onClickDelegate)
	{
		this.IsOperable = isOperable;
		this.SkillInfo = skillInfo;
		this.onClickDelegate = onClickDelegate;

		// The short and recast gauge names are the same for every direction, and only the wait
		// gauge differs; a flickPosition outside these four cases keeps whatever names were set
		// before.
		switch (this.flickPosition)
		{
			case FlickPositionType.Top:
				this.shortSpriteName = "game_guage_top_unavailable";
				this.waitSpriteName = "game_guage_top_wait";
				this.recastSpriteName = "game_guage_top_unavailable";
				break;
			case FlickPositionType.Right:
				this.shortSpriteName = "game_guage_right_unavailable";
				this.waitSpriteName = "game_guage_right_wait";
				this.recastSpriteName = "game_guage_right_unavailable";
				break;
			case FlickPositionType.Bottom:
				this.shortSpriteName = "game_guage_bottom_unavailable";
				this.waitSpriteName = "game_guage_bottom_wait";
				this.recastSpriteName = "game_guage_bottom_unavailable";
				break;
			case FlickPositionType.Left:
				this.shortSpriteName = "game_guage_left_unavailable";
				this.waitSpriteName = "game_guage_left_wait";
				this.recastSpriteName = "game_guage_left_unavailable";
				break;
		}

		// This runs before isEnable is assigned below, so it uses the isEnable value left by any
		// earlier Init together with the new IsOperable.
		this.Selectd = false;
		if (skillInfo == null)
		{
			// スキルがない
			this.isEnable = false;
			this.Status = StatusType.Disable;
			this.sliderSprite.enabled = false;
			this.skillSelectEffect.enabled = false;
		}
		else
		{
			this.isEnable = true;
			this.Status = StatusType.PointShort;
			// The rate is the share of the gauge refilled per second during Recasting; for
			// example, 0.25 fills an empty gauge in 4 seconds.
			this.castRecoverAmountPerSecond = skillInfo.skill.CastRecoverAmountPerSecond;
		}
		// An explicit redraw is needed because the Status setter skips UpdateSprite when the
		// status is unchanged, for example on a second Init that lands in the same status but has
		// new sprite names.
		this.UpdateSprite();
	}

	/// <summary>
	/// サーバーからの結果待ち状態に移行
	/// </summary>
	public void StartResultWait()
	{
		this.Status = StatusType.ResultWaiting;
	}

	/// <summary>
	/// リキャスト再スタート
	/// </summary>
	public void StartRecast()
	{
		// 選択不可時はスキップ
		if (!this.isEnable)
		{
			return;
		}

		// A skill without recast time skips the gauge and goes straight to the point check.
		if (!this.SkillInfo.skill.HasRecastTime)
		{
			if (this.SkillPoint < this.SkillInfo.skill.Cost())
			{
				this.Status = StatusType.PointShort;
			}
			else
			{
				this.Status = StatusType.Available;
			}
			return;
		}

		// Calling this while already Recasting keeps the current progress instead of restarting it
		// from 0.
		if (this.Status != StatusType.Recasting)
		{
			this.Status = StatusType.Recasting;
			this.recastProgress = 0.0f;
		}
	}

	/// <summary>
	/// クリックされた時の処理
	/// </summary>
	public void OnClick()
	{
		// The click is forwarded only in the Available state, so taps during point shortage,
		// waiting or recast do nothing.
		if (this.isEnable && this.IsOperable && this.onClickDelegate != null)
		{
			// 利用可能の時のみ
			if (this.Status == StatusType.Available)
			{
				this.onClickDelegate(this.SkillInfo.Number);
			}
		}
	}

	/// <summary>
	/// スキル発動結果を受け取った時の処理
	/// </summary>
	/// <param name="isSuccess">成功かどうか</param>
	public void OnReceiveUseSkillResult(bool isSuccess)
	{
		// On success, ResultWaiting moves on to InvocationWaiting, and Recasting is left alone, so
		// a recast already started is not cut short; any other state is decided again by points.
		// On failure, the point check runs from every state, including Recasting.
		if (isSuccess)
		{
			// 発動演出再生
			this.skillSelectEffect.PlaySendAnimation();
			if (Status == StatusType.ResultWaiting)
			{
				// 送信待ちなら次の状態に移行
				this.Status = StatusType.InvocationWaiting;
			}
			else if (Status != StatusType.Recasting)
			{
				// ポイントに応じて次の状態を決める
				if (this.SkillPoint < this.SkillInfo.skill.Cost())
				{
					this.Status = StatusType.PointShort;
				}
				else
				{
					this.Status = StatusType.Available;
				}
			}
		}
		else
		{
			// ポイントに応じて次の状態を決める
			if (this.SkillPoint < this.SkillInfo.skill.Cost())
			{
				this.Status = StatusType.PointShort;
			}
			else
			{
				this.Status = StatusType.Available;
			}
		}
	}

	/// <summary>
	/// 状態に関わるスプライトを更新
	/// </summary>
	void UpdateSprite()
	{
		// Every state except Recasting shows a full gauge (fill 1), and Recasting shows
		// recastProgress.
		switch (this.Status)
		{
			case StatusType.Disable:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = false;
				break;
			case StatusType.PointShort:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = true;
				this.sliderSprite.spriteName = this.shortSpriteName;
				this.sliderSprite.fillAmount = 1.0f;
				break;
			case StatusType.Available:
				// A button that is not operable never blinks, even when the skill could be used.
				if (this.IsOperable)
				{
					this.availableSprite.enabled = true;
					this.sliderSprite.enabled = false;

					// 点滅を最初から始める
					availableTweenAlpha.ResetToBeginning();
					availableTweenAlpha.PlayForward();
				}
				else
				{
					// 操作できないので利用不可の時と同じ
					this.availableSprite.enabled = false;
					this.sliderSprite.enabled = true;
					this.sliderSprite.spriteName = this.shortSpriteName;
					this.sliderSprite.fillAmount = 1.0f;
				}
				break;
			case StatusType.SendWaiting:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = true;
				this.sliderSprite.spriteName = this.waitSpriteName;
				this.sliderSprite.fillAmount = 1.0f;
				break;
			case StatusType.Recasting:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = true;
				this.sliderSprite.spriteName = this.recastSpriteName;
				this.sliderSprite.fillAmount = this.recastProgress;
				break;
			case StatusType.ResultWaiting:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = true;
				this.sliderSprite.spriteName = this.waitSpriteName;
				this.sliderSprite.fillAmount = 1.0f;
				break;
			case StatusType.InvocationWaiting:
				this.availableSprite.enabled = false;
				this.sliderSprite.enabled = true;
				this.sliderSprite.spriteName = this.shortSpriteName;
				this.sliderSprite.fillAmount = 1.0f;
				break;
		}
	}

	void Update()
	{
		// Disable has no case below, and a button without a skill never polls.
		if (!this.isEnable)
		{
			return;
		}

		switch (this.Status)
		{
			case StatusType.PointShort:
				// 利用可能になるまで何もしない
				this.UpdatePointShort();
				break;
			case StatusType.Available:
				// 利用不可になるまで何もしない
				this.UpdateAvailable();
				break;
			case StatusType.SendWaiting:
				// コストが不足してないかチェック
				this.UpdateSendWaiting();
				break;
			// ResultWaiting and InvocationWaiting have empty handlers, so they change only through
			// the public methods and never through polling.
			case StatusType.ResultWaiting:
				this.UpdateResultWaiting();
				break;
			case StatusType.InvocationWaiting:
				this.UpdateInvocationWaiting();
				break;
			case StatusType.Recasting:
				this.UpdateRecasting();
				break;
		}
	}

	void UpdatePointShort()
	{
		// コストが足りているかどうかをチェック
		if (this.SkillPoint >= this.SkillInfo.skill.Cost())
		{
			this.Status = StatusType.Available;
		}
	}
	void UpdateAvailable()
	{
		// コストが足りているかどうかをチェック
		if (this.SkillPoint < this.SkillInfo.skill.Cost())
		{
			this.Status = StatusType.PointShort;
		}
	}
	/// <summary>
	/// If points drop while the button waits to send, it falls back to PointShort.
	/// </summary>
	void UpdateSendWaiting()
	{
		// コストが足りているかどうかをチェック
		if (this.SkillPoint < this.SkillInfo.skill.Cost())
		{
			this.Status = StatusType.PointShort;
		}
	}
	void UpdateResultWaiting()
	{
	}
	void UpdateInvocationWaiting()
	{
	}

	void UpdateRecasting()
	{
		// While paused, both the progress and the gauge fill stay frozen.
		if (this.PauseRecast)
		{
			return;
		}

		// Example: with a rate of 0.5 and a deltaTime of 0.02, progress rises by 0.01 per frame,
		// from 0 to 1 in 100 frames. The fill is set directly here because Status stays Recasting,
		// so its setter would not redraw.
		this.recastProgress = Mathf.Clamp01(this.recastProgress + this.castRecoverAmountPerSecond * Time.deltaTime);
		this.sliderSprite.fillAmount = this.recastProgress;
		// Clamp01 makes the value reach exactly 1, and then points decide between Available and
		// PointShort.
		if (this.recastProgress >= 1.0f)
		{
			// コストが足りているかどうかをチェック
			if (this.SkillPoint < this.SkillInfo.skill.Cost())
			{
				this.Status = StatusType.PointShort;
			}
			else
			{
				this.Status = StatusType.Available;
			}
		}
	}

	void OnFlickTouchStart() { }
	void OnFlickTouchEnd() { }
}
