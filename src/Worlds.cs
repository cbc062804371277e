/*
 * World record with type codes for normal and event worlds, in solo and multi play.
 */
using System;

public class Worlds : BaseWorlds
{
	public enum Type
	{
		NormalSolo = 1,
		NormalMulti = 2,
		EventSolo = 3,
		EventMulti = 4
	}
}
