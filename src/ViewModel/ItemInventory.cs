/*
 * Item view model exposing an id, name, description and count. It is built either from an
 * inventory record, which supplies the count, or from an item master row with a caller-given
 * count.
 */
using UnityEngine;

namespace ViewModel {
	/// <summary>
	/// アイテム・御守り向けViewModel
	/// </summary>
	public class ItemInventory {

		/// <summary>
		/// global:: is required because this class shares its name with the inventory type it
		/// wraps.
		/// </summary>
		public ItemInventory( global::ItemInventory itemInventory ) {
			Items item = itemInventory.Item;
			this.ItemId = item.Id();
			this.Name = item.Name();
			this.Count = itemInventory.Count();
			this.Description = item.Description();
		}


		/// <summary>
		/// The count is whatever the caller passes and is not checked against any inventory.
		/// </summary>
		public ItemInventory( Items item , ulong count ) {
			this.ItemId = item.Id();
			this.Name = item.Name();
			this.Count = count;
			this.Description = item.Description();
		}


		//============================
		// プロパティ
		//============================

		/// <summary>
		/// アイテムのId
		/// </summary>
		public ulong ItemId { get ; private set ; }

		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get ; private set ; }

		/// <summary>
		/// 説明テキスト
		/// </summary>
		public string Description { get ; private set ; }

		/// <summary>
		/// 所持数
		/// </summary>
		public ulong Count { get ; private set ; }
	}
}
