/*
 * Serializable body holding one released-chapter record and one item inventory entry.
 */
using System;

namespace ChapterReleaseBody
{
	[Serializable]
	public class Body : BaseBody {
		public PlayerReleasedChapters player_released_chapter;
		public ItemInventory stock_item;
	}
}
