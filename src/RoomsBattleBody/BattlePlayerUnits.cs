/*
 * Battle view of a player unit that adds hp, sp and ssp limits, skills, and an element cast to
 * ElementType.
 */
namespace RoomsBattleBody
{
	public class BattlePlayerUnits : PlayerUnits {
		public ulong max_sp; //nullable
		public ulong ssp; //nullable
		public ulong max_hp;
		public ulong max_ssp;
		public ulong sp;
		public Skill[] skills;
		public ulong element;

		public ElementType ElementType
		{
			get
			{
				return (ElementType)this.element;
			}
		}
	}
}
