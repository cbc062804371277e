/*
 * Builds the grid of gacha results. Setup first destroys the cells from the last call. For each
 * result it clones the character or equipment template and fills it, with a thumbnail loader made
 * by the caller for that result. It shows rarity stars and wires a long press to the result's
 * detail page handler. Results of any other type are skipped. Every clone is recorded in cells so
 * that DestroyCells can remove it.
 */
using StylishRPG;
using System.Collections.Generic;
using UnityEngine;

public class UIPageGachaResultMulti : MonoBehaviour
{
	[SerializeField]
	UIEquipmentCell equipmentCellBase;
	[SerializeField]
	UICharacterCell characterCellBase;
	[SerializeField]
	UITable uiTable;

	/// <summary>
	/// Holds only the clones created by Setup; the two serialized templates are never added, so
	/// DestroyCells leaves them intact.
	/// </summary>
	List<MonoBehaviour> cells = new List<MonoBehaviour>();

	public void Setup(Gacha.ResultItem[] resultItems, System.Func<Gacha.ResultItem, System.Action<ulong, System.Action<ulong, Texture2D>>> createThumbnailTextureLoader)
	{
		DestroyCells();

		for (int i = 0; i < resultItems.Length; i++)
		{
			var resultItem = resultItems[i];

			switch (resultItem.Type)
			{
				case Gacha.ResultItem.ItemType.CHARACTER:
					{
						var cell = U.Instantiate(characterCellBase.gameObject, uiTable.transform)
							.GetComponent<UICharacterCell>();

						cell.gameObject.SetActive(true);

						// The caller supplies a separate thumbnail loader for each result.
						cell.Setup(resultItem.PlayerUnitInfo, createThumbnailTextureLoader(resultItem));
						cell.ShowRarityStars();
						// resultItem is a fresh local on each iteration, so every cell opens the
						// detail page of its own result.
						cell.onLongPress = _ =>
						{
							resultItem.onShowCharaDetailPage();
						};
						cells.Add(cell);
					}
					break;
				case Gacha.ResultItem.ItemType.EQUIPMENT:
					{
						var cell = U.Instantiate(equipmentCellBase.gameObject, uiTable.transform)
							.GetComponent<UIEquipmentCell>();

						cell.gameObject.SetActive(true);

						cell.SetupNormalCell(resultItem.EquipmentInventory, createThumbnailTextureLoader(resultItem));
						cell.ShowRarityStars();
						cell.onLongPress = _ =>
						{
							// The equipment handler also receives the cell that was pressed.
							resultItem.onShowEquipDetailPage(cell);
						};
						cells.Add(cell);
					}
					break;
			}

			uiTable.Reposition();
		}
	}

	public void DestroyCells()
	{
		for (int i = 0; i < cells.Count; i++)
		{
			Destroy(cells[i].gameObject);
		}

		cells.Clear();
	}
}
