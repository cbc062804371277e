/*
 * Shows the outcome of a draw in one of three child views: single character, single equipment, or
 * multiple results. The chosen view is activated and the other two are hidden. Each setup then
 * configures the redraw button from the package just drawn and the remaining draw count. The
 * redraw button calls onClickRedraw with that same package, so the callback must be set before any
 * setup.
 */
using System;
using Gacha;
using UnityEngine;

public class UIPageGachaResult : MonoBehaviour
{
	[SerializeField]
	private UIPageGachaResultSingle characterResult;
	[SerializeField]
	private UIPageGachaResultSingle equipmentResult;
	[SerializeField]
	private UIPageGachaResultMulti multiResult;

	/// <summary>
	/// もう一度引くボタン
	/// </summary>
	[SerializeField]
	private UIButton redrawGachaButton;

	/// <summary>
	/// もう一度引くボタンに表示する引ける回数
	/// </summary>
	[SerializeField]
	private UISprite redrawGachaButtonLimitBadge;

	/// <summary>
	/// もう一度引くときのコールバック
	/// UIGachaにセットするコールバックを詰めておく用
	/// </summary>
	public Action<GachaPackage> onClickRedraw;

	// バイナリに残っていたアセットを再利用した特殊な色のため原色を知るすべがなく画像から色を取得して記憶している
	private Color redrawGachaButtonDisableColor;

	void Awake()
	{
		this.redrawGachaButtonDisableColor = this.redrawGachaButton.disabledColor;

		this.redrawGachaButtonLimitBadge.gameObject.SetActive(false);
	}

	public void SetupCharacter(GachaPackage package, ulong limitCount, UnitInfo unitInfo, Texture2D charaCutInImage, Vector2 positionFromCenter, Action<GameObject> createPreviewUnitCallBack, Action<ulong> onVoiceButtonClick)
	{
		this.equipmentResult.gameObject.SetActive(false);
		this.multiResult.gameObject.SetActive(false);
		this.characterResult.gameObject.SetActive(true);

		this.characterResult.SetupCharacter(unitInfo, charaCutInImage,  positionFromCenter, createPreviewUnitCallBack, onVoiceButtonClick);
		this.SetupRedrawButton(package, limitCount);
	}

	public void SetupSingleEquipment(GachaPackage package, ulong limitCount, EquipmentInventory equipmentInventory, Texture2D image)
	{
		this.characterResult.gameObject.SetActive(false);
		this.multiResult.gameObject.SetActive(false);
		this.equipmentResult.gameObject.SetActive(true);

		this.equipmentResult.SetupEquipmentSingle(equipmentInventory, image);
		this.SetupRedrawButton(package, limitCount);
	}

	public void SetupMulti(GachaPackage package, ulong limitCount, ResultItem[] resultItems, ImageCtrl imageCtrl)
	{
		this.characterResult.gameObject.SetActive(false);
		this.equipmentResult.gameObject.SetActive(false);
		this.multiResult.gameObject.SetActive(true);

		// The multi view gets a factory that returns a loader for each result. The loader ignores
		// its first argument, fetches the character or equipment thumbnail according to the
		// result's Type, and hands the id with the texture to load.
		this.multiResult.Setup(resultItems, (resultItem) =>
		{
			return (_, load) =>
			{
				switch (resultItem.Type)
				{
					case ResultItem.ItemType.CHARACTER:
						imageCtrl.LoadCharacterThumbnailImage(resultItem.PlayerUnitInfo.unit.CharacterId(), (texture) =>
						{
							load(resultItem.PlayerUnitInfo.unit.CharacterId(), texture);
						});
						break;
					case ResultItem.ItemType.EQUIPMENT:
						imageCtrl.LoadEquipmentThumbnailImage(resultItem.EquipmentInventory.EquipmentId(), (texture) =>
						{
							load(resultItem.EquipmentInventory.EquipmentId(), texture);
						});
						break;
				}
			};
		});

		this.SetupRedrawButton(package, limitCount);
	}

	private void SetupRedrawButton(GachaPackage package, ulong limitCount)
	{
		// Without a redraw callback, the button is left exactly as it was.
		if (null == this.onClickRedraw)
		{
			return;
		}

		this.redrawGachaButton.normalSprite = NameHelper.GetGachaDrawSpriteName(package.CostType, package.Cost);

		// UInt64.MaxValue marks no limit and hides the badge; any other count, zero included, is
		// shown.
		if (limitCount != UInt64.MaxValue)
		{
			this.redrawGachaButtonLimitBadge.gameObject.SetActive(true);
			this.redrawGachaButtonLimitBadge.spriteName = NameHelper.GetGachaDrawLimitCountSpriteName(limitCount);
		}
		else
		{
			this.redrawGachaButtonLimitBadge.gameObject.SetActive(false);
		}

		// コールバックまわり、毎回呼んでるとイベント登録しつづけるので1度Clearしてからtryする
		this.redrawGachaButton.onClick.Clear();

		// Only a positive count enables the button and attaches a handler bound to this package;
		// at zero the button stays disabled with the tint saved in Awake.
		if (limitCount > 0)
		{
			this.redrawGachaButton.isEnabled = true;
			this.redrawGachaButton.onClick.Add(new EventDelegate(() =>
			{
				this.onClickRedraw(package);
			}));
		}
		else
		{
			this.redrawGachaButton.disabledColor = this.redrawGachaButtonDisableColor;
			this.redrawGachaButton.isEnabled = false;
		}
	}

	public void DestoryUI()
	{
		// Tears down all three views, whichever one was shown.
		this.characterResult.DestroyUI();
		this.characterResult.DestroyCharaUI();
		this.equipmentResult.DestroyUI();
		this.multiResult.DestroyCells();
	}

	public void HideSpineParent()
	{
		this.characterResult.HideSpineParent();
	}
}
