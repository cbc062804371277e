/*
 * Body that reuses the Players record as is by inheriting it with no new members.
 */
namespace PlayersUpdateTutorial
{
	public class Body : Players {

	}
}
