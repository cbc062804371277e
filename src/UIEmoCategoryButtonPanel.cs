/*
 * Builds a list of emotion category buttons, one per id, and tracks which one is selected. Each
 * button's click goes to OnSelectCategory, which tells the external callback and then moves the
 * highlight through CurrentCategoryID. Buttons are found by scanning the table's children on every
 * lookup, so no separate list is kept.
 */
using UnityEngine;
using System;

/// <summary>
/// 感情のジャンル選択ボタンの一覧パネル
/// </summary>
public class UIEmoCategoryButtonPanel : MonoBehaviour
{
	/// <summary>
	/// ジャンル選択ボタンのプレハブ
	/// </summary>
	[SerializeField]
	GameObject categoryButtonPrefab = null;

	/// <summary>
	/// ジャンル選択ボタン一覧のスクロールビュー
	/// </summary>
	[SerializeField]
	UIScrollView scrollView = null;

	/// <summary>
	/// ジャンル選択ボタン一覧のテーブル
	/// </summary>
	[SerializeField]
	UITable table = null;

	/// <summary>
	/// 現在選択しているジャンルID
	/// </summary>
	ulong currentCategoryID = 0;

	/// <summary>
	/// ジャンルが変更されたコールバック
	/// </summary>
	Action<ulong> OnSelectCategoryDelegate = null;

	/// <summary>
	/// 現在選択しているジャンルID
	/// </summary>
	public ulong CurrentCategoryID
	{
		get { return this.currentCategoryID; }
		set
		{
			// An id with no button is ignored, and the current id and highlight stay as they are.
			// The old button is unhighlighted before the new one is highlighted.
			var categoryButton	= this.GetEmoCategoryButton(value);
			var preCategory		= this.GetEmoCategoryButton(this.currentCategoryID);
			if (!categoryButton)
			{
				return;
			}
			if (preCategory)
			{
				preCategory.Highlite = false;
			}
			this.currentCategoryID = value;
			categoryButton.Highlite = true;
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="OnSelectCategoryDelegate">ジャンルが変更されたコールバック</param>
	public void Setup(Action<ulong> OnSelectCategoryDelegate)
	{
		this.OnSelectCategoryDelegate = OnSelectCategoryDelegate;
	}

	/// <summary>
	/// ジャンルを１つ追加
	/// </summary>
	/// <param name="categoryID">ジャンルID</param>
	/// <param name="normalTex">通常時のテクスチャ</param>
	/// <param name="highliteTex">ハイライト時のテクスチャ</param>
	public void AddCategory(ulong categoryID, Texture2D normalTex, Texture2D highliteTex)
	{
		// An id that already has a button is skipped, so there are no duplicates.
		if (this.GetEmoCategoryButton(categoryID) != null)
		{
			return;
		}
		var categoryButton = U.Instantiate(this.categoryButtonPrefab, this.table.transform).GetComponent<UIEmoCategoryButton>();
		// Wiring the panel's own OnSelectCategory sends every click through the checks below.
		categoryButton.Setup(categoryID, normalTex, highliteTex, OnSelectCategory);
		// After each add, the table is repositioned and the scroll view is reset.
		table.repositionNow = true;
		this.scrollView.ResetPosition();
	}

	/// <summary>
	/// 指定したジャンルIDに対応するボタンを取得する
	/// </summary>
	/// <param name="categoryID">取得したいジャンルID</param>
	UIEmoCategoryButton GetEmoCategoryButton(ulong categoryID)
	{
		if (!this.table)
		{
			return null;
		}
		// Children without a UIEmoCategoryButton are skipped, and the first button with a matching
		// id wins.
		var count = this.table.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			var b = this.table.transform.GetChild(i).GetComponent<UIEmoCategoryButton>();
			if (b)
			{
				if (b.CategoryID == categoryID)
				{
					return b;
				}
			}
		}
		return null;
	}

	void OnSelectCategory(ulong categoryID)
	{
		// Choosing the current category again does nothing. Because currentCategoryID starts at 0,
		// a button with id 0 is also ignored until another category has been chosen.
		if (this.CurrentCategoryID == categoryID)
		{
			return;
		}
		if (this.GetEmoCategoryButton(categoryID) == null)
		{
			return;
		}
		// The callback runs before CurrentCategoryID is updated, so during it the property still
		// returns the previous id.
		if (this.OnSelectCategoryDelegate != null)
		{
			this.OnSelectCategoryDelegate(categoryID);
		}
		this.CurrentCategoryID = categoryID;
	}
}
