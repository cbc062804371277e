/*
 * One emotion category button. Setup stores its id, a normal and a highlight texture, and a
 * callback. Highlite swaps the texture, and OnSelectCategory reports the id to the callback.
 */
using UnityEngine;
using System;

/// <summary>
/// 一つの感情のジャンル選択ボタン
/// </summary>
public class UIEmoCategoryButton : MonoBehaviour
{
	/// <summary>
	/// アイコンテクスチャ
	/// </summary>
	[SerializeField]
	UITexture texture = null;

	/// <summary>
	/// The id stays 0 until Setup is called.
	/// </summary>
	ulong categoryID = 0;
	Texture2D normalTex = null;
	Texture2D highliteTex = null;
	Action<ulong> OnSelectCategoryDelegate = null;

	/// <summary>
	/// ジャンルID
	/// </summary>
	public ulong CategoryID { get { return this.categoryID; } }

	/// <summary>
	/// ハイライト状態
	/// </summary>
	public bool Highlite { set { this.texture.mainTexture = value ? highliteTex : normalTex; } }

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="categoryID">ジャンルID</param>
	/// <param name="normalTex">通常時の表示用テクスチャ</param>
	/// <param name="highliteTex">ハイライト時の表示用テクスチャ</param>
	/// <param name="OnSelectCategoryDelegate">選択時のコールバック</param>
	public void Setup(ulong categoryID, Texture2D normalTex, Texture2D highliteTex, Action<ulong> OnSelectCategoryDelegate)
	{
		this.categoryID = categoryID;
		this.normalTex = normalTex;
		this.highliteTex = highliteTex;
		this.OnSelectCategoryDelegate = OnSelectCategoryDelegate;
		// A button always starts in the normal, unhighlighted look.
		this.texture.mainTexture = normalTex;
	}

	void OnDestroy()
	{
		// Once the button is destroyed, the callback is dropped, so any later OnSelectCategory
		// does nothing.
		this.OnSelectCategoryDelegate = null;
	}

	/// <summary>
	/// 選択されたとき
	/// </summary>
	public void OnSelectCategory()
	{
		if (this.OnSelectCategoryDelegate == null)
		{
			return;
		}
		this.OnSelectCategoryDelegate(this.categoryID);
	}
}
