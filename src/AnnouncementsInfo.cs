/// <summary>
/// Pairs an Announcements value with its badge type; the constructor sets both, and they remain
/// public fields.
/// </summary>
public class AnnouncementsInfo {

    public Announcements announcements;
    public AnnouncementsBadgeType announcementsBadgeType;

    public AnnouncementsInfo(
        Announcements announcements,
        AnnouncementsBadgeType announcementsBadgeType)
    {
        this.announcements = announcements;
        this.announcementsBadgeType = announcementsBadgeType;
    }
}
