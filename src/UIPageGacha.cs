/*
 * Manages a tabbed set of gacha pages. Each AddGachaPage call clones a header button and a UIGacha
 * page keyed by gacha id, and ShowPage activates one page while marking its button selected.
 * Header buttons are ordered by priority, then by id, and become clickable once their textures
 * load. The shared draw callback must be set before pages are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPageGacha : MonoBehaviour
{
	[SerializeField]
	private UIWidget uiContainer;
	[SerializeField]
	private UIGrid headerButtonsGrid;
	[SerializeField]
	private UISubPageHeaderButton headerButtonBase;
	[SerializeField]
	private UIGacha gachaPageTemplate;

	[SerializeField]
	private GameObject spinnerPrefab;

	/// <summary>
	/// Called with the page that ShowPage has just made visible.
	/// </summary>
	public Action<UIGacha> didShowPage;

	// UIGachaにセットするコールバックを詰めておく用
	public Action<GachaPackage> onClickDraw;

	/// <summary>
	/// Static header texture loader; AddHeaderButton calls it for every button.
	/// </summary>
	public static Action<ulong, Action<Texture2D>> loadHeaderButtonTexture;

	private Dictionary<ulong, UISubPageHeaderButton> headerButtons = new Dictionary<ulong, UISubPageHeaderButton>();
	private Dictionary<ulong, UIGacha> gachaPages = new Dictionary<ulong, UIGacha>();


	void Awake()
	{
		this.headerButtonBase.gameObject.SetActive(false);
		this.gachaPageTemplate.gameObject.SetActive(false);

		// Sorts header buttons by ascending priority, then by ascending gacha id: priorities 2 and
		// 1 put the second button first, and with equal priorities id 7 comes before id 9. Single
		// requires each sorted transform to belong to exactly one entry in headerButtons.
		this.headerButtonsGrid.onCustomSort = (transformA, transformB) =>
		{
			var a = this.headerButtons.Single(e => e.Value.gameObject == transformA.gameObject);
			var b = this.headerButtons.Single(e => e.Value.gameObject == transformB.gameObject);
			var priorityA = a.Value.Priority;
			var priorityB = b.Value.Priority;
			var comparePriority = priorityA.CompareTo(priorityB);
			if (0 != comparePriority)
			{
				return comparePriority;
			}
			var idA = a.Key;
			var idB = b.Key;
			return idA.CompareTo(idB);
		};
	}

	public void RemoveAllGachaPages()
	{
		foreach (var gachaId in this.headerButtons.Keys)
		{
			UnityEngine.Object.Destroy(this.headerButtons[gachaId].gameObject);
			UnityEngine.Object.Destroy(this.gachaPages[gachaId].gameObject);
		}

		this.headerButtons.Clear();
		this.gachaPages.Clear();
	}

	public UIGacha AddGachaPage(GachaModel.Gacha gacha, Func<ulong, ulong> countTicketByItemId, Action<ulong, Action<Texture2D>> loadItemThumbnailImage)
	{
		// No pages or buttons are added until onClickDraw is assigned.
		if (null == onClickDraw)
		{
			return null;
		}

		// ヘッダー
		AddHeaderButton(gacha.Id, gacha.Priority);

		// ページ追加
		var pageObj = NGUITools.AddChild(this.uiContainer.gameObject, this.gachaPageTemplate.gameObject);
		// Each clone is placed where the template sits.
		pageObj.transform.localPosition = this.gachaPageTemplate.transform.localPosition;
		pageObj.name = pageObj.name + " " + gacha.Name;
		pageObj.SetActive(true);
		var uiGacha = pageObj.GetComponent<UIGacha>();
		uiGacha.Setup(gacha, this.onClickDraw, countTicketByItemId, loadItemThumbnailImage);
		// Adding the same id again replaces the stored page and header button.
		this.gachaPages[gacha.Id] = uiGacha;

		return uiGacha;
	}

	private void AddHeaderButton(ulong gachaId, ulong priority)
	{
		var buttonObj = NGUITools.AddChild(this.headerButtonsGrid.gameObject, this.headerButtonBase.gameObject);
		buttonObj.SetActive(true);

		var spinnerObj = NGUITools.AddChild(buttonObj, this.spinnerPrefab);

		var headerButton = buttonObj.GetComponent<UISubPageHeaderButton>();
		headerButton.Priority = priority;

		loadHeaderButtonTexture(gachaId, (texture) =>
		{
			if (!this)
			{
				return;
			}
			Destroy(spinnerObj);


			// The click handler is wired only after the texture loads, so the button does nothing
			// before then.
			headerButton.Setup(texture, () =>
			{
				ShowPage(gachaId);
			});
		});
		this.headerButtons[gachaId] = headerButton;

		this.headerButtonsGrid.repositionNow = true;
	}

	public void ShowPage(ulong gachaId)
	{
		SwitchHeaderSelectedButton(gachaId);

		foreach (var id in this.gachaPages.Keys)
		{
			var gacha = this.gachaPages[id];
			gacha.gameObject.SetActive(id == gachaId);
		}

		if (null != didShowPage)
		{
			// gachaId must belong to a page that was added, or this lookup throws.
			didShowPage(this.gachaPages[gachaId]);
		}
	}

	private void SwitchHeaderSelectedButton(ulong gachaId)
	{
		foreach (var id in this.headerButtons.Keys)
		{
			this.headerButtons[id].SetSelected(id == gachaId);
		}
	}
}
