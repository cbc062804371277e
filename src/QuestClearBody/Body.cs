/*
 * Plain body returning quest result records and the player record together.
 */
namespace QuestClearBody
{
	public class Body {
		public QuestResults[] quest_results;
		public Players player;
	}
}
