/*
 * Turns an announcement row's raw category and scene_id into a typed category, a navigation target
 * and that target's localized label; the Gacha category always targets Gacha, whatever scene_id
 * holds.
 */
using UnityEngine;

/// <summary>
/// Skeleton subclass for representing a row from the 'announcements' table.
///
///  お知らせ
/// </summary>
public class Announcements : BaseAnnouncements
{
	public static class Types
	{
		public enum Category
		{
			Event,
			Gacha,
			Notice,
			Other,
		}

		public enum TransitionTo
		{
			None = 0,
			Multi = 2,
			EventQuest = 3,
			PromotionPresent = 4,
			Gacha = 99999,
		}
	}

	public Types.Category Category() { return (Types.Category)category; }

	public Types.TransitionTo TransitionTo {
		get {
			switch (Category())
			{
				case Types.Category.Gacha:
					return Types.TransitionTo.Gacha;
				default:
					// Casts the raw scene_id as it stands; a value with no matching member, such
					// as 1, falls to the default branch of GetTransitionText and gives an empty
					// string.
					return (Types.TransitionTo)scene_id;
			}
		}
	}

	public string GetTransitionText()
	{
		switch (TransitionTo)
		{
			case Types.TransitionTo.Multi:
				return Localization.Get("DIC_NEWS_TRANSITION_MULTI");
			case Types.TransitionTo.EventQuest:
				return Localization.Get("DIC_NEWS_TRANSITION_EVENT_QUEST");
			case Types.TransitionTo.PromotionPresent:
				return Localization.Get("DIC_NEWS_TRANSITION_PROMOTION_PRESENT");
			case Types.TransitionTo.Gacha:
				return Localization.Get("DIC_NEWS_TRANSITION_GACHA");
			case Types.TransitionTo.None:
			default:
				return string.Empty;
		}
	}
}
