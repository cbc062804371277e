/*
 * Builds the party selection row. Setup first destroys the cells from any previous call, then
 * clones the hidden template thumbnail under the table three times, for the leader and two
 * members. It adds a fourth partner cell only when isSolo is true, and then asks the table to
 * reposition. Each clone is recorded in cells so that the next cleanup can remove it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パーティ選択セル.
/// </summary>
public class UIPartySelectCell : MonoBehaviour
{
	/// <summary>
	/// キャラクター（フレンド含む）を選択するセル.
	/// </summary>
	[SerializeField]
	private UIPartySelectThumbnail baseCell;

	/// <summary>
	/// キャラクター選択セルを配置するテーブル.
	/// </summary>
	[SerializeField]
	private UITable table;

	/// <summary>
	/// Assigned only when Setup runs with isSolo true, and it also stays listed in cells.
	/// </summary>
	private UIPartySelectThumbnail partner = null;

	/// <summary>
	/// Holds every thumbnail created by Setup, in table order; CleanupCells destroys them and
	/// empties the list.
	/// </summary>
	private List<UIPartySelectThumbnail> cells = new List<UIPartySelectThumbnail>();

	/// <summary>
	/// Setup the specified partySelectInfo and onCharaThumbnailPress.
	/// </summary>
	/// <param name="partySelectInfo">Store Select info.</param>
	/// <param name="onCharaThumbnailPress">On chara thumbnail press.</param>
	public void Setup(PartySelectInfo partySelectInfo, bool isSolo, Action<UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
	{
		// セットアップ
		this.CleanupCells();

		// テーブルに配置
		// リーダー
		UIPartySelectThumbnail leader = U.Instantiate (this.baseCell.gameObject, this.table.transform).GetComponent<UIPartySelectThumbnail> ();
		// Each clone is filled in before it is activated, and its slot title comes from a
		// localization key.
		leader.Setup (partySelectInfo.leaderUnit, Localization.Get ("DIC_PARTY_LEADER"), onCharaThumbnailPress, charaThumbnailLoadHandler);
		leader.gameObject.SetActive (true);
		this.cells.Add (leader);
		// メンバー１
		UIPartySelectThumbnail member1 = U.Instantiate (this.baseCell.gameObject, this.table.transform).GetComponent<UIPartySelectThumbnail> ();
		member1.Setup (partySelectInfo.member1Unit, Localization.Get ("DIC_PARTY_MEMBER_1"), onCharaThumbnailPress, charaThumbnailLoadHandler);
		member1.gameObject.SetActive (true);
		this.cells.Add (member1);
		// メンバー２
		UIPartySelectThumbnail member2 = U.Instantiate (this.baseCell.gameObject, this.table.transform).GetComponent<UIPartySelectThumbnail> ();
		member2.Setup (partySelectInfo.member2Unit, Localization.Get ("DIC_PARTY_MEMBER_2"), onCharaThumbnailPress, charaThumbnailLoadHandler);
		member2.gameObject.SetActive (true);
		this.cells.Add (member2);

		// パートナー
		if (isSolo) {
			this.partner = U.Instantiate (this.baseCell.gameObject, this.table.transform).GetComponent<UIPartySelectThumbnail>();
			this.partner.SetupPartner (partySelectInfo, onCharaThumbnailPress, charaThumbnailLoadHandler);
			this.partner.gameObject.SetActive (true);
			this.cells.Add (this.partner);
		}

		// 整列
		this.table.repositionNow = true;
	}

	private void CleanupCells()
	{
		// Hides the template so that only the clones, each activated explicitly, appear in the
		// table.
		baseCell.gameObject.SetActive (false);
		foreach (UIPartySelectThumbnail UI in this.cells) {
			// Unity delays Destroy until the end of the frame, so detaching first removes the cell
			// from the table's children at once and keeps it out of the next reposition.
			UI.transform.parent = null;
			UnityEngine.Object.Destroy (UI.gameObject);
		}
		// Emptying the list stops a later cleanup from touching objects that are already
		// destroyed.
		this.cells.Clear();
	}
}
