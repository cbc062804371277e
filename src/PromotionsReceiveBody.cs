/*
 * Serializable body holding a single player promotion present record.
 */
using System;

[Serializable]
public class PromotionsReceiveBody : BaseBody {
	public PlayerPromotionPresents player_promotion_present;
}
