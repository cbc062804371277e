/// <summary>
/// Returns the localized display text for each multi-room target type (everyone, friends only, clan
/// members only) by looking up one dictionary key per type. Any other value returns null.
/// </summary>
public static class MultiRoomTargetRoomTypeExtensions
{
    public static string ToDisplayString( this MultiRoomTargetRoomType @this )
    {
        switch( @this )
        {
            case MultiRoomTargetRoomType.Everyone:
                return Localization.Get( "DIC_MULTI_TARGET_ROOM_EVERYONE" );

            case MultiRoomTargetRoomType.FriendOnly:
                return Localization.Get( "DIC_MULTI_TARGET_ROOM_FRIEND_ONLY" );

            case MultiRoomTargetRoomType.ClanMemberOnly:
                return Localization.Get( "DIC_MULTI_TARGET_ROOM_CLAN_MEMBER_ONLY" );

            default:
                return null;
        }
    }
}
