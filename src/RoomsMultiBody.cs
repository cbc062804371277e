/*
 * Serializable body that reuses every RoomBodyBase field without adding any.
 */
using System;
using System;
using System;

[Serializable]
public class RoomsMultiBody : RoomBodyBase
{
}
