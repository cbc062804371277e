/*
 * Builds and drives one gacha page. Setup fills a banner, a carousel of feature images with page
 * dots, single and multi draw buttons with an optional ticket panel, and a notice label, then
 * relayouts the content table. While the object is enabled, a coroutine moves the carousel one
 * step every eight seconds; arrow buttons and swipes move it too and restart that timer. The
 * centering callback reports whichever feature ends up centered, which keeps currentFeatureIndex
 * and the dots in step. Draw button clicks hand the stored single or multi package to the callback
 * given to Setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class UIGacha : MonoBehaviour
{
	/// <summary>
	/// Seconds between automatic carousel steps; each manual step restarts this full wait.
	/// </summary>
	private const float FEATURE_CYCLE_INTERVAL = 8.0f;
	private const string PAGE_DOTS_ACTIVE_NAME = "carrousel_pointer";
	private const string PAGE_DOTS_DISACTIVE_NAME = "carrousel_pointer_bg";

	[SerializeField]
	private UITable contentsTable;
	[SerializeField, Space(5)]
	private GameObject bannerContainer;
	[SerializeField]
	private UITexture bannerTexture;
	[SerializeField, Space(5)]
	private GameObject featureContainer;
	[SerializeField]
	private GameObject featuresParent;
	[SerializeField]
	private UIWrapContent featuresParentWrapContent;
	[SerializeField]
	private UICenterOnChild featuresParentCenterOnChild;
	[SerializeField]
	private UIGachaFeature featureBase;
	[SerializeField]
	private UITable featureDotsTable;
	[SerializeField]
	private UISprite featureDotBase;
	[SerializeField, Space(5)]
	private GameObject drawButtonContainer;
	[SerializeField]
	private UIGrid drawButtonsGrid;
	[SerializeField]
	private UIButton drawButtonSingle;
	[SerializeField]
	private UIButton drawButtonMulti;
	[SerializeField]
	private UISprite drawButtonSingleLimitBadge;
	[SerializeField]
	private UISprite drawButtonMultiLimitBadge;
	[SerializeField]
	private GameObject ticketFrame;
	[SerializeField]
	private UILabel ticketDescriptionLabel;
	[SerializeField]
	private UITexture ticketThumbnail;
	[SerializeField, Space(5)]
	private GameObject attentionContainer;
	[SerializeField]
	private UISprite attentionFrame;
	[SerializeField]
	private UILabel attentionLabel;

	[SerializeField, Space(5)]
	private GameObject spinnerPrefab;

	/// <summary>
	/// Feature cells in the order of the gacha's feature ids; indexes here match indexes in
	/// featureDots and currentFeatureIndex.
	/// </summary>
	private List<UIGachaFeature> uiFeatures = new List<UIGachaFeature>();
	private List<UISprite> featureDots = new List<UISprite>();
	/// <summary>
	/// Index into uiFeatures of the centered feature, updated only by the centering callback; -1
	/// when the centered object is not a feature.
	/// </summary>
	private int currentFeatureIndex;
	private Coroutine featureCycleCoroutine;
	/// <summary>
	/// Disabled tint read from the single button in Awake and reapplied to both draw buttons when
	/// the limit reaches zero.
	/// </summary>
	private Color drawButtonDisableColor;

	private Action<GachaPackage> onClickDraw;
	private GachaPackage singlePackage;
	private GachaPackage multiPackage;

	/// <summary>
	/// Static banner loader shared by all pages; Setup does nothing at all while it is unset.
	/// </summary>
	public static Action<ulong, Action<Texture2D>> loadBannerTexture;

	public ulong GachaId { get; private set; }

	void Awake()
	{
		// The template is moved directly under this object and hidden, so only its active clones
		// under featuresParent appear as features.
		this.featureBase.gameObject.transform.parent = this.gameObject.transform;
		this.featureBase.gameObject.SetActive(false);

		this.featuresParentCenterOnChild.onCenter = (centerObj) =>
		{
			// FindIndex yields -1 for an object that is not in uiFeatures, which leaves every dot
			// inactive.
			var index = this.uiFeatures.FindIndex(f => f.gameObject == centerObj);
			this.currentFeatureIndex = index;
			this.SwitchFeatureDots(index);
		};

		this.drawButtonDisableColor = this.drawButtonSingle.disabledColor;
		this.drawButtonSingleLimitBadge.gameObject.SetActive(false);
		this.drawButtonMultiLimitBadge.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		this.StartFeatureSwitchCycle();

		// Runs one frame after enabling, and only when SetupFeatures left the feature container
		// active.
		this.WaitOneFrame(() =>
		{
			if (this.featureContainer.gameObject.activeSelf)
			{
				// 画像の座標を再計算させる
				this.featuresParentWrapContent.SortBasedOnScrollMovement();
				// 中間のものを明示的にセンタリングさせる。これをやらないとSortされたあとにどの画像がセンターにくるかわからない
				var targetImg = this.uiFeatures.FirstOrDefault();
				if (!!targetImg)
				{
					// Strength is raised to float.MaxValue only for this call and then restored,
					// so the first feature is centered at once instead of by a gradual spring,
					// while later moves keep the configured strength.
					var springStrength = this.featuresParentCenterOnChild.springStrength;
					this.featuresParentCenterOnChild.springStrength = float.MaxValue;
					this.featuresParentCenterOnChild.CenterOn(targetImg.gameObject.transform);
					this.featuresParentCenterOnChild.springStrength = springStrength;
				}
			}
		});
	}

	void OnDisable()
	{
		this.StopFeatureSwitchCycle();
	}

	public void Setup(GachaModel.Gacha gacha, Action<GachaPackage> onClickDraw, Func<ulong, ulong> countTicketByItemId, Action<ulong, Action<Texture2D>> loadItemThumbnailImage)
	{
		// Without a banner loader, the page keeps no id, callback or content.
		if (null == loadBannerTexture)
		{
			return;
		}

		this.GachaId = gacha.Id;

		this.onClickDraw = onClickDraw;

		// Each step shows or hides its own section; the table is then flagged to reposition so
		// that hidden sections take no space.
		this.SetupBanner(gacha);
		this.SetupFeatures(gacha);
		this.SetupDrawButton(gacha, countTicketByItemId, loadItemThumbnailImage);
		this.SetupAttentionText(gacha);

		this.contentsTable.repositionNow = true;
	}

	/// <summary>
	/// バナー画像をセット.
	/// バナーを表示すべきでない場合、CGCは非アクティブにする。
	/// </summary>
	/// <param name="gacha">ガチャ情報</param>
	private void SetupBanner(GachaModel.Gacha gacha)
	{
		if (!gacha.IsDisplayBanner)
		{
			this.bannerContainer.gameObject.SetActive(false);
			return;
		}
		this.bannerContainer.gameObject.SetActive(true);

		// A spinner child shows until the texture arrives and is then destroyed.
		var spinnerObj = NGUITools.AddChild(this.bannerContainer, this.spinnerPrefab);
		loadBannerTexture(gacha.Id, (bannerTexture) =>
		{
			// The load may complete after this page was destroyed; the Unity null check stops the
			// callback from touching it.
			if (!this)
			{
				return;
			}
			UnityEngine.Object.Destroy(spinnerObj);

			this.bannerTexture.mainTexture = bannerTexture;
			this.bannerTexture.MakePixelPerfect();
			// The banner's size changes after MakePixelPerfect, so the table is laid out again.
			this.contentsTable.repositionNow = true;
		});
	}

	/// <summary>
	/// 出すかもしれないものリストをセットアップ
	/// </summary>
	/// <param name="gacha">ガチャ情報</param>
	private void SetupFeatures(GachaModel.Gacha gacha)
	{
		if (0 == gacha.FeatureIds.Length)
		{
			this.featureContainer.gameObject.SetActive(false);
			return;
		}
		this.featureContainer.gameObject.SetActive(true);

		foreach (var id in gacha.FeatureIds)
		{
			// Each feature id gets a clone of the hidden template under featuresParent.
			var uiFeature = NGUITools.AddChild(this.featuresParent, this.featureBase.gameObject).GetComponent<UIGachaFeature>();

			// Zero-padded to ten digits, e.g. id 42 becomes GachaFeature0000000042.
			uiFeature.gameObject.name = "GachaFeature" + id.ToString("D10");

			uiFeature.gameObject.SetActive(true);
			uiFeature.Setup(gacha.Id, id);
			this.uiFeatures.Add(uiFeature);
		}

		// 画像の数が2枚以上であればインジケータをセット
		this.featureDots.Add(featureDotBase);
		// The template dot itself serves as the first dot, and one clone is added for each further
		// feature, so three features give three dots.
		for (int i = 1; i < gacha.FeatureIds.Length; i++)
		{
			var dot = NGUITools.AddChild(this.featureDotsTable.gameObject, this.featureDotBase.gameObject).GetComponent<UISprite>();
			dot.spriteName = PAGE_DOTS_DISACTIVE_NAME;
			this.featureDots.Add(dot);
		}
		this.SwitchFeatureDots(0);
	}


	/// <summary>
	/// つぎ/まえの画像をセンターに移動させる
	/// </summary>
	/// <param name="toRight">右へ移動するか</param>
	private void SwitchFeature(bool toRight)
	{
		// With zero or one feature, there is nothing to move to.
		if (this.uiFeatures.Count < 2)
		{
			return;
		}

		var nextIndex = toRight ? currentFeatureIndex + 1 : currentFeatureIndex - 1;
		// Wraps in both directions: with 3 features, going left from 0 gives (-1+3)%3 = 2, and
		// going right from 2 gives (3+3)%3 = 0.
		var nextFeatureIndex = (nextIndex + this.uiFeatures.Count) % uiFeatures.Count;

		var uiGachaFeature = this.uiFeatures[nextFeatureIndex];
		// This only starts the centering; currentFeatureIndex and the dots change when onCenter
		// fires for the new child.
		this.featuresParentCenterOnChild.CenterOn(uiGachaFeature.gameObject.transform);
	}


	/// <summary>
	/// ページインジケータを切り替える
	/// </summary>
	/// <param name="index">アクティベートスプライトのインデックス</param>
	private void SwitchFeatureDots(int index)
	{
		for (int i = 0; i < featureDots.Count; i++)
		{
			UISprite dot = this.featureDots[i];
			dot.spriteName = i == index ? PAGE_DOTS_ACTIVE_NAME : PAGE_DOTS_DISACTIVE_NAME;
		}
	}


	/// <summary>
	/// FeatureコンテンツにあるはずのRight/Leftボタンを押したときのコールバックを受ける
	/// 押すとき、次のスライド切り替えまで時間を延ばす。
	/// つまり、現在表示された画像をiPhoneのストアのように数秒表示させる
	/// </summary>
	public void OnClickSwitchFeatureToRight()
	{
		SwitchFeature(true);
		// Stopping and restarting resets the wait, so the chosen image stays up for a full
		// interval.
		this.StopFeatureSwitchCycle();
		this.StartFeatureSwitchCycle();
	}

	public void OnClickSwitchFeatureToLeft()
	{
		this.SwitchFeature(false);
		this.StopFeatureSwitchCycle();
		this.StartFeatureSwitchCycle();
	}


	/// <summary>
	/// 自動で画像切り替えのCoroutintを起動、保持する
	/// </summary>
	private void StartFeatureSwitchCycle()
	{
		// The handle is kept so that StopFeatureSwitchCycle can stop this particular run.
		this.featureCycleCoroutine = StartCoroutine(this._StartFeatureSwitchCycle());
	}

	private IEnumerator _StartFeatureSwitchCycle()
	{
		while (true)
		{
			yield return new WaitForSeconds(FEATURE_CYCLE_INTERVAL);
			// Checked after each wait, so a page with fewer than two features ends its cycle after
			// the first interval.
			if (this.uiFeatures.Count < 2)
			{
				//画像１枚は切り替える必要がないのでCoroutの繰り返しは止める
				this.StopFeatureSwitchCycle();
				yield break;
			}
			this.SwitchFeature(true);
		}
	}


	/// <summary>
	/// 自動切り替えのCoroutinを止める
	/// </summary>
	private void StopFeatureSwitchCycle()
	{
		// Clearing the handle makes repeated stops harmless.
		if (null != featureCycleCoroutine)
		{
			StopCoroutine(this.featureCycleCoroutine);
			this.featureCycleCoroutine = null;
		}
	}

	/// <summary>
	/// ドロー回数の希望
	/// </summary>
	private void SetupDrawButton(GachaModel.Gacha gacha, Func<ulong, ulong> countTicketByItemId, Action<ulong, Action<Texture2D>> loadItemThumbnailImage)
	{
		// パッケージの設定によってsingle/multiボタンが出る
		// single,multiの区別はパッケージのリクエストカウントにより行う

		this.drawButtonSingle.gameObject.SetActive(false);
		this.drawButtonMulti.gameObject.SetActive(false);
		this.ticketFrame.SetActive(false);

		// A package with RequestCount 1 drives the single button, and any other count drives the
		// multi button; when several packages fall in one group, the last one is the one stored.
		foreach (var package in gacha.Packages)
		{
			if (package.RequestCount == 1)
			{
				this.drawButtonSingle.gameObject.SetActive(true);
				this.drawButtonSingle.normalSprite = NameHelper.GetGachaDrawSpriteName(package.CostType, package.Cost);
				// Stored for OnClickDrawSingle, just as multiPackage is for OnClickDrawMulti.
				this.singlePackage = package;

				// ticket消費の場合のみticketパッケージへのリンクを貼る
				if (package.CostType == Gachas.Types.CostType.Ticket)
				{
					this.ticketFrame.SetActive(true);

					// The count returned by the supplied lookup for the ticket item, shown next to
					// the ticket name.
					var count = countTicketByItemId(package.TicketItemId);

					this.ticketDescriptionLabel.text = Localization.Format("DIC_GACHA_TICKET_DESCRIPTION_LABEL_FORMAT2", package.TicketName, count);

					loadItemThumbnailImage(package.TicketItemId, (texture) =>
					{
						this.ticketThumbnail.mainTexture = texture;
					});
				}
			}
			else
			{
				this.drawButtonMulti.gameObject.SetActive(true);
				this.drawButtonMulti.normalSprite = NameHelper.GetGachaDrawSpriteName(package.CostType, package.Cost);
				this.multiPackage = package;
			}
		}

		// ボタン領域のリポジションを行う
		drawButtonsGrid.Reposition();
	}

	/// <summary>
	/// 引ける回数が残り少ない場合にバッジを出す
	/// </summary>
	public void SetDrawButtonLimitCount(ulong limitCount)
	{
		// Counts above 5 leave the badges and buttons as they are; counts from 0 to 5 show a badge
		// on both buttons.
		if (limitCount > 5)
		{
			return;
		}

		this.drawButtonSingleLimitBadge.gameObject.SetActive(true);
		this.drawButtonMultiLimitBadge.gameObject.SetActive(true);

		this.drawButtonSingleLimitBadge.spriteName = NameHelper.GetGachaDrawLimitCountSpriteName(limitCount);
		this.drawButtonMultiLimitBadge.spriteName = NameHelper.GetGachaDrawLimitCountSpriteName(limitCount);

		// At zero, both buttons are disabled and given the tint saved in Awake.
		if (limitCount == 0)
		{
			// ボタンを触れないように色とenabledを調整する
			this.drawButtonSingle.disabledColor = this.drawButtonDisableColor;
			this.drawButtonSingle.isEnabled = false;

			this.drawButtonMulti.disabledColor = this.drawButtonDisableColor;
			this.drawButtonMulti.isEnabled = false;
		}

		this.contentsTable.repositionNow = true;
	}

	public void OnClickDrawSingle()
	{
		// Draws are ignored until Setup has supplied a callback.
		if (null == onClickDraw)
		{
			return;
		}
		onClickDraw(singlePackage);
	}

	public void OnClickDrawMulti()
	{
		if (null == onClickDraw)
		{
			return;
		}
		onClickDraw(multiPackage);
	}

	private void SetupAttentionText(GachaModel.Gacha gacha)
	{
		var attentionTextKey = string.Empty;
		// Only character and equipment gachas get a notice text; any other type leaves the label
		// unchanged and skips the anchor update.
		switch (gacha.GachaType)
		{
			case Gachas.Types.GachaType.Character:
				attentionTextKey = "DIC_GACHA_ATTENTION_TEXT_CHARACTER";
				break;
			case Gachas.Types.GachaType.Equipment:
				attentionTextKey = "DIC_GACHA_ATTENTION_TEXT_EQUIPMENT";
				break;
			default:
				return;
		}
		this.attentionLabel.text = Localization.Get(attentionTextKey);

		// Refreshes the frame's anchors after the text changes.
		this.attentionFrame.UpdateAnchors();
	}

	void OnSwipe(SwipeGesture gesture)
	{
		// A right swipe brings in the previous feature and a left swipe the next one; either way
		// the timer restarts.
		switch (gesture.Direction)
		{
			case FingerGestures.SwipeDirection.Right:
				OnClickSwitchFeatureToLeft();
				break;
			case FingerGestures.SwipeDirection.Left:
				OnClickSwitchFeatureToRight();
				break;
			default:
				break;
		}
	}

	private void WaitOneFrame(Action action)
	{
		StartCoroutine(_WaitOneFrame(action));
	}

	private IEnumerator _WaitOneFrame(Action action)
	{
		// Yielding null waits one frame before the action runs.
		yield return null;
		action();
	}
}
